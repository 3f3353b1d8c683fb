// Stand-in for the game's servers: the colony stations: switch the defending
// colony ship 3012/17 -> 1158; upgrade it 3012/8 -> 1075, cancel 3009/22 -> 1078, finish now 3009/20
// -> 1076, timer end 3009/21 -> 1077; skins: sale list 3018/17 -> 1229, buy 3018/16 -> 1228, apply
// 3012/21 -> 1227; turrets: install 3012/1 -> 1037, remove 3012/2 -> 1036, build and upgrade timer
// ends 3009/12 -> 1039, 3009/13 -> 1043; the defence layout 3012/3, /5, /6, /11, /12 -> 1067; the
// refineries: collect 3010/12 -> 1101, speed up 3010/7 -> 1054, collector ship upgrade 3012/15 ->
// 1131, finish now 3009/29 and timer end 3009/28 -> 1134; space hulks 3012/13 -> 1111.
using System;
using System.Collections.Generic;
using TorleVan.Net;
using UnityEngine;

namespace Server
{
    public static partial class Handlers
    {
        static StationState ColonyStation(Session s, int uid)
        {
            return s.player == null ? null : s.player.Station(uid);
        }

        static bool ColonyTimeUp(Countdown c)
        {
            return c != null && c.Remain <= 1;
        }

        // Replies whose failure branch carries the message, then the whole station list.
        static void ColonyFail(Session s, ByteBuffer b, string why)
        {
            b.writeUTF(why);
            s.player.WriteStations(b);
            s.Send(b);
        }

        // The station chosen defends the home planet, the one that did goes free.
        [Msg(3012, 17)]
        static void ChangeColonize(Session s, ByteBuffer d)
        {
            StationState st = ColonyStation(s, d.readInt());
            if (st == null) return;
            ByteBuffer b = Reply(1158);
            b.writeBool(st.state != ColonizeStation.State.DEFEND_HOME);
            if (st.state == ColonizeStation.State.DEFEND_HOME)
            {
                ColonyFail(s, b, "This colony ship already defends the home planet.");
                return;
            }
            foreach (StationState other in s.player.stations) other.state = ColonizeStation.State.FREE;
            st.state = ColonizeStation.State.DEFEND_HOME;
            b.writeInt(st.uid);
            s.player.WriteStation(b, st);
            s.Send(b);
        }

        // Start the upgrade of a colonize ship.
        [Msg(3012, 8)]
        static void ColonizeUpgrade(Session s, ByteBuffer d)
        {
            StationState st = ColonyStation(s, d.readInt());
            if (st == null) return;
            PlayerState p = s.player;
            ColonizeStation cs = PlayerState.Sample(st);
            ColonizeStation next = cs.nextLevelSid == 0 ? null : (ColonizeStation)SampleFactory.colonizeStation.get(cs.nextLevelSid);
            Building cc = p.HomeBuilding(Building.BLD_COMMAND_CENTER);
            string why = next == null ? "The colony ship is at its top level."
                : st.upgrade != null ? "The colony ship is already upgrading."
                : cc == null || cc.level < next.needMainLevel ? "Command Center level " + next.needMainLevel + " required."
                : p.metal < next.levelUpMetal ? "Not enough metal." : p.crystal < next.levelUpCrystal ? "Not enough crystal."
                : !p.HaveScv() ? "not_enough_SCV" : null;
            ByteBuffer b = Reply(1075);
            b.writeBool(why == null);
            if (why != null)
            {
                ColonyFail(s, b, why);
                return;
            }
            p.metal -= next.levelUpMetal;
            p.crystal -= next.levelUpCrystal;
            st.upgrade = new Countdown(next.levelUpTime, next.levelUpTime);
            p.scvCount++;
            b.writeInt(p.metal); b.writeInt(p.crystal); b.writeInt(st.uid);
            b.writeInt(st.uid); st.upgrade.Write(b);
            s.Send(b);
            ServerHost.Log(p.userId + " upgrades colony ship " + st.uid + " to level " + next.level);
        }

        static void ColonizeLevelUp(PlayerState p, StationState st)
        {
            st.sid = PlayerState.Sample(st).nextLevelSid;
            st.upgrade = null;
            if (p.scvCount > 0) p.scvCount--;
        }

        [Msg(3009, 22)]
        static void ColonizeCancel(Session s, ByteBuffer d)
        {
            StationState st = ColonyStation(s, d.readInt());
            if (st == null) return;
            ByteBuffer b = Reply(1078);
            b.writeBool(st.upgrade != null);
            if (st.upgrade == null)
            {
                ColonyFail(s, b, "No upgrade under way.");
                return;
            }
            ColonizeStation next = (ColonizeStation)SampleFactory.colonizeStation.get(PlayerState.Sample(st).nextLevelSid);
            s.player.metal += next.levelUpMetal;
            s.player.crystal += next.levelUpCrystal;
            st.upgrade = null;
            if (s.player.scvCount > 0) s.player.scvCount--;
            b.writeInt(st.uid); b.writeInt(s.player.metal); b.writeInt(s.player.crystal);
            s.Send(b);
        }

        [Msg(3009, 20)]
        static void ColonizeFinishNow(Session s, ByteBuffer d)
        {
            StationState st = ColonyStation(s, d.readInt());
            if (st == null) return;
            PlayerState p = s.player;
            int cost = st.upgrade == null ? 0 : GameContents.getTimeCost(st.upgrade.Remain);
            string why = st.upgrade == null ? "No upgrade under way." : p.coin < cost ? "not_enough_ucoin" : null;
            ByteBuffer b = Reply(1076);
            b.writeBool(why == null);
            if (why != null)
            {
                b.writeUTF(why);
                b.writeInt(p.coin);
                p.WriteStations(b);
                s.Send(b);
                return;
            }
            p.coin -= cost;
            ColonizeLevelUp(p, st);
            b.writeInt(p.coin); b.writeShort(st.sid);
            p.WriteStation(b, st);
            s.Send(b);
        }

        [Msg(3009, SubCode.COLONIZ_SHIPUP_END)]
        static void ColonizeTimerEnd(Session s, ByteBuffer d)
        {
            StationState st = ColonyStation(s, d.readInt());
            if (st == null) return;
            ByteBuffer b = Reply(1077);
            b.writeBool(ColonyTimeUp(st.upgrade));
            if (!ColonyTimeUp(st.upgrade))
            {
                ColonyFail(s, b, st.upgrade == null ? "No upgrade under way." : "The upgrade is not over yet.");
                return;
            }
            ColonizeLevelUp(s.player, st);
            b.writeShort(st.sid);
            s.player.WriteStation(b, st);
            s.Send(b);
        }

        // The skins the store sells (every one that is not a default hull).
        [Msg(3018, 17)]
        static void SkinSaleList(Session s, ByteBuffer d)
        {
            List<short> sale = new List<short>();
            foreach (ColonizeSkin skin in SampleFactory.colonizeSkinSample) if (!skin.isDefault) sale.Add(skin.sid);
            ByteBuffer b = Reply(1229);
            b.writeByte_((byte)sale.Count);
            foreach (short sid in sale) b.writeShort(sid);
            s.Send(b);
        }

        [Msg(3018, 16)]
        static void SkinBuy(Session s, ByteBuffer d)
        {
            short sid = d.readShort();
            PlayerState p = s.player;
            if (p == null) return;
            ColonizeSkin skin = SampleFactory.colonizeSkinSample.get(sid) as ColonizeSkin;
            string why = skin == null || skin.isDefault ? "This skin is not for sale." : p.skins.Contains(sid) ? "You own this skin already."
                : p.coin < skin.costValue ? "not_enough_ucoin" : null;
            ByteBuffer b = Reply(1228);
            b.writeBool(why == null);
            if (why == null)
            {
                p.coin -= skin.costValue;
                p.skins.Add(sid);
                b.writeInt(p.coin); b.writeShort(sid);
            }
            else b.writeUTF(why);
            s.Send(b);
        }

        [Msg(3012, 21)]
        static void SkinSet(Session s, ByteBuffer d)
        {
            StationState st = ColonyStation(s, d.readInt());
            short sid = d.readShort();
            if (st == null) return;
            ColonizeSkin skin = SampleFactory.colonizeSkinSample.get(sid) as ColonizeSkin;
            string why = skin == null || !s.player.skins.Contains(sid) ? "You do not own this skin."
                : skin.colonizeType != PlayerState.Sample(st).type ? "This skin does not fit the colony ship." : null;
            ByteBuffer b = Reply(1227);
            b.writeBool(why == null);
            if (why == null)
            {
                st.skinSid = sid;
                b.writeInt(st.uid); b.writeShort(sid);
            }
            else b.writeUTF(why);
            s.Send(b);
        }

        // A turret held goes onto a free, unlocked base, if the station's turret CPU allows it.
        [Msg(3012, 1)]
        static void TurretInstall(Session s, ByteBuffer d)
        {
            StationState st = ColonyStation(s, d.readInt());
            int uid = d.readInt();
            byte index = d.readByte_();
            if (st == null) return;
            PlayerState p = s.player;
            Item turret = p.fortList.Find(f => f.uid == uid);
            ColonizeStation cs = PlayerState.Sample(st);
            int pop = 0;
            foreach (Item t in st.turrets.Values) pop += PlayerState.Fort(t.sid).needPop;
            string why = turret == null ? "No such turret." : p.turretBuilds.ContainsKey(uid) || p.turretUpgrades.ContainsKey(uid) ? "The turret is not ready."
                : !cs.checkTurretUnlock(index) ? "This base is locked." : st.turrets.ContainsKey(index) ? "This base holds a turret."
                : pop + PlayerState.Fort(turret.sid).needPop > cs.FortPopNum ? "not_enough_energy" : null;
            if (why == null)
            {
                p.fortList.Remove(turret);
                st.turrets[index] = turret;
            }
            TurretReply(s, 1037, why, st.uid, uid, index);
        }

        [Msg(3012, 2)]
        static void TurretRemove(Session s, ByteBuffer d)
        {
            StationState st = ColonyStation(s, d.readInt());
            int uid = d.readInt();
            byte index = d.readByte_();
            if (st == null) return;
            PlayerState p = s.player;
            Item turret;
            AmmunitionBuilding factory = p.HomeBuilding(Building.AMMUNITION) as AmmunitionBuilding;
            string why = !st.turrets.TryGetValue(index, out turret) || turret.uid != uid ? "No such turret on this base."
                : factory != null && p.fortList.Count >= factory.turretMaxCount ? "turretMaxCountLimit2" : null;
            if (why == null)
            {
                st.turrets.Remove(index);
                p.fortList.Add(turret);
            }
            TurretReply(s, 1036, why, st.uid, uid, index);
        }

        static void TurretReply(Session s, short id, string why, int stationUid, int uid, byte index)
        {
            ByteBuffer b = Reply(id);
            b.writeBool(why == null);
            b.writeInt(stationUid); b.writeInt(uid); b.writeByte_(index);
            if (why != null) b.writeUTF(why);
            s.Send(b);
        }

        // The build or upgrade timer of a turret ran out on the client: the turret as it is now.
        [Msg(3009, SubCode.TURRET_PRODUCT_END)]
        static void TurretBuilt(Session s, ByteBuffer d) { TurretTimerEnd(s, d.readInt(), 1039, false); }

        [Msg(3009, SubCode.TURRET_UPGRAD_END)]
        static void TurretUpgraded(Session s, ByteBuffer d) { TurretTimerEnd(s, d.readInt(), 1043, true); }

        static void TurretTimerEnd(Session s, int uid, short id, bool upgrade)
        {
            PlayerState p = s.player;
            if (p == null) return;
            Dictionary<int, Countdown> timers = upgrade ? p.turretUpgrades : p.turretBuilds;
            Countdown c;
            Item turret = p.fortList.Find(f => f.uid == uid);
            string why = turret == null || !timers.TryGetValue(uid, out c) ? "No such turret at work." : !ColonyTimeUp(c) ? "The turret is not ready yet." : null;
            ByteBuffer b = Reply(id);
            b.writeBool(why == null);
            if (why != null)
            {
                b.writeUTF(why);
                s.Send(b);
                return;
            }
            timers.Remove(uid);
            if (upgrade) turret.sid = PlayerState.Fort(turret.sid).nextLevelSid;
            PlayerState.WriteFort(b, turret, 0);
            s.Send(b);
        }

        // The defence layout. Ships placed leave the hangar, ships taken back return to it, and
        // the station's ship population (popNum and its abilities) caps what defends it.
        static void DefenceReply(Session s, string why)
        {
            ByteBuffer b = Reply(1067);
            b.writeBool(why == null);
            if (why != null)
            {
                b.writeUTF(why);
                s.player.WriteStations(b);
            }
            s.player.WriteShips(b);
            s.Send(b);
        }

        static Vector3 ColonyPosition(ByteBuffer d)
        {
            return new Vector3(d.readFloat(), d.readFloat(), d.readFloat());
        }

        // Why the station may not take these defenders in place of the ones it has, or null.
        static string DefenceRefusal(PlayerState p, StationState st, List<Defender> layout)
        {
            Dictionary<byte, int> more = new Dictionary<byte, int>();
            int pop = 0;
            foreach (Defender d in layout)
            {
                if (!p.ships.ContainsKey(d.type)) return "No such ship.";
                more[d.type] = (more.ContainsKey(d.type) ? more[d.type] : 0) + 1;
                pop += p.ShipPop(d.type);
            }
            foreach (Defender d in st.defenders) if (more.ContainsKey(d.type)) more[d.type]--;
            foreach (KeyValuePair<byte, int> m in more) if (m.Value > p.ships[m.Key].count) return "Not enough ships in the hangar.";
            if (pop > PlayerState.Sample(st).PopNum) return "defend_units_full";
            return null;
        }

        // The layout becomes the station's: the hangar gives or takes back the difference.
        static void SetDefence(PlayerState p, StationState st, List<Defender> layout)
        {
            foreach (Defender d in st.defenders) p.ships[d.type].count++;
            foreach (Defender d in layout) p.ships[d.type].count--;
            st.defenders = layout;
        }

        [Msg(3012, 3)]
        static void DefenceSave(Session s, ByteBuffer d)
        {
            StationState st = ColonyStation(s, d.readInt());
            if (st == null) return;
            string why = null;
            Dictionary<RefineryState, Vector3> places = new Dictionary<RefineryState, Vector3>();
            for (int i = 0, n = d.readByte_(); i < n; i++)
            {
                RefineryState r = s.player.Refinery(st, d.readByte_());
                Vector3 pos = ColonyPosition(d);
                if (r == null) why = "No such building on this station.";
                else places[r] = pos;
            }
            List<Defender> layout = new List<Defender>();
            for (int i = 0, n = d.readShort(); i < n; i++)
                layout.Add(new Defender { uid = d.readInt(), type = d.readByte_(), position = ColonyPosition(d) });
            why = why ?? DefenceRefusal(s.player, st, layout);
            if (why == null)
            {
                foreach (KeyValuePair<RefineryState, Vector3> pl in places) pl.Key.position = pl.Value;
                SetDefence(s.player, st, layout);
                if (layout.Count > 0) MissionProgress(s, 101, 1);
            }
            DefenceReply(s, why);
        }

        [Msg(3012, 5)]
        static void DefenceAddShip(Session s, ByteBuffer d)
        {
            StationState st = ColonyStation(s, d.readInt());
            Defender ship = new Defender { uid = d.readInt(), type = d.readByte_(), position = ColonyPosition(d) };
            if (st == null) return;
            List<Defender> layout = new List<Defender>(st.defenders);
            layout.Add(ship);
            string why = st.defenders.Exists(x => x.uid == ship.uid) ? "This place is taken." : DefenceRefusal(s.player, st, layout);
            if (why == null) SetDefence(s.player, st, layout);
            DefenceReply(s, why);
        }

        [Msg(3012, 6)]
        static void DefenceRemoveShip(Session s, ByteBuffer d)
        {
            StationState st = ColonyStation(s, d.readInt());
            int uid = d.readInt();
            if (st == null) return;
            Defender ship = st.defenders.Find(x => x.uid == uid);
            if (ship != null) SetDefence(s.player, st, st.defenders.FindAll(x => x != ship));
            DefenceReply(s, ship == null ? "No such defender." : null);
        }

        [Msg(3012, 11)]
        static void DefenceAddBuilding(Session s, ByteBuffer d)
        {
            StationState st = ColonyStation(s, d.readInt());
            byte type = d.readByte_();
            Vector3 pos = ColonyPosition(d);
            if (st == null) return;
            RefineryState r = s.player.Refinery(st, type);
            if (r != null) r.position = pos;
            DefenceReply(s, r == null ? "No such building on this station." : null);
        }

        [Msg(3012, 12)]
        static void DefenceMoveShip(Session s, ByteBuffer d)
        {
            StationState st = ColonyStation(s, d.readInt());
            int uid = d.readInt();
            byte type = d.readByte_();
            Vector3 pos = ColonyPosition(d);
            if (st == null) return;
            Defender ship = st.defenders.Find(x => x.uid == uid && x.type == type);
            if (ship != null) ship.position = pos;
            DefenceReply(s, ship == null ? "No such defender." : null);
        }

        // What a refinery holds goes to the player's store, up to its cap.
        [Msg(3010, 12)]
        static void RefineryCollect(Session s, ByteBuffer d)
        {
            StationState st = ColonyStation(s, d.readInt());
            byte type = d.readByte_();
            RefineryState r = st == null ? null : s.player.Refinery(st, type);
            if (r == null) return;
            PlayerState p = s.player;
            int amount = PlayerState.Output(r);
            if (((RefineBuilding)SampleFactory.buildingSample.get(r.sid)).refineType == 1)
                p.crystal = Math.Max(p.crystal, Math.Min(p.crystal + amount, p.StoreCap(false)));
            else p.metal = Math.Max(p.metal, Math.Min(p.metal + amount, p.StoreCap(true)));
            r.collected = DateTime.UtcNow;
            ByteBuffer b = Reply(1101);
            b.writeByte_(type); b.writeInt(amount); b.writeInt(p.crystal); b.writeInt(p.metal);
            s.Send(b);
        }

        // A refinery works twice as fast for an hour, for its speedCosts in coins.
        [Msg(3010, 7)]
        static void RefinerySpeedUp(Session s, ByteBuffer d)
        {
            StationState st = ColonyStation(s, d.readInt());
            byte type = d.readByte_();
            RefineryState r = st == null ? null : s.player.Refinery(st, type);
            if (r == null) return;
            PlayerState p = s.player;
            int cost = ((RefineBuilding)SampleFactory.buildingSample.get(r.sid)).speedCosts;
            string why = r.speedUp != null && r.speedUp.Remain > 0 ? "The refinery is sped up already." : p.coin < cost ? "not_enough_ucoin" : null;
            ByteBuffer b = Reply(1054);
            b.writeBool(why == null);
            if (why != null)
            {
                b.writeUTF(why);
                b.writeInt(p.coin);
                s.Send(b);
                return;
            }
            // What the last speed-up made stays in the refinery.
            if (r.speedUp != null) r.collected = DateTime.UtcNow.AddHours(-PlayerState.Output(r) / (double)Math.Max(1, PlayerState.Pro(r)));
            p.coin -= cost;
            r.speedUp = new Countdown(PlayerState.SpeedUpSeconds, PlayerState.SpeedUpSeconds);
            b.writeInt(p.coin); b.writeInt(st.uid); b.writeByte_(type); r.speedUp.Write(b);
            s.Send(b);
        }

        static RefineShip RefineShipNext(Item ship)
        {
            short next = ((RefineShip)SampleFactory.refineShipSample.get(ship.sid)).nextSid;
            return next == 0 ? null : (RefineShip)SampleFactory.refineShipSample.get(next);
        }

        // A collector ship upgrade: the next level's needResource, paid in metal at a crystal
        // refinery and in crystal at a metal one (as RefineShipBox.Up checks), and a builder robot.
        [Msg(3012, 15)]
        static void RefineShipUpgrade(Session s, ByteBuffer d)
        {
            StationState st = ColonyStation(s, d.readInt());
            byte type = d.readByte_();
            int uid = d.readInt();
            RefineryState r = st == null ? null : s.player.Refinery(st, type);
            if (r == null) return;
            PlayerState p = s.player;
            RefineBuilding rb = (RefineBuilding)SampleFactory.buildingSample.get(r.sid);
            Item ship = r.ships.Find(x => x.uid == uid);
            RefineShip next = ship == null ? null : RefineShipNext(ship);
            bool payMetal = rb.refineType == 1;
            string why = ship == null ? "No such collector ship." : next == null ? "The collector ship is at its top level."
                : r.shipUps.ContainsKey(uid) ? "The collector ship is already upgrading."
                : rb.level < next.needLevel ? "Refinery level " + next.needLevel + " required."
                : (payMetal ? p.metal : p.crystal) < next.needResource ? (payMetal ? "Not enough metal." : "Not enough crystal.")
                : !p.HaveScv() ? "not_enough_SCV" : null;
            ByteBuffer b = Reply(1131);
            b.writeBool(why == null);
            if (why != null)
            {
                b.writeUTF(why);
                s.Send(b);
                return;
            }
            if (payMetal) p.metal -= next.needResource;
            else p.crystal -= next.needResource;
            Countdown up = new Countdown(next.BuildTime, next.BuildTime);
            r.shipUps[uid] = up;
            p.scvCount++;
            b.writeInt(uid);
            b.writeInt(uid); b.writeBool(true); b.writeInt(st.uid); b.writeByte_(type); b.writeInt(uid); up.Write(b);
            b.writeInt(p.crystal); b.writeInt(p.metal);
            s.Send(b);
        }

        [Msg(3009, 29)]
        static void RefineShipFinishNow(Session s, ByteBuffer d) { RefineShipDone(s, d, true); }

        [Msg(3009, SubCode.SHIP_REFINE_UPEND)]
        static void RefineShipTimerEnd(Session s, ByteBuffer d) { RefineShipDone(s, d, false); }

        // The collector ship reaches its next level: for coins now, or when its timer is up.
        static void RefineShipDone(Session s, ByteBuffer d, bool now)
        {
            StationState st = ColonyStation(s, d.readInt());
            byte type = d.readByte_();
            int uid = d.readInt();
            RefineryState r = st == null ? null : s.player.Refinery(st, type);
            if (r == null) return;
            PlayerState p = s.player;
            Item ship = r.ships.Find(x => x.uid == uid);
            Countdown up;
            r.shipUps.TryGetValue(uid, out up);
            int cost = now && up != null ? GameContents.getTimeCost(up.Remain) : 0;
            string why = ship == null || up == null ? "No upgrade under way." : !now && !ColonyTimeUp(up) ? "The upgrade is not over yet."
                : p.coin < cost ? "not_enough_ucoin" : null;
            ByteBuffer b = Reply(1134);
            b.writeBool(why == null);
            if (why != null)
            {
                b.writeUTF(why);
                s.Send(b);
                return;
            }
            p.coin -= cost;
            ship.sid = RefineShipNext(ship).sid;
            r.shipUps.Remove(uid);
            if (p.scvCount > 0) p.scvCount--;
            b.writeInt(p.coin); b.writeByte_(type); b.writeShort(ship.sid);
            b.writeInt(uid); b.writeBool(false);
            s.Send(b);
        }

        // A dredger brought in a space hulk: metal by its tons, and coins for the heavier ones.
        [Msg(3012, 13)]
        static void CollectHulk(Session s, ByteBuffer d)
        {
            int uid = d.readInt();
            PlayerState p = s.player;
            if (p == null) return;
            Hulk hulk = p.hulks.Find(h => h.uid == uid);
            int metal = 0, coin = 0;
            if (hulk != null)
            {
                p.hulks.Remove(hulk);
                metal = Math.Max(0, Math.Min(100 * hulk.tonsLevel, p.StoreCap(true) - p.metal));
                coin = 5 * (hulk.tonsLevel - 1);
                p.metal += metal;
                p.coin += coin;
            }
            ByteBuffer b = Reply(1111);
            b.writeInt(metal); b.writeInt(p.metal); b.writeInt(coin); b.writeInt(p.coin);
            s.Send(b);
        }
    }
}
