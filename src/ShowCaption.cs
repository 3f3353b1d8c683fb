/*
 * Trigger action that shows comma-separated caption keys in the help view, with optional
 * comma-separated delays, and hands its callback to the help model instead of running it.
 */
using TorleVan.Trigger;

[System.Serializable]
public class ShowCaption : Action
{
	public string captionKeys;
	public string delyTime;

	// 回调事件
	public Actions callBackActionTag;
	public Action callBackAction;

	public ShowCaption()
	{

	}

	public override void action()
	{
		if (!string.IsNullOrEmpty (captionKeys)) {
			string[] keyArray = captionKeys.Split(new char[]{','});

			if (Help_View.helpView != null) {
				int[] delyArray = null;
				if(!string.IsNullOrEmpty(delyTime)){
					string[] sArray = delyTime.Split(new char[]{','});
					delyArray = new int[sArray.Length];
					for(int i=0;i<sArray.Length;i++){
						// Each delay entry must parse as an int; a blank or non-numeric entry
						// makes int.Parse throw.
						delyArray[i] = int.Parse(sArray[i]);
					}
				}
				Help_View.helpView.showCaption(keyArray, delyArray);
				if(callBackAction != null){
					// Replaces any earlier finish callback; base.action is not called, so nothing
					// chains immediately.
					Help_Model.onFinishCallBack = new Help_Model.OnFinishCallBack(callBackAction.action);
				}
			}
		}
	}

	public override object Clone()
	{
		ShowCaption sc = (ShowCaption)base.Clone ();
		// The base clone copies only the inherited callback field, so this class's own
		// callBackAction is cloned here.
		if (callBackAction != null) {
			sc.callBackAction = (Action)callBackAction.Clone ();
		}
		return sc;
	}

	public override string ToString()
	{
		return "ShowCaption[" + captionKeys + "]";
	}
}
