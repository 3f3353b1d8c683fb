/*
 * A UI model for a tabbed settings panel covering reports, mail, achievements, audio settings,
 * support and renaming. The constructor fills the report, mail and achievement lists from
 * Player.player, loads audio settings from PlayerPrefs, and subscribes HandleOnReciveData to
 * GameTcpClient.onReciveData. User actions build ByteBuffer requests and send them, and the server
 * replies, dispatched by id, update the bound properties and collections. Mail state, AchieveNew
 * and OpenGift are static, so they are shared by every instance, and MailBanner writes the mail
 * detail properties directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EZData;
using TorleVan.Net;
using TorleVan.UI;
using TorleVan.Utils;

public class GameSetting_Model : UIModel
{
	/// <summary>
	/// These are tab indices compared against OptionIndex. Selecting REPORT clears ReportNew.
	/// </summary>
	private const int REPORT = 1;
	private const int MAIL = 2;
	private const int ACHIEVE = 3;
	private const int SETTING = 4;
	private const int SUPPORT = 5;

	/// <summary>
	/// The 1099 replay reply resets this to false in both its success and failure branches.
	/// </summary>
	public static bool sendReplay = false;

	private GameSetting_View view;
	/// <summary>
	/// Keeps the text of the last support message the server accepted (a true 1153 reply) before
	/// the input field is cleared.
	/// </summary>
	private string lastSupportMsg;

	public GameSetting_Model( GameSetting_View view )
	{
		// When Player.player is null, PlayerID and InputName stay unset. refreshReports and
		// refreshMails have their own null guards.
		if( Player.player != null )
		{
			PlayerID = Player.player.UserId;
			InputName = Player.player.roleName;
		}
		// From this point on, every server packet is also routed to HandleOnReciveData.
		GameTcpClient.onReciveData += HandleOnReciveData;
		this.view = view;
		ShowMail = false;
		Reports.GetItemPlaceholder( REPORT );
		refreshReports();
		refreshMails();
		initMissions();
		initMusicAndSoundSetting();
	}

	private static readonly Property<bool> ___OpenGiftProperty = new Property<bool>();
	public static Property<bool> OpenGiftProperty
	{
		get { return ___OpenGiftProperty; }
	}
	public static bool OpenGift
	{
		get { return OpenGiftProperty.GetValue(); }
		set { OpenGiftProperty.SetValue( value ); }
	}

	private readonly Property<bool> __MusicToggleProperty = new Property<bool>();
	public Property<bool> MusicToggleProperty
	{
		get { return __MusicToggleProperty; }
	}
	public bool MusicToggle
	{
		get { return MusicToggleProperty.GetValue(); }
		set { MusicToggleProperty.SetValue( value ); }
	}

	private readonly Property<bool> __SoundToggleProperty = new Property<bool>();
	public Property<bool> SoundToggleProperty
	{
		get { return __SoundToggleProperty; }
	}
	public bool SoundToggle
	{
		get { return SoundToggleProperty.GetValue(); }
		set { SoundToggleProperty.SetValue( value ); }
	}

	private readonly Property<float> __MusicPercentProperty = new Property<float>();
	public Property<float> MusicPercentProperty
	{
		get { return __MusicPercentProperty; }
	}
	public float MusicPercent
	{
		get { return MusicPercentProperty.GetValue(); }
		set { MusicPercentProperty.SetValue( value ); }
	}

	private readonly Property<float> __SoundPercentProperty = new Property<float>();
	public Property<float> SoundPercentProperty
	{
		get { return __SoundPercentProperty; }
	}
	public float SoundPercent
	{
		get { return SoundPercentProperty.GetValue(); }
		set { SoundPercentProperty.SetValue( value ); }
	}

	private readonly Property<int> __OptionIndexProperty = new Property<int>();
	public Property<int> OptionIndexProperty
	{
		get { return __OptionIndexProperty; }
	}
	public int OptionIndex
	{
		get { return OptionIndexProperty.GetValue(); }
		set
		{
			OptionIndexProperty.SetValue( value );
			// Opening the reports tab counts as having seen them, so the new-report flag is
			// cleared.
			if( value == REPORT )
			{
				ReportNew = false;
			}
		}
	}

	private readonly Collection<AchieveData> __buttons = new Collection<AchieveData>( false );
	/// <summary>
	/// MissionList exposes __buttons. The class's own methods use the field directly.
	/// </summary>
	public Collection<AchieveData> MissionList
	{
		get { return __buttons; }
	}

	private readonly Property<bool> __ReportNewProperty = new Property<bool>();
	public Property<bool> ReportNewProperty
	{
		get { return __ReportNewProperty; }
	}
	public bool ReportNew
	{
		get { return ReportNewProperty.GetValue(); }
		set { ReportNewProperty.SetValue( value ); }
	}

	private static readonly Property<bool> ___MailNewProperty = new Property<bool>();
	public static Property<bool> MailNewProperty
	{
		get { return ___MailNewProperty; }
	}
	public static bool MailNew
	{
		get { return MailNewProperty.GetValue(); }
		set { MailNewProperty.SetValue( value ); }
	}

	private static readonly Property<bool> ___AchieveNewProperty = new Property<bool>();
	public static Property<bool> AchieveNewProperty
	{
		get { return ___AchieveNewProperty; }
	}
	public static bool AchieveNew
	{
		get { return AchieveNewProperty.GetValue(); }
		set { AchieveNewProperty.SetValue( value ); }
	}

	private readonly Collection<ReportBanner> __Reports = new Collection<ReportBanner>( true );
	public Collection<ReportBanner> Reports
	{
		get { return __Reports; }
	}

	private static readonly Collection<MailBanner> ___Mails = new Collection<MailBanner>( false );
	public static Collection<MailBanner> Mails
	{
		get { return ___Mails; }
	}

	private static readonly Property<bool> ___ShowMailProperty = new Property<bool>();
	public static Property<bool> ShowMailProperty
	{
		get { return ___ShowMailProperty; }
	}
	public static bool ShowMail
	{
		get { return ShowMailProperty.GetValue(); }
		set { ShowMailProperty.SetValue( value ); }
	}

	private static readonly Property<string> ___TitleProperty = new Property<string>();
	public static Property<string> TitleProperty
	{
		get { return ___TitleProperty; }
	}
	public static string Title
	{
		get { return TitleProperty.GetValue(); }
		set { TitleProperty.SetValue( value ); }
	}

	private static readonly Property<string> ___ContentProperty = new Property<string>();
	public static Property<string> ContentProperty
	{
		get { return ___ContentProperty; }
	}
	public static string Content
	{
		get { return ContentProperty.GetValue(); }
		set { ContentProperty.SetValue( value ); }
	}

	private static readonly Property<int> ___CoinCountProperty = new Property<int>();
	public static Property<int> CoinCountProperty
	{
		get { return ___CoinCountProperty; }
	}
	public static int CoinCount
	{
		get { return CoinCountProperty.GetValue(); }
		set { CoinCountProperty.SetValue( value ); }
	}

	private readonly Property<string> __SupportMsgProperty = new Property<string>();
	public Property<string> SupportMsgProperty
	{
		get { return __SupportMsgProperty; }
	}
	public string SupportMsg
	{
		get { return SupportMsgProperty.GetValue(); }
		set { SupportMsgProperty.SetValue( value ); }
	}

	private readonly Property<int> __SupportTypeProperty = new Property<int>();
	public Property<int> SupportTypeProperty
	{
		get { return __SupportTypeProperty; }
	}
	public int SupportType
	{
		get { return SupportTypeProperty.GetValue(); }
		set { SupportTypeProperty.SetValue( value ); }
	}

	private readonly Property<bool> __ShowSendButtonProperty = new Property<bool>();
	public Property<bool> ShowSendButtonProperty
	{
		get { return __ShowSendButtonProperty; }
	}
	public bool ShowSendButton
	{
		get { return ShowSendButtonProperty.GetValue(); }
		set { ShowSendButtonProperty.SetValue( value ); }
	}

	private readonly Property<bool> __ShowSendDoneProperty = new Property<bool>();
	public Property<bool> ShowSendDoneProperty
	{
		get { return __ShowSendDoneProperty; }
	}
	public bool ShowSendDone
	{
		get { return ShowSendDoneProperty.GetValue(); }
		set { ShowSendDoneProperty.SetValue( value ); }
	}

	private readonly Property<string> __PlayerIDProperty = new Property<string>();
	public Property<string> PlayerIDProperty
	{
		get { return __PlayerIDProperty; }
	}
	public string PlayerID
	{
		get { return PlayerIDProperty.GetValue(); }
		set { PlayerIDProperty.SetValue( value ); }
	}

	private readonly Property<bool> __ShowForumProperty = new Property<bool>();
	public Property<bool> ShowForumProperty
	{
		get { return __ShowForumProperty; }
	}
	public bool ShowForum
	{
		get { return ShowForumProperty.GetValue(); }
		set { ShowForumProperty.SetValue( value ); }
	}

	private readonly Property<bool> __ShowEmailProperty = new Property<bool>();
	public Property<bool> ShowEmailProperty
	{
		get { return __ShowEmailProperty; }
	}
	public bool ShowEmail
	{
		get { return ShowEmailProperty.GetValue(); }
		set { ShowEmailProperty.SetValue( value ); }
	}

	private readonly Property<string> __EmailUrlProperty = new Property<string>();
	public Property<string> EmailUrlProperty
	{
		get { return __EmailUrlProperty; }
	}
	public string EmailUrl
	{
		get { return EmailUrlProperty.GetValue(); }
		set { EmailUrlProperty.SetValue( value ); }
	}

	private readonly Property<string> __PlayerNameProperty = new Property<string>();
	public Property<string> PlayerNameProperty
	{
		get { return __PlayerNameProperty; }
	}
	public string PlayerName
	{
		get { return PlayerNameProperty.GetValue(); }
		set { PlayerNameProperty.SetValue( value ); }
	}

	private readonly Property<int> __NameCostProperty = new Property<int>();
	public Property<int> NameCostProperty
	{
		get { return __NameCostProperty; }
	}
	public int NameCost
	{
		get { return NameCostProperty.GetValue(); }
		set { NameCostProperty.SetValue( value ); }
	}

	private readonly Property<bool> __ShowNameBoxProperty = new Property<bool>();
	public Property<bool> ShowNameBoxProperty
	{
		get { return __ShowNameBoxProperty; }
	}
	public bool ShowNameBox
	{
		get { return ShowNameBoxProperty.GetValue(); }
		set { ShowNameBoxProperty.SetValue( value ); }
	}

	private readonly Property<string> __InputNameProperty = new Property<string>();
	public Property<string> InputNameProperty
	{
		get { return __InputNameProperty; }
	}
	public string InputName
	{
		get { return InputNameProperty.GetValue(); }
		set { InputNameProperty.SetValue( value ); }
	}

	private readonly Property<string> __ErroMsgProperty = new Property<string>();
	public Property<string> ErroMsgProperty
	{
		get { return __ErroMsgProperty; }
	}
	public string ErroMsg
	{
		get { return ErroMsgProperty.GetValue(); }
		set { ErroMsgProperty.SetValue( value ); }
	}

	private readonly Property<bool> __InWaitProperty = new Property<bool>();
	public Property<bool> InWaitProperty
	{
		get { return __InWaitProperty; }
	}
	public bool InWait
	{
		get { return InWaitProperty.GetValue(); }
		set { InWaitProperty.SetValue( value ); }
	}

	/// <summary>
	/// Shows the rename box and asks the server for the rename cost. The 1247 reply fills in
	/// NameCost.
	/// </summary>
	public void OpenChangeName()
	{
		ShowNameBox = true;
		refreshCost();
	}

	private void refreshCost()
	{
		Debug.Log( "============ refreshCost ==========" );
		ByteBuffer bb = new ByteBuffer();
		bb.writeShort( 3015 );
		bb.writeByte_( 12 );
		GameTcpClient.Send( bb );
	}

	/// <summary>
	/// Resets InputName to the current role name, which discards unsent edits. After a successful
	/// 1249 reply, roleName already holds the new name, so the input shows it.
	/// </summary>
	public void closeBox()
	{
		ShowNameBox = false;
		InputName = Player.player.roleName;
	}

	/// <summary>
	/// Empty input only sets an error and sends nothing. Otherwise InWait stays true until the 1249
	/// reply clears it. The request holds a short header, a byte, and the name as a UTF string.
	/// </summary>
	public void CheckName()
	{
		if( string.IsNullOrEmpty( InputName ) )
		{
			ErroMsg = Localization.Get( "noInputAnything" );
			return;
		}
		InWait = true;
		ByteBuffer bb = new ByteBuffer();
		bb.writeShort( 3015 );
		bb.writeByte_( 11 );
		bb.writeUTF( InputName );
		GameTcpClient.Send( bb );
	}

	/// <summary>
	/// Sets the flag on both the banner and its report, so a later rebuild from
	/// Player.player.Reports keeps the value. Every banner whose uid matches is updated.
	/// </summary>
	private void refreshReportRevange( int uid, bool b )
	{
		foreach( ReportBanner banner in Reports.Items )
		{
			if( banner.report.uid == uid )
			{
				banner.CanRevenge = banner.report.canRevenge = b;
			}
		}
	}

	/// <summary>
	/// Read banners are collected first and removed in a second loop, because removing inside the
	/// first loop would change the sequence being enumerated. Only read mail leaves the local list,
	/// and the server request is sent without waiting for a reply.
	/// </summary>
	public void ClearMail()
	{
		List<MailBanner> tmp = new List<MailBanner>();
		foreach( MailBanner banner in Mails.Items )
		{
			if( banner.IsRead )
			{
				tmp.Add( banner );
			}
		}
		foreach( MailBanner banner in tmp )
		{
			Mails.Remove( banner );
		}

		ByteBuffer bb = new ByteBuffer();
		bb.writeShort( 3005 );
		bb.writeByte_( 4 );
		GameTcpClient.Send( bb );
	}

	private void initMusicAndSoundSetting()
	{
		// A missing key defaults to on, or to a volume of 1. The values are then written back, so
		// all four keys exist afterwards.
		MusicToggle = PlayerPrefs.HasKey( GameSetting.MUSIC_OPEN ) ? PlayerPrefs.GetInt( GameSetting.MUSIC_OPEN ) == 1 : true;
		SoundToggle = PlayerPrefs.HasKey( GameSetting.SOUND_OPEN ) ? PlayerPrefs.GetInt( GameSetting.SOUND_OPEN ) == 1 : true;
		MusicPercent = PlayerPrefs.HasKey( GameSetting.MUSIC_PERCENT ) ? PlayerPrefs.GetFloat( GameSetting.MUSIC_PERCENT ) : 1;
		SoundPercent = PlayerPrefs.HasKey( GameSetting.SOUND_PERCENT ) ? PlayerPrefs.GetFloat( GameSetting.SOUND_PERCENT ) : 1;

		PlayerPrefs.SetInt( GameSetting.MUSIC_OPEN, MusicToggle ? 1 : 0 );
		PlayerPrefs.SetInt( GameSetting.SOUND_OPEN, SoundToggle ? 1 : 0 );
		PlayerPrefs.SetFloat( GameSetting.MUSIC_PERCENT, MusicPercent );
		PlayerPrefs.SetFloat( GameSetting.SOUND_PERCENT, SoundPercent );
		// The background music is muted whenever sound is off, and also while the music is off.
		NGUITools.soundVolume = AudioListener.volume = SoundToggle ? 1f : 0;
		BGMManager.IsMute = !SoundToggle || !MusicToggle;
	}

	/// <summary>
	/// Flips and saves the music flag, then sets the background mute from MusicToggle.
	/// AudioListener volume is left alone, so sound effects keep playing.
	/// </summary>
	public void HandleMusicToggle()
	{
		MusicToggle = !MusicToggle;
		PlayerPrefs.SetInt( GameSetting.MUSIC_OPEN, MusicToggle ? 1 : 0 );
		BGMManager.IsMute = !MusicToggle;
		if( MusicToggle )
		{
			SoundKit.playSound( "button_toggle_on" );
		}
		else
		{
			SoundKit.playSound( "button_toggle_off" );
		}
	}

	public void HandleSoundToggle()
	{
		SoundToggle = !SoundToggle;
		PlayerPrefs.SetInt( GameSetting.SOUND_OPEN, SoundToggle ? 1 : 0 );
		if( SoundToggle )
		{
			SoundKit.playSound( "button_toggle_on" );
		}
		else
		{
			SoundKit.playSound( "button_toggle_off" );
		}
		// Volume is set after the click sound, so turning sound off still plays the "off" click
		// before muting. Turning sound on leaves the music muted while the music is off.
		NGUITools.soundVolume = AudioListener.volume = SoundToggle ? 1f : 0;
		BGMManager.IsMute = !SoundToggle || !MusicToggle;
	}

	/// <summary>
	/// Dispatches on packet id. Each branch must read fields in the same order the server wrote
	/// them, because ByteBuffer reads sequentially.
	/// </summary>
	private void HandleOnReciveData( short id, ByteBuffer data )
	{
		if( id == 1069 )
		{
			// Achievement claim reply. On success it reads the sid and then the new coin total,
			// and removes the row. On failure it reads a message string instead.
			bool bl = data.readBool();
			if( bl )
			{
				SoundKit.playSound( "button_reward" );
				short sid = data.readShort();
				Player.player.Coin = data.readInt();
				removeMission( sid );
			}
			else
			{
				UIManager.popWarning( data.readUTF( false ) );
			}

		}
		else if( id == 1071 )
		{
			// Achievement updates. The count is a byte, so one packet carries at most 255 entries.
			// An existing sid is updated in place, while an unknown sid is built from the sample
			// factory before its fields are read. refreshAchievement then updates or appends the
			// row.
			byte count = data.readByte_();
			for( int i = 0;i < count;i++ )
			{
				short sid = data.readShort();
				if( Player.player.Achievments.ContainsKey( sid ) )
				{
					Player.player.Achievments[sid].bytesRead( data );
				}
				else
				{
					Achievement achievement = SampleFactory.achievmentSample.getInstance( sid ) as Achievement;
					achievement.bytesRead( data );
					Player.player.Achievments.Add( sid, achievement );
				}
				refreshAchievement( Player.player.Achievments[sid] );
			}
			refreshAchieveNewTag();
			MainScreen_Model.refreshComanderAlert();
		}
		else if( id == 1096 )
		{
			// A new battle report. The banner list is rebuilt from Player.player.Reports.
			BattleReport report = BattleReport.bytesReadShowReport( data );
			Player.player.addReport( report );
			refreshReports();
		}
		else if( id == 1099 )
		{
			// Replay reply. On success it reads, in order, the random seed, the defending fleet,
			// the attacking fleet and the battle record, then switches to the replay screen.
			bool result = data.readBool();
			if( result )
			{
				BattleScene.RandomSeed = data.readInt();
				BattleScene.sceneState = BattleScene.BattleState.BATTLE_READY;
				Fleet fleet1 = new Fleet();
				fleet1.defendBytesRead( data );
				Fleet fleet2 = new Fleet();
				fleet2.attackBytesRead( data );
				BattleRecord reporto = BattleRecord.bytesRead( data );

				BattleSceneBehaviour.initReplayBattle( reporto, fleet1, fleet2 );
				UIManager.switchTo( UiTag.BattleReplay );
				sendReplay = false;
			}
			else
			{
				sendReplay = false;
				UIManager.popWarning( data.readUTF( false ) );
			}
		}
		else if( id == 1010 )
		{
			// Incoming mail goes to both the player and the shared Mails list, appended unsorted,
			// and the unread flag is recomputed.
			Mail mail = Mail.bytesRead( data );
			Player.player.incrMail( mail );
			Mails.Add( new MailBanner( mail ) );
			refreshNewMailState();
			MainScreen_Model.refreshComanderAlert();
		}
		else if( id == 1063 )
		{
			// A true flag is followed by the new coin total.
			if( data.readBool() )
			{
				Player.player.Coin = data.readInt();
			}
			else
			{
				// When the flag is false the whole mail list is reread from the packet instead of
				// a coin total, and the rows are rebuilt from it.
				Player.player.Mails = Player.player.bytesReadMails( data );
				refreshMails();
			}
		}
		else if( id == 1150 )
		{
			// Sets the revenge flag for every report banner with this uid.
			int uid = data.readInt();
			bool b = data.readBool();
			refreshReportRevange( uid, b );
		}
		else if( id == 1153 )
		{
			// Support message result. A false reply changes nothing, so the text stays in the
			// input.
			if( data.readBool() )
			{
				lastSupportMsg = SupportMsg;
				SupportMsg = string.Empty;
				ShowSendButton = false;
				ShowSendDone = true;
			}
		}
		else if( id == 1249 )
		{
			// Rename result. InWait is cleared before reading, so both branches end the wait.
			// Success stores the new name in both the status bar and the player.
			InWait = false;
			if( data.readBool() )
			{
				ErroMsg = string.Empty;
				StatusBar_Model.PlayerName = Player.player.roleName = data.readUTF( false );
				closeBox();
			}
			else
			{
				ErroMsg = data.readUTF( false );
				UIManager.popWarning( ErroMsg );
			}
		}
		else if( id == 1247 )
		{
			// The rename cost requested by refreshCost.
			NameCost = data.readInt();
			Debug.Log( "NAME_EDITE_COST_RSP this.NameCost=" + NameCost );
		}
	}

	/// <summary>
	/// Builds one row per achievement, sorts the rows with AchieveData.CompareTo, and sets the new
	/// flag.
	/// </summary>
	private void initMissions()
	{
		foreach( KeyValuePair<short, Achievement> item in Player.player.Achievments )
		{
			__buttons.Add( new AchieveData( item.Value ) );
		}
		__buttons.Items.Sort();
		refreshAchieveNewTag();
	}

	/// <summary>
	/// A row with a matching sid is reinitialised in place. Otherwise a new row is appended at the
	/// end and stays out of order until reorder runs.
	/// </summary>
	private void refreshAchievement( Achievement achievment )
	{
		foreach( AchieveData data in __buttons.Items )
		{
			if( data.mission.sid == achievment.sid )
			{
				data.init( achievment );
				return;
			}
		}
		__buttons.Add( new AchieveData( achievment ) );
	}

	/// <summary>
	/// On the googlePlay platform, when the achievement has a non-empty googlePlayID, calls the
	/// Android activity's unlockAchievement. This check has to come before removeAchievment, which
	/// deletes the dictionary entry it reads.
	/// </summary>
	private void removeMission( short sid )
	{
		if( GameComponent.PLATFORM_TYPE == AccountType.googlePlay && Player.player.Achievments.ContainsKey( sid ) && !string.IsNullOrEmpty( Player.player.Achievments[sid].googlePlayID ) )
		{
			AndroidJavaClass jc = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>( "currentActivity" );
			jo.Call( "unlockAchievement", Player.player.Achievments[sid].googlePlayID );
		}
		removeAchievment( sid );
	}

	/// <summary>
	/// Removes the first row with this sid and its dictionary entry, then returns at once so the
	/// loop never continues over the changed list. If no row matches, the dictionary is left as it
	/// is.
	/// </summary>
	private void removeAchievment( short sid )
	{
		foreach( AchieveData data in __buttons.Items )
		{
			if( data.mission.sid == sid )
			{
				MissionList.Remove( data );
				Player.player.Achievments.Remove( sid );
				refreshAchieveNewTag();
				return;
			}
		}
	}

	/// <summary>
	/// AchieveNew is true when any achievement has value equal to needValue. An empty dictionary
	/// gives false.
	/// </summary>
	private void refreshAchieveNewTag()
	{
		foreach( Achievement item in Player.player.Achievments.Values )
		{
			if( item.value == item.needValue )
			{
				AchieveNew = true;
				return;
			}
		}
		AchieveNew = false;
	}

	/// <summary>
	/// Re-sorts all three lists with their CompareTo methods. This restores order after new mail or
	/// new achievement rows were appended.
	/// </summary>
	public void reorder()
	{
		Reports.Items.Sort();
		Mails.Items.Sort();
		__buttons.Items.Sort();
	}

	/// <summary>
	/// The report banners are rebuilt from scratch on every call, and ReportNew is copied from the
	/// player.
	/// </summary>
	private void refreshReports()
	{
		if( Player.player != null )
		{
			__Reports.Clear();
			ReportNew = Player.player.NewReport;
			BattleReport report;

			List<BattleReport> reports = Player.player.Reports;
			for( int i = 0, max = reports.Count; i < max; i++ )
			{
				report = reports[i];
				ReportBanner banner = new ReportBanner( report );
				__Reports.Add( banner );
			}

			__Reports.Items.Sort();
		}
	}

	/// <summary>
	/// Static, so MailBanner.ReadMail can call it. The search stops at the first unread banner.
	/// </summary>
	public static void refreshNewMailState()
	{
		MailNew = false;
		foreach( MailBanner banner in Mails.Items )
		{
			if( !banner.IsRead )
			{
				MailNew = true;
				return;
			}
		}
	}

	/// <summary>
	/// Rebuilds the shared mail rows from Player.player.Mails. MailNew becomes true if any mail is
	/// unread.
	/// </summary>
	private void refreshMails()
	{
		if( Player.player != null )
		{
			___Mails.Clear();

			MailNew = false;
			foreach( Mail mail in Player.player.Mails )
			{
				if( !mail.isRead )
				{
					MailNew = true;
				}
				___Mails.Add( new MailBanner( mail ) );
			}
			___Mails.Items.Sort();
		}
	}

	public void BackMails()
	{
		ShowMail = false;
	}

	/// <summary>
	/// An empty message is ignored silently, and SupportType 0 means no type was chosen. The
	/// request holds a short header, a byte, the type byte and the text. The 1153 reply confirms
	/// it.
	/// </summary>
	public void sendSupport()
	{
		if( string.IsNullOrEmpty( SupportMsg ) )
		{
			return;
		}

		if( SupportType == 0 )
		{
			UIManager.popWarning( "select_support_type" );
			return;
		}

		ByteBuffer bb = new ByteBuffer();
		bb.writeShort( 3015 );
		bb.writeByte_( 5 );
		bb.writeByte_( ( byte )SupportType );
		bb.writeUTF( SupportMsg );
		GameTcpClient.Send( bb );
	}

	/// <summary>
	/// Uses the same layout as sendSupport with the type fixed at 1. It is static and has no empty
	/// check.
	/// </summary>
	public static void sendErroLog( string log )
	{
		ByteBuffer bb = new ByteBuffer();
		bb.writeShort( 3015 );
		bb.writeByte_( 5 );
		bb.writeByte_( 1 );
		bb.writeUTF( log );
		GameTcpClient.Send( bb );
	}
}
