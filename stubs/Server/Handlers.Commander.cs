// Stand-in for the game's servers: the commander screen's requests (rename 3015/12, 3015/11; support
// message 3015/5; read and clear mail 3005/1, 3005/4; claim an achievement 3014/1), the leaderboards
// (3017/1..4, then the player's own place 1135) and the typed pushes of a new mail (1010) and of
// achievement progress (1071).
using System;
using System.Collections.Generic;
using System.Linq;
using TorleVan.Net;

namespace Server
{
    public static partial class Handlers
    {
        const int RenameCost = 100;
        // Language codes in the order of the localization keys of their names (lan1..lan12).
        static readonly string[] Languages = { "EN", "CN", "TW", "DE", "ES", "FR", "IT", "JP", "KR", "", "", "RU" };

        [Msg(3015, 12)]
        static void RenameCostReq(Session s, ByteBuffer d)
        {
            ByteBuffer b = Reply(1247);
            b.writeInt(RenameCost);
            s.Send(b);
        }

        // Rename: an empty, unchanged or taken name, or too few coins, gets the failure reply; the paid
        // rename's new coin total follows (1233).
        [Msg(3015, 11)]
        static void RenameReq(Session s, ByteBuffer d)
        {
            string name = Str(d).Trim();
            PlayerState p = s.player;
            string error = p == null ? "Not logged in." : name == "" ? "Please enter a name." : name == p.roleName ? "That is already your name."
                : s.World.NameTaken(name, p) ? "The name " + name + " is already taken." : p.coin < RenameCost ? "Not enough coins." : null;
            ByteBuffer b = Reply(1249);
            b.writeBool(error == null);
            b.writeUTF(error ?? name);
            if (error == null)
            {
                ServerHost.Log(p.userId + " renamed " + p.roleName + " to " + name);
                p.roleName = name;
                p.coin -= RenameCost;
            }
            s.Send(b);
            if (error != null) return;
            ByteBuffer coin = Reply(1233);
            coin.writeInt(Award.A_COIN);
            coin.writeInt(p.coin);
            s.Send(coin);
        }

        // A message to support: a topic and some text, else the failure reply.
        [Msg(3015, 5)]
        static void SupportReq(Session s, ByteBuffer d)
        {
            byte topic = d.readByte_();
            string text = Str(d).Trim();
            bool ok = s.player != null && topic != 0 && text != "";
            if (ok) ServerHost.Log("support message from " + s.player.userId + " (topic " + topic + "): " + text);
            ByteBuffer b = Reply(1153);
            b.writeBool(ok);
            s.Send(b);
        }

        // Read a mail: its coins, if any, are paid (1063 with the new total); a mail the server no longer
        // has gets the mail list instead.
        [Msg(3005, 1)]
        static void MailRead(Session s, ByteBuffer d)
        {
            int uid = d.readInt();
            if (s.player == null) return;
            Mail m = s.player.mails.Find(x => x.uid == uid);
            if (m == null)
            {
                SendMailList(s);
                return;
            }
            m.isRead = true;
            if (m.coinCount <= 0) return;
            s.player.coin += m.coinCount;
            m.coinCount = 0;
            ByteBuffer b = Reply(1063);
            b.writeBool(true);
            b.writeInt(s.player.coin);
            s.Send(b);
        }

        // Clear the mails read; the list left follows.
        [Msg(3005, 4)]
        static void MailClear(Session s, ByteBuffer d)
        {
            if (s.player == null) return;
            s.player.mails.RemoveAll(m => m.isRead);
            SendMailList(s);
        }

        static void SendMailList(Session s)
        {
            ByteBuffer b = Reply(1063);
            b.writeBool(false);
            s.player.WriteMails(b);
            s.Send(b);
        }

        // Claim an achievement whose goal is reached: its coins are paid, and the achievements that
        // waited for it open (1071).
        [Msg(3014, 1)]
        static void AchieveClaim(Session s, ByteBuffer d)
        {
            short sid = d.readShort();
            PlayerState p = s.player;
            Achievement a = SampleFactory.achievmentSample.get(sid) as Achievement;
            int value = 0;
            ByteBuffer b = Reply(1069);
            bool ok = p != null && a != null && p.achievements.TryGetValue(sid, out value) && value >= a.needValue;
            b.writeBool(ok);
            if (!ok)
            {
                b.writeUTF("not_achieve_goal");
                s.Send(b);
                return;
            }
            p.achievements.Remove(sid);
            p.coin += a.coin;
            b.writeShort(sid);
            b.writeInt(p.coin);
            s.Send(b);
            List<short> next = SampleFactory.achievmentSample.Cast<Achievement>().Where(x => x.preAchSid == sid).Select(x => x.sid).ToList();
            foreach (short n in next) p.achievements[n] = 0;
            if (next.Count > 0) SendAchievements(s, next);
        }

        static void SendAchievements(Session s, List<short> sids)
        {
            ByteBuffer b = Reply(1071);
            b.writeByte_((byte)sids.Count);
            foreach (short sid in sids)
            {
                b.writeShort(sid);
                b.writeInt(s.player.achievements[sid]);
            }
            s.Send(b);
        }

        [Msg(3017, 1)] static void RankPlayers(Session s, ByteBuffer d) { PlayerRanks(s, d, 1); }
        [Msg(3017, 2)] static void RankPlayersLocal(Session s, ByteBuffer d) { PlayerRanks(s, d, 2); }
        [Msg(3017, 3)] static void RankCorps(Session s, ByteBuffer d) { CorpsRanks(s, d, 1); }
        [Msg(3017, 4)] static void RankCorpsLocal(Session s, ByteBuffer d) { CorpsRanks(s, d, 2); }

        // Named commanders by score, best first (type 1 all, 2 those of the asker's language) -> 1092:
        // rows from start, at most count, each with the score its military rank needs.
        static void PlayerRanks(Session s, ByteBuffer d, byte type)
        {
            short start = d.readShort(), count = d.readShort();
            PlayerState p = s.player;
            if (p == null) return;
            List<CorpsState> corps = CorpsByHonor(s.World);
            List<PlayerState> all = s.World.players.Values.Where(q => q.roleName != "" && (type == 1 || q.lang == p.lang))
                .OrderByDescending(q => q.score).ToList();
            ByteBuffer b = Reply(1092);
            b.writeBool(true);
            b.writeByte_(type);
            if (type == 2) b.writeUTF(LanguageLabel(Array.IndexOf(Languages, p.lang) + 1));
            List<PlayerState> rows = all.Skip(start).Take(count).ToList();
            b.writeShort((short)rows.Count);
            for (int i = 0; i < rows.Count; i++)
            {
                PlayerState q = rows[i];
                int index = start + i + 1;
                b.writeShort(q.honorSid); b.writeShort((short)index);
                b.writeShort((short)(type == 1 && q.rankIndex != 0 ? q.rankIndex - index : 0));
                b.writeUTF(q.roleName); b.writeInt(q.score);
                b.writeInt(((MilitaryRank)SampleFactory.miltaryRank.get(q.honorSid)).needScore);
            }
            s.Send(b);
            if (type == 1) SendMyRank(s, all.IndexOf(p) + 1, p.corps == null ? 0 : corps.IndexOf(p.corps) + 1);
        }

        // Corps by honor (type 1 all, 2 those of the asker's language) -> 1093.
        static void CorpsRanks(Session s, ByteBuffer d, byte type)
        {
            short start = d.readShort(), count = d.readShort();
            PlayerState p = s.player;
            if (p == null) return;
            int lang = Array.IndexOf(Languages, p.lang) + 1;
            List<CorpsState> rows = CorpsByHonor(s.World).Where(c => type == 1 || c.location == lang).Skip(start).Take(count).ToList();
            ByteBuffer b = Reply(1093);
            b.writeBool(true);
            b.writeByte_(type);
            if (type == 2) b.writeUTF(LanguageLabel(lang));
            b.writeShort((short)rows.Count);
            for (int i = 0; i < rows.Count; i++)
            {
                CorpsState c = rows[i];
                b.writeShort((short)(start + i + 1)); b.writeShort(0); b.writeByte_(c.icon); b.writeInt(c.color);
                b.writeUTF(c.name); b.writeInt(c.honor); b.writeInt(c.stars); b.writeByte_((byte)c.sid);
                b.writeShort((short)c.members.Count);
            }
            s.Send(b);
        }

        // Corps by honor, best first (the first look at them makes the corps already on the server).
        static List<CorpsState> CorpsByHonor(World w)
        {
            return w.Corps.Values.OrderByDescending(c => c.honor).ToList();
        }

        static string LanguageLabel(int lang)
        {
            return lang > 0 ? "lan" + lang : "";
        }

        // The player's own place (0: not ranked) and its corps' place; the first time it is told, else
        // the places moved since. The countdown runs to the next full hour, when rankings refresh.
        static void SendMyRank(Session s, int index, int corpsIndex)
        {
            PlayerState p = s.player;
            DateTime now = DateTime.UtcNow;
            ByteBuffer b = Reply(1135);
            new Countdown(3600 - now.Minute * 60 - now.Second, 3600).Write(b);
            b.writeInt(index);
            b.writeInt(corpsIndex);
            b.writeBool(p.rankIndex == 0);
            if (p.rankIndex != 0) b.writeInt(p.rankIndex - index);
            p.rankIndex = index;
            s.Send(b);
        }

        // push 1010 <sender>|<title>|<text>[|<coins>]: a new mail to every player logged in.
        // push 1071 <sid>=<value>...: achievement progress of the players logged in who have it open.
        static string PushCommander(ServerHost server, short id, string[] a)
        {
            string[] mail = string.Join(" ", a.Skip(2)).Split('|');
            int coins = 0;
            if (id == 1010 && (mail.Length < 3 || (mail.Length > 3 && !int.TryParse(mail[3], out coins)))) return "push 1010 <sender>|<title>|<text>[|<coins>]";
            Dictionary<short, int> progress = new Dictionary<short, int>();
            foreach (string arg in id == 1071 ? a.Skip(2) : new string[0])
            {
                string[] kv = arg.Split('=');
                short sid; int value;
                Achievement ach = kv.Length == 2 && short.TryParse(kv[0], out sid) ? SampleFactory.achievmentSample.get(sid) as Achievement : null;
                if (ach == null || !int.TryParse(kv[1], out value)) return "push 1071 <achievement sid>=<value>...";
                progress[ach.sid] = Math.Min(value, ach.needValue);
            }
            if (id == 1071 && progress.Count == 0) return "push 1071 <achievement sid>=<value>...";
            int sent = 0;
            lock (server.world)
            {
                Session[] list;
                lock (server.sessions) list = server.sessions.Where(x => x.isGame && x.player != null).ToArray();
                foreach (Session s in list)
                {
                    PlayerState p = s.player;
                    if (id == 1010)
                    {
                        Mail m = new Mail { uid = server.world.NextUid(), sender = mail[0].Trim(), title = mail[1].Trim(), contents = mail[2].Trim(), leftTime = 7 * 86400, coinCount = coins };
                        p.mails.Add(m);
                        ByteBuffer b = Reply(1010);
                        b.writeInt(m.uid); b.writeBool(false); b.writeUTF(m.sender); b.writeUTF(m.title);
                        b.writeUTF(m.contents); b.writeInt(m.leftTime); b.writeInt(m.coinCount);
                        s.Send(b);
                        sent++;
                        continue;
                    }
                    List<short> open = progress.Keys.Where(sid => p.achievements.ContainsKey(sid)).ToList();
                    if (open.Count == 0) continue;
                    foreach (short sid in open) p.achievements[sid] = progress[sid];
                    SendAchievements(s, open);
                    sent++;
                }
            }
            return "pushed " + id + " to " + sent + " player(s)";
        }
    }
}
