/*
 * Keeps a static, name-keyed map of the child AudioAdapter tracks, built in Start. switchBGM fades
 * out the current track and fades in the one whose GameObject name matches the tag's enum name.
 */
using UnityEngine;
using System.Collections.Generic;

public class BGMManager : MonoBehaviour {

	public enum BgmTag{
		None,
		starmapBGM,
		mainBGM,
		battleReadyBGM,
		battleBGM
		
	}
	
	public static Dictionary<string, AudioAdapter> bgmMap = new Dictionary<string, AudioAdapter>();
	
	public static AudioAdapter currentBgm;
	
	private static bool isMute = false;
	
	
	public static bool IsMute
	{
		get{return isMute;}
		set{isMute = value; setMute(value);}
	}
	
     static void setMute(bool isMute)
	{
		foreach (AudioAdapter bgm in bgmMap.Values)
		{
			
			bgm.GetComponent<AudioSource>().mute = isMute;
		}
    }
	
    void initBgmMap()
	{

		bgmMap.Clear();
        AudioAdapter[] audioAdapters = GetComponentsInChildren<AudioAdapter>();
        if (audioAdapters != null)
        {
            foreach (AudioAdapter audioAdapter in audioAdapters)
            {
				
				// Dictionary.Add throws on a duplicate key, so each child track needs a unique
				// name.
				bgmMap.Add(audioAdapter.gameObject.name, audioAdapter);
            }
        }
	}
	
	
	// Use this for initialization
	void Start () {

        initBgmMap();
       
        

	}
	
	public static void switchBGM(BgmTag bgmTag)
	{
        if (bgmTag == BgmTag.None)
		{
			if (currentBgm != null)
			{
				currentBgm.pauseAudio(true);
				currentBgm = null;
			}
			return;
		}

		if (currentBgm == null)
		{
			
			// The child must be named exactly like the enum member, such as battleBGM, or the
			// lookup throws KeyNotFoundException.
			currentBgm = bgmMap[bgmTag.ToString()];
			currentBgm.playAudio(true);

		}
		else
		{
			// Switching to the tag that is already playing does nothing.
			if (!currentBgm.gameObject.name.Equals(bgmTag.ToString()))
            {

				currentBgm.pauseAudio(true);
				
				currentBgm = bgmMap[bgmTag.ToString()];
				
                currentBgm.playAudio(true);
            }
		}

        

	}
}
