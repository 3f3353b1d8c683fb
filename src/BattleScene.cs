/*
 * Runs the client side of a battle through static state and events. The request and start methods
 * write message 3006 with a one-byte subcommand, plus a field sid or a user name for some, and
 * send it; request methods also set sceneState to BATTLE_REQ. OnReciveData, hooked to the TCP
 * client by initBattleConnect, parses server replies. Ready replies store the random seed and
 * resources, read the defender fleet and raise battleReadyEvent; 1008 moves READY to IN_BATTLE
 * with the player's fleet, and 1012 and 1009 end the battle with or without a report.
 */
using System;
using TorleVan.Net;
using TorleVan.UI;
using UnityEngine;

public class BattleScene
{
	public enum BattleState
	{
		/// <summary>
		/// No battle in progress
		/// </summary>
		BATTLE_END = 0,
		/// <summary>
		/// Battle requested
		/// </summary>
		BATTLE_REQ = 1,
		/// <summary>
		/// Defending party information ready
		/// </summary>
		BATTLE_READY,
		/// <summary>
		/// Battle in progress
		/// </summary>
		BATTLE_IN_BATTLE,
		/// <summary>
		/// Wargame battle in progress
		/// </summary>
		BATTLE_WARGAME,
	}

    /// <summary>
    /// Shared battle phase; InBattle reads it, and the ammo behaviours stop once it leaves the two
    /// in-battle states.
    /// </summary>
    public  static BattleState sceneState;
    public delegate void BattleReadyEvent(Fleet defender);
    public delegate void StartBattleEvent(Fleet attacker);
	public delegate void EndBattleEvent(BattleReport report);
    public delegate void ErrorCloseBattle();
    public delegate void ErrorBattleStart();
    public delegate void BattleSupportEvent(BattleSupporter supporter);

    /// <summary>
    /// Each event may be null; every raise below is guarded by a null check, so having no
    /// subscribers means nothing happens.
    /// </summary>
    public static BattleReadyEvent battleReadyEvent;
    public static StartBattleEvent battleStartEvent;
    public static EndBattleEvent endBattleEvent;
    public static ErrorCloseBattle errorCloseBattleEvent;
    public static ErrorBattleStart errorBattleStartEvent;
    public static BattleSupportEvent battleSupportEvent;

	private static int randomSeed = 0;
	/// <summary>
	/// Begin battle fix random seed,and data persistence,using Unity's randoma number, make sure to front and back end of a battle seed is a consistent
	/// </summary>
	/// <value>The random seed.</value>
	public static int RandomSeed
	{
		get{ return randomSeed;}
		// Setting it also reseeds UnityEngine.Random, so later draws such as missile spread and
		// random target picks follow the seed sent by the server.
		set{ UnityEngine.Random.seed = randomSeed = value;}
	}

    public static bool InBattle
    {
        get
        {
            return (sceneState == BattleState.BATTLE_IN_BATTLE || sceneState == BattleState.BATTLE_WARGAME);
        }
    }


    public static void initBattleConnect()
    {
        // += adds another subscription on every call, so calling this twice would make each packet
        // handled twice.
        GameTcpClient.onReciveData += OnReciveData;
    }

	//pvp 请求战斗 灵刃
	public static void pvpRequest()
	{
        sceneState = BattleState.BATTLE_REQ;
		ByteBuffer data = new ByteBuffer();
		// All battle commands share message id 3006; the byte after it selects the command, 1
		// here.
		data.writeShort(3006);
        data.writeByte_(1);

		GameTcpClient.Send(data);
		
	}

	//pve请求战斗 征服
	public static void pveRequest(short fieldStarSid)
	{
        sceneState = BattleState.BATTLE_REQ;
		ByteBuffer data = new ByteBuffer();
		data.writeShort(3006);
		// Subcommand 6 carries the field star sid as a short after it.
		data.writeByte_(6);
		data.writeShort(fieldStarSid);
		
		GameTcpClient.Send(data);
		
	}

    public static void slgRequest(string userID)
    {
        sceneState = BattleState.BATTLE_REQ;
        ByteBuffer data = new ByteBuffer();
        data.writeShort(3006);
        // Subcommand 19 carries the user id as a UTF string.
        data.writeByte_(19);
        data.writeUTF(userID);

        GameTcpClient.Send(data);

    }

    /// <summary>
    /// Sends the same two bytes as pvpStartBattle and, like every start method, returns true
    /// without waiting for the reply or changing sceneState.
    /// </summary>
    public static bool corpsFightBattle()
    {
        ByteBuffer data = new ByteBuffer();
        data.writeShort(3006);
        data.writeByte_(2);

        GameTcpClient.Send(data);
        return true;
    }
	//发送pvp开始 灵刃
	public static bool pvpStartBattle()
	{
		ByteBuffer data = new ByteBuffer();
		data.writeShort(3006);
		data.writeByte_(2);

		GameTcpClient.Send(data);
        return true;
	}

   

	//发送pve开始 征服
	public static bool pveStartBattle(short fieldStarSid)
	{
		ByteBuffer data = new ByteBuffer();
		data.writeShort(3006);
		data.writeByte_(7);
		data.writeShort(fieldStarSid);
		
		GameTcpClient.Send(data);

		return true;
	}

    /// <summary>
    /// SLG开始战斗
    /// </summary>
    /// <param name="userName"></param>
    /// <returns></returns>
    public static bool slgStartBattle(string userName)
    {
        ByteBuffer data = new ByteBuffer();
        data.writeShort(3006);
        // Uses subcommand 2 like pvpStartBattle but appends the user name.
        data.writeByte_(2);
        data.writeUTF(userName);

        GameTcpClient.Send(data);

        return true;
    }

    /// <summary>
    /// 放弃战斗
    /// </summary>
	public static void quitBattle()
	{
        // Sends subcommand 5 without changing sceneState here.
        ByteBuffer data = new ByteBuffer();
        data.writeShort(3006);
        data.writeByte_(5);
        
        GameTcpClient.Send(data);
	}

    public static void sendUnlockTarget()
    {
        // Sends subcommand 20 with no payload and no state change.
        ByteBuffer data = new ByteBuffer();
        data.writeShort(3006);
        data.writeByte_(20);

        GameTcpClient.Send(data);
    }

    static void OnReciveData(short id, ByteBuffer data)
    {
        // Fields are read in the exact order the server writes them for each id; reading one too
        // few or too many misaligns the rest of the message.
        switch (id)
        { 
            // Ready reply with no success flag: clears the player's safe-time event, then reads
            // seed, metal, energy, the defender fleet and three shorts for win honor, lose honor
            // and merit.
            case 1007://pvp请求战斗结果
                if (Player.player.safeTimeEvent != null)
                {
                    TimeEventManager.removeTimeEvent(Player.player.safeTimeEvent);
                    Player.player.safeTimeEvent = null;
                }
                
                RandomSeed = data.readInt();
                Player.player.Metal = data.readInt();
                Player.player.Energy = data.readInt();
                sceneState = BattleState.BATTLE_READY;
                Fleet defender = new Fleet();
                defender.defendBytesRead(data);
                defender.winHonor = data.readShort();
                defender.loseHonor = data.readShort();
                defender.resMerit = data.readShort();
                if (battleReadyEvent != null)
                {
                    battleReadyEvent(defender);
                }
                break;   
            // Same payload as 1007 but led by a success flag; on failure only a warning key
            // follows, shown before errorCloseBattleEvent fires.
            case 1147://pvp请求战斗结果
                if (data.readBool())
                {//成功
                    if (Player.player.safeTimeEvent != null)
                    {
                        TimeEventManager.removeTimeEvent(Player.player.safeTimeEvent);
                        Player.player.safeTimeEvent = null;
                    }

                    RandomSeed = data.readInt();
                    Player.player.Metal = data.readInt();
                    Player.player.Energy = data.readInt();
                    sceneState = BattleState.BATTLE_READY;
                    Fleet defender1 = new Fleet();
                    defender1.defendBytesRead(data);
                    defender1.winHonor = data.readShort();
                    defender1.loseHonor = data.readShort();
                    defender1.resMerit = data.readShort();
                    if (battleReadyEvent != null)
                    {
                        battleReadyEvent(defender1);
                    }
                }
                else
                {//失败
                    UIManager.popWarning(data.readUTF(false));
                    if (errorCloseBattleEvent != null)
                    {
                        errorCloseBattleEvent();
                    }

                }
                break;
            // Like 1147, but the safe-time event is left alone and no honor or merit shorts
            // follow; both honor values are set to 0.
            case 1148://pvp请求战斗结果
                if (data.readBool())
                {//成功
                    RandomSeed = data.readInt();
                    Player.player.Metal = data.readInt();
                    Player.player.Energy = data.readInt();
                    sceneState = BattleState.BATTLE_READY;
                    Fleet defender2 = new Fleet();
                    defender2.defendBytesRead(data);
                    defender2.winHonor = 0;
                    defender2.loseHonor = 0;

                    if (battleReadyEvent != null)
                    {
                        battleReadyEvent(defender2);
                    }
                }
                else
                {//失败
                    UIManager.popWarning(data.readUTF(false));
                    if (errorCloseBattleEvent != null)
                    {
                        errorCloseBattleEvent();
                    }

                }
                break;
            // sceneState becomes BATTLE_READY before the success flag is read, so a failure reply
            // also leaves it READY. The byte after energy is read and discarded.
            case 1024:
                sceneState = BattleState.BATTLE_READY;
                bool succ = data.readBool();
                if (succ)
                {
                    RandomSeed = data.readInt();
                    Player.player.Energy = data.readInt();
                    data.readByte_();
                    Fleet monsterFleet = new Fleet();
                    monsterFleet.defendBytesRead(data);
                    if (battleReadyEvent != null)
                    {
                        battleReadyEvent(monsterFleet);
                    }
				}else{
					UIManager.popWarning(data.readUTF(false));
                    if (errorCloseBattleEvent != null)
                    {
                        errorCloseBattleEvent();
                    }
				}
				break;
            // SLG ready reply: READY is also set before the flag, and SlgEnergy is updated instead
            // of metal and energy.
            case 1207://slg请求战斗结果
                sceneState = BattleState.BATTLE_READY;
                if (data.readBool())
                {
                    RandomSeed = data.readInt();
                    Player.player.SlgEnergy = data.readInt();
                    Fleet defender5 = new Fleet();
                    defender5.defendBytesRead(data);

                    if (battleReadyEvent != null)
                    {
                        battleReadyEvent(defender5);
                    }
                }
                else
                {//失败
                    UIManager.popWarning(data.readUTF(false));
                    if (errorCloseBattleEvent != null)
                    {
                        errorCloseBattleEvent();
                    }

                }
                break;
            case 1008:
                // A start reply is accepted only after a ready reply. In any other state it is
                // treated as a failure; a warning string is read only when the server reports failure.
                bool startOk = data.readBool();
                if (startOk && sceneState == BattleState.BATTLE_READY)
                {
                    Player.player.Energy = data.readInt();
                    Fleet playerFleet = new Fleet();
                    playerFleet.attackBytesRead(data);
                    // Only here does sceneState become BATTLE_IN_BATTLE, which makes InBattle true
                    // for the ammo behaviours.
                    sceneState = BattleState.BATTLE_IN_BATTLE;

                    if (battleStartEvent != null)
                    {
                        battleStartEvent(playerFleet);
                    }
                        
                }else{
                    if (errorBattleStartEvent != null)
                    {
                        errorBattleStartEvent();
                    }
					if (!startOk)
					{
						string warnType = data.readUTF(false);
						UIManager.popWarning(warnType);
					}
				}
				break;
			case 1012:
				sceneState = BattleState.BATTLE_END;
                // The report layout follows the galaxy view's battle mode: SLG reports use
                // slgBytesRead, every other mode bytesRead.
                if (DynGalaxy_View.battleMode == DynGalaxy_View.BattleMode.slg)
                {
                    BattleReport report = BattleReport.slgBytesRead(data);
                    if (endBattleEvent != null)
                    {
                        endBattleEvent(report);
                    }
                }
                else 
                {
                    BattleReport report = BattleReport.bytesRead(data);
                    if (endBattleEvent != null)
                    {
                        endBattleEvent(report);
                    }
                }
				break;
			case 1009:
				sceneState = BattleState.BATTLE_END;
                UIManager.popWarning("battle_erro");
                // endBattleEvent receives null here, so listeners must accept a missing report;
                // the player data is read only after they run.
                if (endBattleEvent != null)
                {
                    endBattleEvent(null);
                }
				Player.player.bytesRead(data);
				break;
            case 1130:
                // Supporter updates leave sceneState untouched.
                BattleSupporter supporter = BattleSupporter.bytesReadSupporter(data);

                if (battleSupportEvent != null)
                {
                    battleSupportEvent(supporter);
                }
                break;
		}
	}
}
