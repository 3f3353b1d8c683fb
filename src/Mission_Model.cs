using System.Collections.Generic;
using EZData;
using TorleVan.Net;
using TorleVan.UI;

/// <summary>
/// Mission screen model: a row for each of Player.player.Missions, rebuilt whenever missionsChange
/// is raised. It keeps Player.Missions up to date from the server: a mission's progress (1089), an
/// award claimed (1090) and a mission replaced (1091); each raises missionsChange, so the list, the
/// main screen's alert and the tutorial triggers follow.
/// </summary>
public class Mission_Model : UIModel
{
	public Mission_Model()
	{
		GameTcpClient.onReciveData += HandleOnReciveData;
		Player.player.missionsChange += refreshMissions;
		refreshMissions( Player.player.Missions );
	}

	private readonly Collection<MissionData> __MissionList = new Collection<MissionData>( false );
	public Collection<MissionData> MissionList
	{
		get { return __MissionList; }
	}

	private void refreshMissions( Dictionary<short, Mission> missions )
	{
		MissionList.Clear();
		foreach( Mission mission in missions.Values )
		{
			MissionList.Add( new MissionData( mission ) );
		}
		MainScreen_Model.refreshMissionAlertState();
	}

	/// <summary>
	/// 1089: i16 sid, Mission.bytesRead (a sid not held yet is a new mission). 1090 and 1091: bool;
	/// on success 1090 carries i16 sid and the new totals (Award.bytesRead), 1091 the replaced sid,
	/// then the new mission as 1089 does; on failure the server's text.
	/// </summary>
	private void HandleOnReciveData( short id, ByteBuffer data )
	{
		if( id != 1089 && id != 1090 && id != 1091 )
		{
			return;
		}
		if( id != 1089 && !data.readBool() )
		{
			UIManager.popWarning( data.readUTF( false ) );
			return;
		}
		Dictionary<short, Mission> missions = Player.player.Missions;
		if( id == 1090 )
		{
			SoundKit.playSound( "button_reward" );
			missions.Remove( data.readShort() );
			Award.bytesRead( data ).refushPlayer( Player.player );
		}
		else
		{
			if( id == 1091 )
			{
				missions.Remove( data.readShort() );
			}
			short sid = data.readShort();
			if( !missions.ContainsKey( sid ) )
			{
				missions[sid] = SampleFactory.missionSample.getInstance( sid ) as Mission;
			}
			missions[sid].bytesRead( data );
		}
		Player.player.Missions = missions;
	}
}
