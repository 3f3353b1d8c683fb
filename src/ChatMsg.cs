/*
 * Builds every bound field of a chat line once, in the constructor: the channel type decides
 * whether the short becomes a title icon or a level, and the age becomes a localized time text.
 * type and userId stay as plain fields next to the bound ones.
 */
using EZData;

/// <summary>
/// One line of the main-screen chat. Type 1 is the corps channel, where the short is the sender's
/// corps position (its icon is shown); type 0 the global and language channels, where it is the
/// sender's level. leftTime is how many seconds ago the line was sent.
/// </summary>
public class ChatMsg : Context
{
	public int type;
	public string userId;

	public ChatMsg(int type, short level, string userId, string roleName, int leftTime, string msg)
	{
		this.type = type;
		this.userId = userId;
		IsCorps = type == 1;
		if (IsCorps)
		{
			// Only a level above 0 is looked up; 0, or a sid that gives no CorpsPosition, shows
			// the Icon_corps_lv0 icon.
			CorpsPosition position = level > 0 ? SampleFactory.corpsPositionSample.get(level) as CorpsPosition : null;
			TitleIcon = position != null ? position.icon : "Icon_corps_lv0";
		}
		else
		{
			// Level is set only for non-corps lines, so it stays 0 on corps lines.
			Level = level;
		}
		PlayerName = roleName;
		Msg = msg;
		// Zero or negative ages read as just now; e.g. a positive leftTime shows as the time text
		// from Player.getRemainTime followed by the localized ago word.
		if (leftTime <= 0)
		{
			Time = Localization.Get("MainScreen_justNow");
		}
		else
		{
			Time = Player.getRemainTime(leftTime) + " " + Localization.Get("MainScreen_ago");
		}
	}

	private readonly Property<bool> _privateIsCorpsProperty = new Property<bool>();
	public Property<bool> IsCorpsProperty { get { return _privateIsCorpsProperty; } }
	public bool IsCorps { get { return IsCorpsProperty.GetValue(); } set { IsCorpsProperty.SetValue(value); } }

	private readonly Property<string> _privateTitleIconProperty = new Property<string>();
	public Property<string> TitleIconProperty { get { return _privateTitleIconProperty; } }
	public string TitleIcon { get { return TitleIconProperty.GetValue(); } set { TitleIconProperty.SetValue(value); } }

	private readonly Property<int> _privateLevelProperty = new Property<int>();
	public Property<int> LevelProperty { get { return _privateLevelProperty; } }
	public int Level { get { return LevelProperty.GetValue(); } set { LevelProperty.SetValue(value); } }

	private readonly Property<string> _privatePlayerNameProperty = new Property<string>();
	public Property<string> PlayerNameProperty { get { return _privatePlayerNameProperty; } }
	public string PlayerName { get { return PlayerNameProperty.GetValue(); } set { PlayerNameProperty.SetValue(value); } }

	private readonly Property<string> _privateMsgProperty = new Property<string>();
	public Property<string> MsgProperty { get { return _privateMsgProperty; } }
	public string Msg { get { return MsgProperty.GetValue(); } set { MsgProperty.SetValue(value); } }

	private readonly Property<string> _privateTimeProperty = new Property<string>();
	public Property<string> TimeProperty { get { return _privateTimeProperty; } }
	public string Time { get { return TimeProperty.GetValue(); } set { TimeProperty.SetValue(value); } }
}
