/*
 * Backs the login screen with data-bound properties and runs its login flow. The view constructs
 * the model, and the constructor reads the version numbers from that view and the saved temporary
 * user id from PlayerPrefs. checkLogin decides from the saved user id whether the login button is
 * shown and records a language flag. checkLoginAD reads ShowLoginButton to choose between
 * automatic and manual platform login, so it must run after checkLogin. Tourist login either sends
 * a ByteBuffer request over GameTcpClient or shows the temporary-account screen, and each platform
 * login method hides the button and hands off to the view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EZData;
using TorleVan.Effect;
using TorleVan.Net;
using TorleVan.UI;
using TorleVan.Utils;

public class LoginScreen_Model : Context
{
	public LoginScreen_Model(LoginScreen_View loginScreenView)
	{
		this.loginScreenView = loginScreenView;
		// Builds the label from the view's two version numbers; for example version_MAIN 1 and
		// version_SUB 3 give "v 1.3".
		this.Version = "v " + loginScreenView.version_MAIN.ToString () + "." + loginScreenView.version_SUB.ToString();
		
		// Stays empty unless a temporary user id was saved earlier, so later reads get an empty
		// string rather than null.
		TmpUserID = string.Empty;
		if (PlayerPrefs.HasKey(Tag.TMP_USER_ID))
		{
			TmpUserID = PlayerPrefs.GetString(Tag.TMP_USER_ID);
		}
	}
	
	private LoginScreen_View loginScreenView;
	
	public int tipIndex;
	private float idelPercent;
	/// <summary>
	/// When set, TapChangeTips finishes and restarts it around each tip change; when null, tips
	/// change without the effect.
	/// </summary>
	public TypewriterEffect typeerEffect;
	

	private readonly Property<string> _privateLoginButtonLabelProperty = new Property<string>();
	
	private readonly Property<bool> _privateShowLoginButtonProperty = new Property<bool>();
	
	private readonly Property<bool> _privateShowTmpScreenProperty = new Property<bool>();
	
	private readonly Property<string> _privateInfoProperty = new Property<string>();
	
	private readonly Property<string> _privateVersionProperty = new Property<string>();
	
	private readonly Property<float> _privateProgressProperty = new Property<float>();
	
	private readonly Property<string> _privateTipsProperty = new Property<string>();

    private readonly Property<string> _privateLangIconProperty = new Property<string>();
    
    /// <summary>
    /// These two are static, so their values are shared by every instance and outlive any one
    /// model; each constructor call still overwrites TmpUserID.
    /// </summary>
    private static readonly Property<string> _privateTmpUserIDProperty = new Property<string>();
    
    private static readonly Property<string> _privateTakenChinaIDProperty = new Property<string>();
    
	public void refreshTips()
	{
        // The int overload of Random.Range excludes the upper bound, so the index is 0 to 21 and
        // the key runs from "LoginTips0" to "LoginTips21".
        tipIndex = UnityEngine.Random.Range (0, 22);
        Tips = Localization.Get("LoginTips" + tipIndex);
	}
	
	public Property<string> LoginButtonLabelProperty
	{
		get {return _privateLoginButtonLabelProperty;}
	}
	
	public string LoginButtonLabel
	{
		get {return LoginButtonLabelProperty.GetValue();}
		set{LoginButtonLabelProperty.SetValue(value);}
	}
	
	public static Property<string> TmpUserIDProperty
	{
		get {return _privateTmpUserIDProperty;}
	}
	
	public static string TmpUserID
	{
		get {return TmpUserIDProperty.GetValue();}
		set{TmpUserIDProperty.SetValue(value);}
	}
	
	public static Property<string> TakenChinaIDProperty
	{
		get {return _privateTakenChinaIDProperty;}
	}
	
	public static string TakenChinaID
	{
		get {return TakenChinaIDProperty.GetValue();}
		set{TakenChinaIDProperty.SetValue(value);}
	}
	
	public Property<bool> ShowLoginButtonProperty
	{
		get {return _privateShowLoginButtonProperty;}
	}
	
	public bool ShowLoginButton
	{
		get {return ShowLoginButtonProperty.GetValue();}
		set{ShowLoginButtonProperty.SetValue(value);}
	}
	
	public Property<bool> ShowTmpScreenProperty
	{
		get {return _privateShowTmpScreenProperty;}
	}
	
	public bool ShowTmpScreen
	{
		get {return ShowTmpScreenProperty.GetValue();}
		set{ShowTmpScreenProperty.SetValue(value);}
	}
	
	public Property<string> InfoProperty
	{
		get {return _privateInfoProperty;}
	}
	
	public string Info
	{
		get {return InfoProperty.GetValue();}
		set{InfoProperty.SetValue(value);}
	}
	
	public Property<string> VersionProperty
	{
		get {return _privateVersionProperty;}
	}
	
	public string Version
	{
		get {return VersionProperty.GetValue();}
		set{VersionProperty.SetValue(value);}
	}
	
	public Property<float> ProgressProperty
	{
		get {return _privateProgressProperty;}
	}
	
	public float Progress
	{
		get {return ProgressProperty.GetValue();}
		set{ProgressProperty.SetValue(value);}
	}
	
	public Property<string> TipsProperty
	{
		get {return _privateTipsProperty;}
	}
	
	public string Tips
	{
		get {return TipsProperty.GetValue();}
		set{TipsProperty.SetValue(value);}
	}

    public Property<string> LangIconProperty
    {
        get { return _privateLangIconProperty; }
    }

    public string LangIcon
    {
        get { return LangIconProperty.GetValue(); }
        set { LangIconProperty.SetValue(value); }
    }
	
    /// <summary>
    /// Moves Progress toward the clamped target by at most 0.01 per call and returns true once
    /// Progress has reached 1. For example, Progress 0.5 with target 0.8 becomes 0.51, and going
    /// from 0 to 1 takes at least 100 calls. A target above 1 is clamped, so Progress never passes
    /// 1.
    /// </summary>
    public bool refreshProgress(float idelPercent)
    {
        idelPercent = Mathf.Clamp(idelPercent, 0, 1f);
        Progress = Mathf.MoveTowards(Progress, idelPercent, 0.01f);
        return Progress >= 1f;
    }
	
	public void checkLogin()
    {
        Debug.Log("---checkLogin---");
        // The button is hidden only when a non-empty user id is saved; checkLoginAD reads this
        // value to decide whether to log in automatically.
        ShowLoginButton = !(PlayerPrefs.HasKey(Tag.USER_ID) && !string.IsNullOrEmpty(PlayerPrefs.GetString(Tag.USER_ID)));

        string langID = "";
        // The flag is stored as the string "1" or "0". When it is absent or empty, it is taken
        // from the system language once and saved, so later runs reuse it even if the system
        // language changes.
        if (PlayerPrefs.HasKey(GameSetting.IS_AR) && !string.IsNullOrEmpty(PlayerPrefs.GetString(GameSetting.IS_AR)))
        {
            langID = PlayerPrefs.GetString(GameSetting.IS_AR);
        }
        else
        {
            langID = Application.systemLanguage == SystemLanguage.Arabic ? "1" : "0";
            PlayerPrefs.SetString(GameSetting.IS_AR, langID);
        }

        // Passes the flag to the Android activity through JNI, where the method is looked up by
        // name on the current activity.
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("getPlatForm", langID);
        }
    }

	/// <summary>
	/// Sets the button label for each account type. For Google Play and Game Center, login starts
	/// straight away only when checkLogin found a saved user, that is, when ShowLoginButton is
	/// false.
	/// </summary>
	public void checkLoginAD()
	{
		if (GameComponent.PLATFORM_TYPE == AccountType.googlePlay)
        {
			LoginButtonLabel = Localization.Get("GooglePlay Login");
			if (!ShowLoginButton)
			{
				GooglePlayLogin();
			}
		}
        else if (GameComponent.PLATFORM_TYPE == AccountType.wechat)
        {
			Info = "微信登录认证";
			
			// Calls startExpire on the activity and hides the button; no WeChat login call is made
			// in this branch.
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			jo.Call("startExpire");
			ShowLoginButton = false;
			LoginButtonLabel = Localization.Get("微信登录");
		}
		else if (GameComponent.PLATFORM_TYPE == AccountType.gameCenter)
		{
			LoginButtonLabel = Localization.Get("Login_appleButton");
			// On RALLETO_IOS the SDK login always starts, whether or not a user is saved.
			if (GameComponent.LOAD_PLATFORM_TYPE == LoadPlatformType.RALLETO_IOS)
			{
				Info = "登录中...";
				ShowLoginButton = false;
				TalkingManager._loginComm();
			}
			else if (!ShowLoginButton)
			{
				AppleLogin();
			}
		}
        else if (GameComponent.PLATFORM_TYPE == AccountType.agame)
        {
            Info = "登录中...";
            ShowLoginButton = false;
        }
	}

	public void TapChangeTips()
	{
		// Finish completes the current tip before its text is replaced, and ResetToBeginning then
		// types the new tip from the start; both steps are skipped when no effect is attached.
		if (typeerEffect != null)
		{
			typeerEffect.Finish();
		}
		refreshTips();
		if (typeerEffect != null)
		{
			typeerEffect.ResetToBeginning();
		}
	}
	
	public void TouristLogin()
	{
		ShowLoginButton = false;
		
		// Reads PlayerPrefs directly rather than the static TmpUserID, so it sees a value saved
		// after the model was built.
		string tmpUserID = string.Empty;
		if (PlayerPrefs.HasKey(Tag.TMP_USER_ID))
		{
			tmpUserID = PlayerPrefs.GetString(Tag.TMP_USER_ID);
		}
		
		if(string.IsNullOrEmpty(tmpUserID))
		{
			// With no saved temporary user, sends the short 9001, the byte 2, the platform string,
			// the current language and the account type as one byte. Values are written one after
			// another with no tags, so this order and these types are the layout the receiving
			// side reads.
			ByteBuffer byteBuffer = new ByteBuffer();
			byteBuffer.writeShort(9001);
			byteBuffer.writeByte_(2);
			byteBuffer.writeUTF("ANDROID");
			byteBuffer.writeUTF(Localization.language.ToString());
			byteBuffer.writeByte_((byte)GameComponent.PLATFORM_TYPE);
			
			GameTcpClient.Send(byteBuffer);
		}
		else
		{
			// A saved id exists, so the temporary-account screen is shown and the player goes on
			// through LoginTmpUser or LoginBack.
			ShowTmpScreen = true;
		}
	}
	
	public void LoginTmpUser()
	{
		ShowTmpScreen = false;
		
		// Sends the static TmpUserID together with both version numbers cast to short, and the
		// account and load platform types as bytes. A version above 32767 wraps to a negative
		// number in the cast.
		ByteBuffer byteBuffer = new ByteBuffer();
		byteBuffer.writeShort(9001);
		byteBuffer.writeByte_(5);
		byteBuffer.writeShort((short)loginScreenView.version_MAIN);
		byteBuffer.writeShort((short)loginScreenView.version_SUB);
		byteBuffer.writeUTF(TmpUserID);
		byteBuffer.writeUTF("ANDROID");
		byteBuffer.writeUTF(Localization.language.ToString());
		byteBuffer.writeByte_((byte)GameComponent.PLATFORM_TYPE);
		byteBuffer.writeByte_((byte)GameComponent.LOAD_PLATFORM_TYPE);
		
		GameTcpClient.Send(byteBuffer);
	}
	
	public void LoginBack()
	{
		// Leaves the temporary-account screen and shows the login button again.
		ShowTmpScreen = false;
		
		ShowLoginButton = true;
	}

    public void SocialLogin()
    {
		// Sends the server language and plays the tap sound first, then picks a login by runtime
		// platform. On Android only Google Play and WeChat start a login, and on any platform
		// other than Android or iPhone nothing more happens.
		GameSetting_View.sendServerLanguage();
        SoundKit.playSound("tap_button_s");
        if (Application.platform == RuntimePlatform.Android)
        {
            if (GameComponent.PLATFORM_TYPE == AccountType.googlePlay)
            {
                GooglePlayLogin();
            }
            else if (GameComponent.PLATFORM_TYPE == AccountType.wechat)
            {
                WeChatLogin();
            }
        }
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
			// On iOS the RALLETO_IOS load platform takes priority over the account type.
			if (GameComponent.LOAD_PLATFORM_TYPE == LoadPlatformType.RALLETO_IOS)
            {
                TalkingManager._loginComm();
            }
            else if (GameComponent.PLATFORM_TYPE == AccountType.gameCenter)
            {
                AppleLogin();
            }
            else if (GameComponent.PLATFORM_TYPE == AccountType.agame)
            {
                AgameLogin();
            }
        }
    }

	public void AppleLogin()
	{
        // Each platform login method hides the login button first and then hands off to the
        // matching method on the view.
        Debug.Log("--AppleLogin--");
		ShowLoginButton = false;
		loginScreenView.GameCenterLogin();
	}
	
	public void GooglePlayLogin()
	{
		ShowLoginButton = false;
		loginScreenView.GooglePlayServiceLogin();
	}
	
	public void WeChatLogin()
	{
		ShowLoginButton = false;
		loginScreenView.WeChatLogin();
	}

    public void AgameLogin()
    {
		ShowLoginButton = false;
		loginScreenView.AgameLogin();
    }
}

/// <summary>
/// Holds one loading step: a label, a delegate that returns the step's coroutine, and a getter for
/// its progress.
/// </summary>
public class LoadingItem
{
    public string info;

    public Loading action;

    public GetPercent percent;
    
    public LoadingItem(string info, Loading action, GetPercent percent)
    {
        this.info = info;
        this.action = action;
        this.percent = percent;
    }

    public delegate IEnumerator Loading();

    public delegate float GetPercent();
}
