/*
 * Drives the settings screen. Awake wires click handlers on the buttons under three roots (menu
 * options, languages, support types) before creating and binding the GameSetting_Model. Each group
 * keeps one button toggled by remembering the last one clicked. A button's name carries its value:
 * it is parsed as an int for options and support types, and used as the language code for
 * languages. A language change is stored and sent at once; confirming quits the application, while
 * cancelling restores and resends the previous language.
 */
using UnityEngine;
using TorleVan.UI;
using TorleVan.Net;

//游戏设置界面
public class GameSetting_View : UIInterface
{
	
	private GameSetting_Model model;
	
	public Transform menuRoot;
	
	
	public Transform languageRoot;
	
	public Transform supportTypesRoot;
	
	
	private UIButton lastSelectedSupportType;
	
	
	private UIButton lastSelectedLanguage;
	
	/// <summary>
	/// Language toggled before the latest click, kept so cancelLanguage can restore it.
	/// </summary>
	private UIButton upSelectedLanguage;
	
	
	private UIButton lastSelectedOption;


	// Use this for initialization
	void Awake ()
	{
		
		initMenu();
		
		initLanguageButton();
		
		initSupportTypes();
		
		model = new GameSetting_Model(this);
		
		
		initContext(model);
	}
	
	
	public void SetLanguage()
	{
		
		// Only a button with a non-empty name changes the language, and unlike SelectLanguage
		// nothing is stored or sent.
		if (UIButton.current != null && !string.IsNullOrEmpty(UIButton.current.name)) {
			
			
			Localization.language = UIButton.current.name;
		}
	}
	public void GoForum()
	{
		Application.OpenURL(Client.ppsUrl);
	}
	
	public void CopyEmail()
	{
		TextEditor editor = new TextEditor();
		
		editor.content = new GUIContent(Client.email);
		
		editor.OnFocus();
		
		editor.Copy();
		
		UIManager.popWarning("CopyToClipboard");
	}
	
	void initMenu()
	{
		
		UIButton[] btns = menuRoot.GetComponentsInChildren<UIButton>();
		
		foreach (UIButton btn in btns) {
			
			EventDelegate.Add(btn.onClick, SelectOption);
		}
	}
	
	
	public void OnSupportMsgChange()
	{
		
		if (!string.IsNullOrEmpty(model.SupportMsg)) {
			model.ShowSendButton = true;
			
			model.ShowSendDone = false;
		}
	}
	
	void initSupportTypes()
	{
		
		UIButton[] btns = supportTypesRoot.GetComponentsInChildren<UIButton>();
		
		foreach (UIButton btn in btns) {
			
			EventDelegate.Add(btn.onClick, SelectSupportType);
		}
	}
	
	void SelectSupportType()
	{
		
		if (lastSelectedSupportType != null) {
			
			lastSelectedSupportType.GetComponentInChildren<UIToggle>().value = false;
		}
		UIButton.current.GetComponentInChildren<UIToggle>().value = true;
		
		
		lastSelectedSupportType = UIButton.current;
		
		
		// Button names under supportTypesRoot must parse as integers.
		model.SupportType = int.Parse(UIButton.current.name);
	}
	
	void initLanguageButton()
	{
		
		UIButton[] btns = languageRoot.GetComponentsInChildren<UIButton>();
		
		
		foreach (UIButton btn in btns) {
			
			// The initial toggle comes from the button whose name equals the current language.
			if (btn.name.Equals(Localization.language)) {
				
				btn.GetComponentInChildren<UIToggle>().value = true;
				
				
				lastSelectedLanguage = btn;
			}
			
			
			EventDelegate.Add(btn.onClick, SelectLanguage);
		}
	}
	
	void SelectLanguage()
	{
		
		if (lastSelectedLanguage != null) {
			
			upSelectedLanguage = lastSelectedLanguage;
			lastSelectedLanguage.GetComponentInChildren<UIToggle>().value = false;
			
		}
		UIButton.current.GetComponentInChildren<UIToggle>().value = true;
		
		
		lastSelectedLanguage = UIButton.current;
		
		
		Localization.language = UIButton.current.name;
		
		// The language is stored and sent before the player confirms; cancelling stores and sends
		// the previous one again.
		sendServerLanguage();
		
		UIManager.popDialog("langChange", cancelLanguage, restart);
	}
	
	public static void sendServerLanguage()
	{
		
		Debug.Log("----sendServerLanguage---language="+Localization.language);
		
		PlayerPrefs.SetString(GameSetting.LANG, Localization.language);
		
		ByteBuffer outData = new ByteBuffer();
        outData.writeShort(3015);
		
		outData.writeByte_(1);
		
		outData.writeUTF(Localization.language);
		
		GameTcpClient.Send(outData);
	}
	
	void cancelLanguage()
	{
		
		// Clears the newer toggle before restoring the remembered button and its language.
		if (lastSelectedLanguage != null) {
			
			lastSelectedLanguage.GetComponentInChildren<UIToggle>().value = false;
		}
		lastSelectedLanguage = upSelectedLanguage;
		
		if (lastSelectedLanguage != null) {
			
			lastSelectedLanguage.GetComponentInChildren<UIToggle>().value = true;
			
			Localization.language = lastSelectedLanguage.name;
		}
		
		sendServerLanguage();
	}
	
	void restart()
	{
		
		Application.Quit();
		
		
	}
	
	void SelectOption()
	{
		
		int index = int.Parse(UIButton.current.name);
		
		if (lastSelectedOption != null) {
			
			lastSelectedOption.GetComponentInChildren<UIToggle>().value = false;
		}
		
		UIButton.current.GetComponentInChildren<UIToggle>().value = true;
		lastSelectedOption = UIButton.current;
		
		
		
		model.OptionIndex = int.Parse(UIButton.current.name);
	}
	
	
	void SelectOptionByIndex(int index)
	{
		
		if (lastSelectedOption != null) {
			
			lastSelectedOption.GetComponentInChildren<UIToggle>().value = false;
		}
		
		
		// When no menu child has that name, only the model index changes and no button stays
		// toggled.
		Transform transNow = menuRoot.FindChild(index.ToString());
		
		if (transNow != null) {
			transNow.GetComponentInChildren<UIToggle>().value = true;
			
			lastSelectedOption = transNow.GetComponent<UIButton>();
		}
		
		
		model.OptionIndex = index;
	}
	
	public void musicPercentChange()
	{
		
		PlayerPrefs.SetFloat(GameSetting.MUSIC_PERCENT, model.MusicPercent);
	}
	
	public void soundPercentChange()
	{
		
		PlayerPrefs.SetFloat(GameSetting.SOUND_PERCENT, model.SoundPercent);
		
		//设置音效音量
		if (model.SoundToggle) {
			
			NGUITools.soundVolume = model.SoundPercent;
		}
	}
	
	public override void back()
	{
		
		UIManager.switchTo(UiTag.MainScreen);
	}
	
	public override void show() {

		BGMManager.switchBGM(BGMManager.BgmTag.mainBGM);


		// The screen always opens on option 1.
		SelectOptionByIndex(1);
		
		model.ShowForum = (Client.ppsUrl != null);
		
		model.EmailUrl = Client.email;
		
		base.show();
	}
	
	public override void hide(){
		
		
		
		base.hide();
	}
	
	
}
