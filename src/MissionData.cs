/*
 * Each row takes its display values from one Mission once, in the constructor, so a row only
 * changes when Mission_Model rebuilds the list. Both buttons go through send, which writes a 3016
 * request whose sub-code picks the operation, followed by the mission's sid.
 */
using EZData;
using TorleVan.Net;
using TorleVan.UI;

/// <summary>
/// Mission row of the mission screen: the mission's info, progress, rewards and state. Its award
/// is claimed with 3016/1 and a mission that can be refreshed is replaced with 3016/2; replies
/// 1090 and 1091 are handled in Mission_Model.
/// </summary>
public class MissionData : Context
{
	/// <summary>
	/// Kept for its sid in requests. The displayed properties are copies and do not follow later
	/// changes to this object.
	/// </summary>
	public Mission mission;

	private readonly Property<string> __MissionInfoProperty = new Property<string>();
	public Property<string> MissionInfoProperty { get { return __MissionInfoProperty; } }
	public string MissionInfo { get { return MissionInfoProperty.GetValue(); } set { MissionInfoProperty.SetValue( value ); } }

	private readonly Property<string> __CountProperty = new Property<string>();
	public Property<string> CountProperty { get { return __CountProperty; } }
	public string Count { get { return CountProperty.GetValue(); } set { CountProperty.SetValue( value ); } }

	private readonly Property<int> __ExpProperty = new Property<int>();
	public Property<int> ExpProperty { get { return __ExpProperty; } }
	public int Exp { get { return ExpProperty.GetValue(); } set { ExpProperty.SetValue( value ); } }

	private readonly Property<int> __CoinProperty = new Property<int>();
	public Property<int> CoinProperty { get { return __CoinProperty; } }
	public int Coin { get { return CoinProperty.GetValue(); } set { CoinProperty.SetValue( value ); } }

	private readonly Property<int> __MetalProperty = new Property<int>();
	public Property<int> MetalProperty { get { return __MetalProperty; } }
	public int Metal { get { return MetalProperty.GetValue(); } set { MetalProperty.SetValue( value ); } }

	private readonly Property<int> __CrystalProperty = new Property<int>();
	public Property<int> CrystalProperty { get { return __CrystalProperty; } }
	public int Crystal { get { return CrystalProperty.GetValue(); } set { CrystalProperty.SetValue( value ); } }

	private readonly Property<bool> __FinishedProperty = new Property<bool>();
	public Property<bool> FinishedProperty { get { return __FinishedProperty; } }
	public bool Finished { get { return FinishedProperty.GetValue(); } set { FinishedProperty.SetValue( value ); } }

	private readonly Property<bool> __CanRefreshProperty = new Property<bool>();
	public Property<bool> CanRefreshProperty { get { return __CanRefreshProperty; } }
	public bool CanRefresh { get { return CanRefreshProperty.GetValue(); } set { CanRefreshProperty.SetValue( value ); } }

	public MissionData( Mission mission )
	{
		this.mission = mission;
		MissionInfo = Localization.Get( mission.info );
		// Progress is shown as value/needValue. For example, value 3 and needValue 10 give "3/10".
		Count = mission.value + "/" + mission.needValue;
		Exp = mission.exp;
		Coin = mission.coin;
		Metal = mission.metal;
		Crystal = mission.crystal;
		// Only the finished state enables claiming in getAward. Every other state leaves Finished
		// false.
		Finished = mission.State == Mission.MissionState.finished;
		CanRefresh = mission.canRefresh;
	}

	/// <summary>
	/// An unfinished mission gets a localized warning instead of a request, so nothing is sent
	/// until Finished is true.
	/// </summary>
	public void getAward()
	{
		if( !Finished )
		{
			UIManager.popWarning( "not_achieve_goal" );
			return;
		}
		send( 1 );
	}

	/// <summary>
	/// Sends whatever CanRefresh is. The 1091 reply carries either success or the server's text.
	/// </summary>
	public void Replace()
	{
		send( 2 );
	}

	/// <summary>
	/// Message layout: i16 3016, u8 subCode, then i16 sid of the mission.
	/// </summary>
	private void send( byte subCode )
	{
		ByteBuffer bb = new ByteBuffer();
		bb.writeShort( 3016 );
		bb.writeByte_( subCode );
		bb.writeShort( mission.sid );
		GameTcpClient.Send( bb );
	}
}
