// Stand-in for the game's servers: the centre server's login requests (9001), the game server's
// login (3000), heartbeat (3001) and the player's login reports (3015).
using System;
using TorleVan.Net;

namespace Server
{
    public static partial class Handlers
    {
        // Strings as the client writes them; ByteBuffer.readUTF would also reshape them for display.
        static string Str(ByteBuffer d)
        {
            return d.reader.ReadString();
        }

        static ByteBuffer Reply(short id)
        {
            ByteBuffer b = new ByteBuffer();
            b.writeShort(id);
            return b;
        }

        // 1026: the game servers to connect to (this one), or why not.
        static void SendServers(Session s, string userId)
        {
            ByteBuffer b = Reply(1026);
            b.writeBool(true);
            b.writeUTF(userId);
            b.writeByte_(1);
            b.writeUTF(s.Server.config.host);
            b.writeUTF(s.Server.config.gamePort.ToString());
            s.Send(b);
            ServerHost.Log("user " + userId + " sent to the game server");
        }

        static void SendRefusal(Session s, string msg)
        {
            ByteBuffer b = Reply(1026);
            b.writeBool(false);
            b.writeByte_(3);
            b.writeUTF(msg);
            s.Send(b);
        }

        // A client older than server.json minVersion gets the forced-update branch (1026 type 1).
        static bool VersionOk(Session s, short main, short sub)
        {
            string[] v = s.Server.config.minVersion.Split('.');
            int minMain = int.Parse(v[0]), minSub = v.Length > 1 ? int.Parse(v[1]) : 0;
            if (main > minMain || (main == minMain && sub >= minSub)) return true;
            ByteBuffer b = Reply(1026);
            b.writeBool(false);
            b.writeByte_(1);
            b.writeUTF(s.Server.config.appUrl);
            b.writeUTF("Version " + main + "." + sub + " is too old: please update to " + s.Server.config.minVersion + ".");
            s.Send(b);
            return false;
        }

        // New guest: os, language, account type -> 1117 with a new guest id.
        [Msg(9001, 2)]
        static void NewGuest(Session s, ByteBuffer d)
        {
            Str(d);
            s.lang = Str(d);
            string id = s.World.NewGuestId();
            ByteBuffer b = Reply(1117);
            b.writeUTF(id);
            s.Send(b);
            ServerHost.Log("new guest " + id);
        }

        // Resume a guest: versions, guest id, os, language, account type, load platform -> 1026.
        [Msg(9001, 5)]
        static void ResumeGuest(Session s, ByteBuffer d)
        {
            short main = d.readShort(), sub = d.readShort();
            string guest = Str(d);
            Str(d);
            s.lang = Str(d);
            if (!VersionOk(s, main, sub)) return;
            if (guest == "") SendRefusal(s, "No guest account to resume.");
            else SendServers(s, guest);
        }

        // Platform account: versions, account id, guest id (may be empty), os, language, account type,
        // load platform, China token -> 1026. A new account that comes with a guest id keeps the
        // guest's progress.
        [Msg(9001, 6)]
        static void AccountServers(Session s, ByteBuffer d)
        {
            short main = d.readShort(), sub = d.readShort();
            string account = Str(d), guest = Str(d);
            Str(d);
            s.lang = Str(d);
            if (!VersionOk(s, main, sub)) return;
            if (account == "")
            {
                SendRefusal(s, "The platform gave no account id.");
                return;
            }
            string userId;
            if (!s.World.accounts.TryGetValue(account, out userId))
            {
                userId = guest != "" ? guest : account;
                s.World.accounts[account] = userId;
            }
            SendServers(s, userId);
        }

        // iOS advertising id: kept, no reply.
        [Msg(9001, 7)]
        static void Idfa(Session s, ByteBuffer d)
        {
            s.idfa = Str(d);
        }

        // Login: user id, os, language -> 1001 with the player record.
        [Msg(3000)]
        static void Login(Session s, ByteBuffer d)
        {
            string userId = Str(d);
            Str(d);
            string lang = Str(d);
            if (userId == "")
            {
                Refuse(s, 1001, "No user id: log in again.");
                return;
            }
            s.player = s.World.Player(userId);
            s.player.lang = lang;
            s.player.FinishDue();
            ByteBuffer b = Reply(1001);
            b.writeBool(true);
            s.player.Write(b);
            s.Send(b);
            ServerHost.Log("login " + userId + " (" + (s.player.roleName == "" ? "new commander" : s.player.roleName) + ")");
        }

        [Msg(3001)]
        static void Ping(Session s, ByteBuffer d)
        {
            s.Send(Reply(1100));
        }

        [Msg(3015, 1)]
        static void Language(Session s, ByteBuffer d)
        {
            s.lang = Str(d);
            if (s.player != null) s.player.lang = s.lang;
        }

        // Name the commander: an empty name or one another commander has gets the failure reply.
        [Msg(3015, 2)]
        static void CheckName(Session s, ByteBuffer d)
        {
            string name = Str(d).Trim();
            ByteBuffer b = Reply(1108);
            if (s.player == null || name == "" || s.World.NameTaken(name, s.player))
            {
                b.writeBool(false);
                b.writeUTF(s.player == null ? "Not logged in." : name == "" ? "noInputAnything" : "The name " + name + " is already taken.");
            }
            else
            {
                s.player.roleName = name;
                b.writeBool(true);
                b.writeUTF(name);
            }
            s.Send(b);
        }

        // The client's login report once it has entered the game: the day's state follows (Handlers.Social.cs).
        [Msg(3015, 4)]
        static void ClientLogin(Session s, ByteBuffer d)
        {
            if (s.player == null) return;
            s.player.lastLogin = DateTime.UtcNow;
            SendEntered(s);
        }

        [Msg(3015, 13)]
        static void ClientPlatform(Session s, ByteBuffer d)
        {
            short platform = d.readShort();
            if (s.player != null) s.player.loadPlatform = (byte)platform;
        }
    }
}
