/*
 * Loads the serialized trigger list into the static triggers list at Start, then initializes each
 * trigger. On Android the file is read from streaming assets through WWW in a coroutine, so
 * triggers stay null until it finishes. Other platforms load synchronously through ToolKit.
 * setTriggersEnable toggles triggers by group name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorleVan.UI;
using UnityEngine;

namespace TorleVan.Trigger
{
	/// <summary>
	/// 触发器管理器
	/// </summary>
	public class TriggerManager : SGT_MonoBehaviour
	{
		public static List<Trigger> triggers;
		
		//for debug
		public static string debugGroupName = string.Empty;
		public static string fileName = "triggers";
		
		private void Start()
		{
			object obj = null;
			
			if(Application.platform == RuntimePlatform.Android){//will load from streaming assets
				loadTriggers();
			}else{
				// A null result leaves triggers unchanged; initTriggers still runs and skips a
				// null list.
				obj = ToolKit.ObjectUnSerializableByFile(fileName);
				if(obj != null){
					triggers = (List<Trigger>) obj;
				}
				
				initTriggers();
			}
		}
		
		public void loadTriggers()
		{
			StartCoroutine (loadTriggerFile());
		}
		
		IEnumerator loadTriggerFile()
		{
			string filePath = System.IO.Path.Combine(Application.streamingAssetsPath, fileName);
			
			WWW www = new WWW(filePath);
			yield return www;
			
			// On a load error triggers keep their previous value and nothing is initialized.
			if(string.IsNullOrEmpty(www.error)){
				System.IO.MemoryStream MStream=new System.IO.MemoryStream(www.bytes);
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter BF= new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				triggers = (List<Trigger>)BF.Deserialize(MStream);
				
				if(triggers != null){
					initTriggers();
				}
			}
		}
		
		/// <summary>
		/// Every trigger subscribes to its events, so a group enabled later hears them too; a
		/// disabled trigger runs no actions.
		/// </summary>
		public void initTriggers(){
			if(triggers != null){
				foreach(Trigger trigger in triggers){
					trigger.init();
				}
			}
		}

        public static void setTriggersEnable(string group, bool isEnable)
        {
            if(triggers == null)
                return;

            foreach(Trigger trigger in triggers){
                // Exact, case-sensitive match; enabling can fire a trigger's actions at once.
                if(trigger.group.Equals(group)){
                    trigger.IsEnable = isEnable;
                }
            }
        }

	}
}
