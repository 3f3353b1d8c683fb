/*
 * Wraps one Achievement as a bindable list row. init copies the achievement's localized title and
 * info, a progress count and a coin reward into observable properties, and highlights the count
 * and reward once the goal is met. CompareTo orders rows by progress ratio, highest first.
 * getAward sends a claim request for the row's sid, but only when the goal has been reached.
 */
using System;
using EZData;
using TorleVan.Net;
using TorleVan.UI;

public class AchieveData : Context, IComparable<AchieveData>
{
	public Achievement mission;

	private readonly Property<string> __MissionTitleProperty = new Property<string>();
	public Property<string> MissionTitleProperty
	{
		get { return __MissionTitleProperty; }
	}
	public string MissionTitle
	{
		get { return MissionTitleProperty.GetValue(); }
		set { MissionTitleProperty.SetValue( value ); }
	}

	private readonly Property<string> __MissionInfoProperty = new Property<string>();
	public Property<string> MissionInfoProperty
	{
		get { return __MissionInfoProperty; }
	}
	public string MissionInfo
	{
		get { return MissionInfoProperty.GetValue(); }
		set { MissionInfoProperty.SetValue( value ); }
	}

	private readonly Property<string> __CountProperty = new Property<string>();
	public Property<string> CountProperty
	{
		get { return __CountProperty; }
	}
	public string Count
	{
		get { return CountProperty.GetValue(); }
		set { CountProperty.SetValue( value ); }
	}

	private readonly Property<string> __TagIconProperty = new Property<string>();
	public Property<string> TagIconProperty
	{
		get { return __TagIconProperty; }
	}
	public string TagIcon
	{
		get { return TagIconProperty.GetValue(); }
		set { TagIconProperty.SetValue( value ); }
	}

	private readonly Property<string> __MineAwardProperty = new Property<string>();
	public Property<string> MineAwardProperty
	{
		get { return __MineAwardProperty; }
	}
	public string MineAward
	{
		get { return MineAwardProperty.GetValue(); }
		set { MineAwardProperty.SetValue( value ); }
	}

	public AchieveData( Achievement achievment )
	{
		init( achievment );
	}

	public int CompareTo( AchieveData other )
	{
		// Progress is the float ratio value/needValue, so 3 of 4 gives 0.75. The final
		// b.CompareTo(a) puts larger ratios first, which makes 0.75 sort before 0.5.
		float a = ( (float)mission.value / (float)mission.needValue );
		float b = ( (float)other.mission.value / (float)other.mission.needValue );
		// When both are at zero progress, the higher sid comes first. Equal items compare as 0.
		if( a == 0f && b == 0f )
		{
			if( mission.sid > other.mission.sid )
			{
				return -1;
			}
			if( mission.sid < other.mission.sid )
			{
				return 1;
			}
			return 0;
		}
		return b.CompareTo( a );
	}

	/// <summary>
	/// init can run again on an existing row. The model's refreshAchievement does this to update a
	/// row in place instead of adding a new one.
	/// </summary>
	public void init( Achievement achievment )
	{
		mission = achievment;
		MissionTitle = Localization.Get( achievment.name );
		TagIcon = getTagIcon( achievment.difficulty );
		MissionInfo = Localization.Get( achievment.info );
		// "N0" adds group separators and drops decimals. For example, 1500 and 2000 become
		// "1,500/2,000" under a culture that groups with commas.
		Count = achievment.value.ToString( "N0" ) + "/" + achievment.needValue.ToString( "N0" );
		MineAward = achievment.coin.ToString();
		if( achievment.value == achievment.needValue )
		{
			// NGUI color markup, where "[-]" restores the previous color. Exact equality is the
			// completion test here, in getAward and in the model's new-tag check.
			Count = "[80FE3B]" + Count + "[-]";
			MineAward = "[80FE3B]" + MineAward + "[-]";
		}
	}

	private string getTagIcon( int difficulty )
	{
		return "Icon_Honor_01";
	}

	/// <summary>
	/// The request holds a short header, a byte, and then the sid as a short. GameSetting_Model
	/// handles the reply under id 1069 and removes the row on success.
	/// </summary>
	public void getAward()
	{
		if( mission.value != mission.needValue )
		{
			UIManager.popWarning( "not_achieve_goal" );
			return;
		}
		ByteBuffer bb = new ByteBuffer();
		bb.writeShort( 3014 );
		bb.writeByte_( 1 );
		bb.writeShort( mission.sid );
		GameTcpClient.Send( bb );
	}
}
