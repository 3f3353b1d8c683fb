// Stand-in for the game's servers: the corps screen (3021: list, create, apply, edit, notice, donate,
// quit; layouts in the header of src/Corps_Model.cs), the member actions of MemberButton
// (MessageID.CTC_CORPS_REQUEST: accept or reject an applicant, kick, titles -> 1030, 1031, 1109) and
// the practice duel with a member (MessageID.CTC_TASK Corps_fightWithMe -> 1148). Whoever else of
// the corps is online, and a player let in or sent away, gets the corps again (1136).
using System;
using System.Linq;
using TorleVan.Net;

namespace Server
{
    public static partial class Handlers
    {
        static Session Online(Session s, PlayerState p)
        {
            lock (s.Server.sessions) return s.Server.sessions.FirstOrDefault(x => x.isGame && x.player == p);
        }

        // 1136 to the online players given, but not to the one the reply goes to.
        static void PushCorps(Session s, params PlayerState[] who)
        {
            foreach (PlayerState p in who.Distinct())
            {
                Session x = Online(s, p);
                if (x == null || x == s) continue;
                ByteBuffer b = Reply(1136);
                p.WriteCorps(b);
                x.Send(b);
            }
        }

        // A reply of bool, then the player's corps, or why not.
        static void CorpsAnswer(Session s, short id, string error, params PlayerState[] alsoTell)
        {
            ByteBuffer b = Reply(id);
            b.writeBool(error == null);
            if (error != null) b.writeUTF(error);
            else s.player.corps.Write(b);
            s.Send(b);
            if (error == null) PushCorps(s, s.player.corps.members.Select(m => m.player).Concat(alsoTell).ToArray());
        }

        // The corps list of a player with none -> 1027.
        [Msg(3021, 1)]
        static void CorpsList(Session s, ByteBuffer d)
        {
            ByteBuffer b = Reply(1027);
            b.writeShort((short)s.World.Corps.Count);
            foreach (CorpsState c in s.World.Corps.Values) c.WriteShort(b);
            s.Send(b);
        }

        // The form of create (3021/2) and edit (3021/5): name, info, icon, colour, location, condition,
        // taken into c when they are fine (a name other than self's taken by another corps is not).
        static string ReadLook(Session s, ByteBuffer d, CorpsState c, CorpsState self)
        {
            string name = Str(d).Trim(), info = Str(d);
            byte icon = d.readByte_();
            int color = d.readInt();
            byte location = d.readByte_(), condition = d.readByte_();
            if (name == "") return "Give the corps a name.";
            if (s.World.CorpsNameTaken(name, self)) return "That corps name is taken.";
            if (icon >= Corps.CorpsIcons.Length) return "No such corps badge.";
            c.name = name; c.info = info; c.icon = icon; c.color = color; c.location = location; c.condition = condition;
            ServerHost.Log("corps " + name + ": location " + location + ", condition " + condition + ", colour " + color.ToString("X8"));
            return null;
        }

        // Create a corps for Corps.COST coins -> 1028: coins left, the corps.
        [Msg(3021, 2)]
        static void CreateCorps(Session s, ByteBuffer d)
        {
            PlayerState p = s.player;
            CorpsState look = new CorpsState();
            string error = p.corps != null ? "You are already in a corps." : ReadLook(s, d, look, null);
            if (error == null && p.coin < Corps.COST) error = "Not enough coins to found a corps.";
            if (error != null)
            {
                Refuse(s, 1028, error);
                return;
            }
            CorpsState c = s.World.NewCorps(p, look.name);
            c.info = look.info; c.icon = look.icon; c.color = look.color; c.location = look.location; c.condition = look.condition;
            p.coin -= Corps.COST;
            ByteBuffer b = Reply(1028);
            b.writeBool(true);
            b.writeInt(p.coin);
            c.Write(b);
            s.Send(b);
            ServerHost.Log(p.roleName + " founded the corps " + c.name);
        }

        // Apply to a corps -> 1029: joined at once when it takes anyone (condition 0), else waits.
        [Msg(3021, 3)]
        static void ApplyCorps(Session s, ByteBuffer d)
        {
            PlayerState p = s.player;
            CorpsState c = s.World.CorpsOf(Str(d));
            string error = p.corps != null ? "You are already in a corps." : c == null ? "No such corps."
                : c.members.Count >= c.Sample.maxNum ? "That corps is full."
                : GameContents.getPlayerLevel(p.levelSid).level < c.levelLimit ? "Your level is too low for that corps." : null;
            if (error != null)
            {
                Refuse(s, 1029, error);
                return;
            }
            ByteBuffer b = Reply(1029);
            b.writeBool(true);
            b.writeBool(c.condition == 0);
            if (c.condition == 0)
            {
                s.World.Join(c, p, 3);
                c.Write(b);
            }
            else if (!c.applies.Any(m => m.player == p)) c.applies.Add(new MemberState { player = p });
            s.Send(b);
            PushCorps(s, c.members.Select(m => m.player).ToArray());
        }

        // Edit the look and info -> 1103 (title with MODIFY_INFOS).
        [Msg(3021, 5)]
        static void EditCorps(Session s, ByteBuffer d)
        {
            CorpsState c = s.player.corps;
            CorpsAnswer(s, 1103, c == null ? "You are not in a corps." : !c.Can(s.player, CorpsPosition.MODIFY_INFOS) ? "Your title may not edit the corps." : ReadLook(s, d, c, c));
        }

        // Publish the notice -> 1102: the notice (title with MODIFY_NOTICE).
        [Msg(3021, 6)]
        static void CorpsNotice(Session s, ByteBuffer d)
        {
            CorpsState c = s.player.corps;
            string notice = Str(d);
            if (c == null || !c.Can(s.player, CorpsPosition.MODIFY_NOTICE))
            {
                Refuse(s, 1102, "Your title may not change the notice.");
                return;
            }
            c.notice = notice;
            ByteBuffer b = Reply(1102);
            b.writeBool(true);
            b.writeUTF(notice);
            s.Send(b);
            PushCorps(s, c.members.Select(m => m.player).ToArray());
        }

        // Donate crystal and metal to a tech -> 1123: 1000 donated give one merit to the player and one
        // exp to the tech and the corps, ten merit one contribution; full exp takes the next level.
        [Msg(3021, 7)]
        static void Donate(Session s, ByteBuffer d)
        {
            PlayerState p = s.player;
            CorpsState c = p.corps;
            byte type = d.readByte_();
            int crystal = d.readInt(), metal = d.readInt();
            CorpsTech tech = c != null && c.techs.ContainsKey(type) ? (CorpsTech)SampleFactory.corpsTechSample.get(c.techs[type]) : null;
            string error = c == null ? "You are not in a corps." : tech == null ? "The corps has no such tech."
                : c.Sample.level < tech.needCorpsLevel ? "The corps level is too low for that tech."
                : crystal < 0 || metal < 0 || crystal + metal <= 0 ? "Choose what to donate."
                : crystal > p.crystal || metal > p.metal ? "Not enough resources." : null;
            if (error != null)
            {
                Refuse(s, 1123, error);
                return;
            }
            p.crystal -= crystal;
            p.metal -= metal;
            int merit = (crystal + metal) / 1000;
            p.corpsMerit += merit;
            c.Member(p).contribute += merit / 10;
            int exp = c.techExp[tech.sid] + merit;
            CorpsTech next = (CorpsTech)SampleFactory.corpsTechSample.get((short)tech.nextLevelSid);
            if (next != null && exp >= tech.levelUpNeedExp && c.Sample.level >= next.needCorpsLevel)
            {
                c.techExp.Remove(tech.sid);
                c.techs[type] = next.sid;
                exp -= tech.levelUpNeedExp;
                tech = next;
            }
            c.techExp[tech.sid] = exp;
            c.exp += merit;
            if (c.Sample.levelUpNeedExp > 0 && c.exp >= c.Sample.levelUpNeedExp && SampleFactory.corpsSample.get((short)(c.sid + 1)) != null)
            {
                c.exp -= c.Sample.levelUpNeedExp;
                c.sid++;
            }
            ByteBuffer b = Reply(1123);
            b.writeBool(true);
            b.writeInt(p.crystal); b.writeInt(p.metal); b.writeInt(p.corpsMerit);
            c.Write(b);
            s.Send(b);
            PushCorps(s, c.members.Select(m => m.player).ToArray());
        }

        // Leave the corps -> 1104; the leader only when alone, and then the corps is gone.
        [Msg(3021, 8)]
        static void QuitCorps(Session s, ByteBuffer d)
        {
            PlayerState p = s.player;
            CorpsState c = p.corps;
            if (c == null || (c.Member(p).position == 1 && c.members.Count > 1))
            {
                Refuse(s, 1104, c == null ? "You are not in a corps." : "Make another member the leader first.");
                return;
            }
            c.members.RemoveAll(m => m.player == p);
            p.corps = null;
            if (c.members.Count == 0) s.World.Corps.Remove(c.uid);
            ByteBuffer b = Reply(1104);
            b.writeBool(true);
            s.Send(b);
            PushCorps(s, c.members.Select(m => m.player).ToArray());
        }

        // The member of the player's corps (or its applicant) a MemberButton names, or the reason not.
        static string Target(Session s, ByteBuffer d, bool applicant, int flag, out MemberState m)
        {
            string userId = Str(d);
            CorpsState c = s.player.corps;
            m = c == null ? null : (applicant ? c.applies : c.members).Find(x => x.player.userId == userId);
            if (c == null) return "You are not in a corps.";
            if (!c.Can(s.player, flag)) return "Your title may not do that.";
            if (m == null) return applicant ? "That application is gone." : "That commander is not in your corps.";
            if (m.player == s.player) return "Not on yourself.";
            return null;
        }

        // Accept (true) or reject an applicant -> 1030.
        [Msg(MessageID.CTC_CORPS_REQUEST, (int)RequestType.AcceptJoin)]
        static void AcceptJoin(Session s, ByteBuffer d)
        {
            MemberState m;
            string error = Target(s, d, true, CorpsPosition.OPERAT_MEMBER, out m);
            bool accept = d.readBool();
            CorpsState c = s.player.corps;
            if (error == null)
            {
                c.applies.Remove(m);
                if (accept && m.player.corps != null) error = m.player.roleName + " has joined another corps.";
                else if (accept && c.members.Count >= c.Sample.maxNum) error = "The corps is full.";
                else if (accept) s.World.Join(c, m.player, 3);
            }
            CorpsAnswer(s, 1030, error, m == null ? new PlayerState[0] : new[] { m.player });
        }

        // Send a member away -> 1031; never the leader.
        [Msg(MessageID.CTC_CORPS_REQUEST, (int)RequestType.DropMember)]
        static void DropMember(Session s, ByteBuffer d)
        {
            MemberState m;
            string error = Target(s, d, false, CorpsPosition.OPERAT_MEMBER, out m);
            if (error == null && m.position == 1) error = "The leader cannot be sent away.";
            if (error == null)
            {
                s.player.corps.members.Remove(m);
                m.player.corps = null;
            }
            CorpsAnswer(s, 1031, error, m == null || error != null ? new PlayerState[0] : new[] { m.player });
        }

        // The leader sets a title -> 1109: 0 none (member), 2 deputy (up to its maxCount), 1 hands over
        // the lead.
        [Msg(MessageID.CTC_CORPS_REQUEST, (int)RequestType.DutySet)]
        static void DutySet(Session s, ByteBuffer d)
        {
            MemberState m;
            string error = Target(s, d, false, -1, out m);
            short duty = d.readShort();
            CorpsState c = s.player.corps;
            CorpsPosition pos = (CorpsPosition)SampleFactory.corpsPositionSample.get(duty == 0 ? (short)3 : duty);
            if (error == null && (pos == null || duty == 3)) error = "No such title.";
            else if (error == null && duty == 2 && m.position != 2 && c.members.Count(x => x.position == 2) >= pos.maxCount) error = "No more deputies allowed.";
            if (error == null)
            {
                m.position = pos.sid;
                if (duty == 1) c.Member(s.player).position = 3;
            }
            CorpsAnswer(s, 1109, error);
        }

        // A practice battle against a member's station -> 1148 (Handlers.Battle.cs), as any battle goes on.
        [Msg(MessageID.CTC_TASK, (int)TorleVan.Task.Corps_fightWithMe)]
        static void CorpsFight(Session s, ByteBuffer d)
        {
            string userId = Str(d);
            PlayerState p = s.player;
            MemberState m = p.corps == null ? null : p.corps.members.Find(x => x.player.userId == userId);
            string error = m == null ? "That commander is not in your corps." : m.player == p ? "Not on yourself."
                : m.player.Home() == null ? "That commander has no station yet." : p.FleetShips() == 0 ? "no_battle_fleets" : null;
            if (error != null) Refuse(s, 1148, error);
            else SendReady(s, 1148, NewFight(p, DynGalaxy_View.BattleMode.corpsFight, m.player.Defence(s.World), m.player));
        }
    }
}
