/*
 * Model for the battle-mode chooser. It asks the server for slg battle timing, parses the reply
 * into war state, countdown and entry permission, and gates the pve, pvp and slg buttons before
 * handing off to DynGalaxy_View.selectMode. InSlgReq is set at construction and by
 * sendCorpsBattleTime and cleared when message 1203 arrives; slgMode ignores clicks while it is
 * set. Each new instance unsubscribes the previous one from GameTcpClient.onReciveData.
 */
using UnityEngine;
using EZData;
using TorleVan.UI;
using TorleVan.Net;

public class DynGalaxy_Model : UIModel
{
	private readonly Property<int>					_privatePVPCostProperty	= new Property<int>();
	
	/// <summary>
	/// Static time count: read from message 1203 while in war, then raised by one each second by
	/// the view's refresh coroutine.
	/// </summary>
	public static int slgBattleTime = 0;

	private readonly Property<string>				_privateSlgTimeRemainProperty	= new Property<string>();
	
	private readonly Property<bool> 				_privateInWarProperty 	= new Property<bool>();

	private readonly Property<bool> 				_privateCanEnterProperty 	= new Property<bool>();

	private readonly Property<string> 				_privateErroMsgProperty 	= new Property<string>();

	private static readonly Property<bool> 				_privateInSlgReqProperty 	= new Property<bool>();

	private DynGalaxy_View view;

	private static DynGalaxy_Model current;
	
	public DynGalaxy_Model(DynGalaxy_View view)
	{
		this.view = view;
		if(current != null)
		{
			GameTcpClient.onReciveData -= new GameTcpClient.OnReciveData(current.OnReciveData);
		}
		current = this;
		GameTcpClient.onReciveData += new GameTcpClient.OnReciveData(OnReciveData);

        InSlgReq = true;
    }
	
	public Property<int> PVPCostProperty
	{
		get { return _privatePVPCostProperty; }
	}

	public int PVPCost
	{
		get { return PVPCostProperty.GetValue(); }
		set { PVPCostProperty.SetValue(value); }
	}
	
	public Property<string> SlgTimeRemainProperty
	{
		get { return _privateSlgTimeRemainProperty; }
	}

	public string SlgTimeRemain
	{
		get { return SlgTimeRemainProperty.GetValue(); }
		set { SlgTimeRemainProperty.SetValue(value); }
	}

	public Property<bool> InWarProperty
	{
		get { return _privateInWarProperty; }
	}
	
	public bool InWar
	{
		get { return InWarProperty.GetValue(); }
		set { InWarProperty.SetValue(value); }
	}
	
	public Property<bool> CanEnterProperty
	{
		get { return _privateCanEnterProperty; }
	}
	
	public bool CanEnter
	{
		get { return CanEnterProperty.GetValue(); }
		set { CanEnterProperty.SetValue(value); }
	}

	public static Property<bool> InSlgReqProperty
	{
		get { return _privateInSlgReqProperty; }
	}	

	public static bool InSlgReq
	{
		get { return InSlgReqProperty.GetValue(); }
		set { InSlgReqProperty.SetValue(value); }
	}	

	public Property<string> ErroMsgProperty
	{
		get { return _privateErroMsgProperty; }
	}	

	public string ErroMsg
	{
		get { return ErroMsgProperty.GetValue(); }
		set { ErroMsgProperty.SetValue(value); }
	}

	public void sendCorpsBattleTime()
	{
		// Marks a request as pending before sending message 3022 with a single byte, 1.
		InSlgReq = true;
		ByteBuffer buffer = new ByteBuffer();
		buffer.writeShort(3022);
		buffer.writeByte_(1);
		GameTcpClient.Send(buffer);
	}

	public void refreshPVPCost()
	{
		PVPCost = GameContents.getPlayerLevel((short)Player.player.Level).searchPvPNeedMetal;
	}

	public void OnReciveData(short id,ByteBuffer data)
	{
		// Reply layout, read in order: a war flag; then either an int time (in war, dropping any
		// pending countdown event) or a SlgTimeEvent read from the buffer; then an entry flag,
		// followed by an error string only when entry is refused.
		if (id == 1203) 
		{
			InSlgReq = false;
			InWar = data.readBool();
			if(InWar)
			{
				if(DynGalaxy_View.slgTimeEvent != null)
				{
					TimeEventManager.removeTimeEvent(DynGalaxy_View.slgTimeEvent);
				}
				slgBattleTime = data.readInt();
				DynGalaxy_View.slgTimeEvent = null;
			}
			else
			{
				DynGalaxy_View.slgTimeEvent = new SlgTimeEvent();
				DynGalaxy_View.slgTimeEvent.bytesRead(data);
			}
			CanEnter = data.readBool();
			if(!CanEnter)
			{
				ErroMsg = data.readUTF(false);
			}
		}
	}
	
	public void pveMode()
	{
		SoundKit.playSound("tap_button_s");
		view.selectMode(DynGalaxy_View.BattleMode.pve);
	}
	
	public void pvpMode()
	{
		// Refuses pvp when the battle fleet has no formations; the ship-count check happens later
		// in the view.
		Fleet _privateFleet = Player.player.getBattleFleet();
		
		if(_privateFleet.formations == null || _privateFleet.formations.Length == 0)
		{
			UIManager.popWarning("BattleMode_noFleet");
			return;
		}
		
		SoundKit.playSound("tap_button_s");
		view.selectMode(DynGalaxy_View.BattleMode.pvp);
	}
	
	public void slgMode()
	{
		if(InSlgReq)
		{
			return;
		}
		if(!CanEnter)
		{
			UIManager.popWarning(ErroMsg);
			return;
		}
		SoundKit.playSound("tap_button_s");
		view.selectMode(DynGalaxy_View.BattleMode.slg);
	}
}
