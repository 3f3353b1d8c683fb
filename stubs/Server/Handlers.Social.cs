// Stand-in for the game's servers: chat (global 3019/1, language 3019/2, corps 3021/4, with the
// histories 1146/2059/1119 sent once the client has entered the game), the seven-day login gift (1187,
// claim 3015/3 -> 1189), the month cards' daily award (2055), the store's coin goods (3018/13 -> 1186,
// /1 -> 1073, /12 -> 1094, /15 -> 1224, /4 -> 1051) and real-money purchases (3007/4-7), plus the pushes of
// notices (1152, 1125, 1151) and of the month cards (2057).
using System;
using System.Linq;
using System.Text.Json;
using TorleVan.Net;

namespace Server
{
    public static partial class Handlers
    {
        // Seconds a safe-time goods cools down after it was bought.
        const int SafeTimeCooldown = 86400;
        // The alliance cap and the gift switch of the config (1151).
        const byte MaxAlliance = 3;
        const bool OpenGift = true;

        static void Warn(Session s, string text)
        {
            ByteBuffer b = Reply(3002);
            b.writeUTF(text);
            s.Send(b);
        }

        static void SendTo(Session s, ByteBuffer b, Func<PlayerState, bool> who)
        {
            Session[] list;
            lock (s.Server.sessions) list = s.Server.sessions.Where(x => x.isGame && x.player != null && who(x.player)).ToArray();
            foreach (Session x in list) x.Send(b);
        }

        // Once the client has entered the game (3015/4): the config, the seven-day gift, the chat histories.
        static void SendEntered(Session s)
        {
            PlayerState p = s.player;
            ByteBuffer b = Reply(1151);
            b.writeByte_(MaxAlliance);
            b.writeBool(OpenGift);
            s.Send(b);

            p.CountLoginDay();
            b = Reply(1187);
            b.writeByte_(p.giftDay);
            b.writeBool(p.giftClaimed < p.giftDay);
            new Countdown((int)(p.giftStart.AddDays(7) - DateTime.UtcNow).TotalSeconds, 7 * 86400).Write(b);
            s.Send(b);

            SendChatHistory(s, 1146, s.World.globalChat, false);
            SendChatHistory(s, 2059, World.Channel(s.World.languageChat, p.lang), false);
            if (p.corpsId != "") SendChatHistory(s, 1119, World.Channel(s.World.corpsChat, p.corpsId), true);
        }

        static void SendChatHistory(Session s, short id, System.Collections.Generic.List<ChatLine> lines, bool corps)
        {
            ByteBuffer b = Reply(id);
            b.writeByte_((byte)lines.Count);
            foreach (ChatLine c in lines) WriteChat(b, c, corps);
            s.Send(b);
        }

        // A chat line: user id, name, level (corps: position), seconds since, text; outside the corps
        // channel the sender's corps id, and with a corps its icon and colour.
        static void WriteChat(ByteBuffer b, ChatLine c, bool corps)
        {
            b.writeUTF(c.userId); b.writeUTF(c.roleName); b.writeShort(c.level);
            b.writeInt((int)(DateTime.UtcNow - c.time).TotalSeconds); b.writeUTF(c.text);
            if (corps) return;
            b.writeUTF(c.corpsId);
            if (c.corpsId.Trim() != "") { b.writeByte_(c.icon); b.writeInt(c.color); }
        }

        // The line a player says, or null (with the warning) for an empty text.
        static ChatLine Say(Session s, ByteBuffer d, short level)
        {
            string text = Str(d).Trim();
            if (s.player == null) return null;
            if (text == "")
            {
                Warn(s, "There is nothing to send.");
                return null;
            }
            CorpsState corps = s.player.corps;
            return new ChatLine { userId = s.player.userId, roleName = s.player.roleName, level = level, text = text, corpsId = s.player.corpsId,
                icon = corps == null ? (byte)0 : corps.icon, color = corps == null ? -1 : corps.color };
        }

        static ByteBuffer ChatPush(short id, ChatLine c, bool corps)
        {
            ByteBuffer b = Reply(id);
            WriteChat(b, c, corps);
            return b;
        }

        static short LevelOf(PlayerState p)
        {
            PlayerLevel l = GameContents.getPlayerLevel(p.levelSid);
            return (short)(l == null ? 1 : l.level);
        }

        // Global chat costs GameContents.chatCost coins; every player hears it (1098).
        [Msg(3019, 1)]
        static void GlobalChat(Session s, ByteBuffer d)
        {
            ChatLine c = Say(s, d, s.player == null ? (short)0 : LevelOf(s.player));
            if (c == null) return;
            if (s.player.coin < GameContents.chatCost)
            {
                Warn(s, "not_enough_ucoin");
                return;
            }
            s.player.coin -= GameContents.chatCost;
            World.Add(s.World.globalChat, c);
            SendTo(s, ChatPush(1098, c, false), p => true);
        }

        // Language chat: the players of the sender's language hear it (2060), and on the SLG map (its language
        // channel, Chat.SEND_MSG_TO_LANGUAGE_CHAT) those in a corps.
        [Msg(3019, 2)]
        static void LanguageChat(Session s, ByteBuffer d)
        {
            ChatLine c = Say(s, d, s.player == null ? (short)0 : LevelOf(s.player));
            if (c == null) return;
            string lang = s.player.lang;
            World.Add(World.Channel(s.World.languageChat, lang), c);
            SendTo(s, ChatPush(2060, c, false), p => p.lang == lang);
            if (s.player.corps != null) SlgSay(s, c.text, 3);
        }

        // Corps chat: only a corps member can speak, and the corps hears it (1120).
        [Msg(3021, 4)]
        static void CorpsChat(Session s, ByteBuffer d)
        {
            MemberState member = s.player == null || s.player.corps == null ? null : s.player.corps.Member(s.player);
            ChatLine c = Say(s, d, member == null ? (short)0 : member.position);
            if (c == null) return;
            if (c.corpsId == "")
            {
                Warn(s, "You are not in a corps.");
                return;
            }
            World.Add(World.Channel(s.World.corpsChat, c.corpsId), c);
            SendTo(s, ChatPush(1120, c, true), p => p.corpsId == c.corpsId);
        }

        // Claim the seven-day gift of a day (u8): only today's, once -> 1189.
        [Msg(3015, 3)]
        static void LoginGift(Session s, ByteBuffer d)
        {
            PlayerState p = s.player;
            byte day = d.readByte_();
            DailyAward award = SampleFactory.dailyAward.Cast<DailyAward>().FirstOrDefault(a => a.day == day);
            ByteBuffer b = Reply(1189);
            bool ok = p != null && award != null && day == p.giftDay && p.giftClaimed < day;
            b.writeBool(ok);
            if (!ok)
            {
                b.writeByte_(p == null ? (byte)0 : p.giftDay);
                b.writeUTF(p != null && p.giftClaimed >= day ? "This gift has been taken." : "This gift is not for today.");
                s.Send(b);
                return;
            }
            p.giftClaimed = day;
            p.crystal += award.crystal; p.metal += award.metal; p.coin += award.coin;
            b.writeInt(p.crystal); b.writeInt(p.metal); b.writeInt(p.coin); b.writeByte_(day);
            s.Send(b);
        }

        // Take today's award of a bought month card (i16 card sid): once a day while it has days -> 2055.
        [Msg(2055)]
        static void MonthCardAward(Session s, ByteBuffer d)
        {
            PlayerState p = s.player;
            short sid = d.readShort();
            MonthCard card = SampleFactory.monthCardSample.get(sid) as MonthCard;
            int days = 0;
            DateTime last;
            bool taken = p != null && p.monthCardClaimed.TryGetValue(sid, out last) && last == DateTime.UtcNow.Date;
            bool ok = p != null && card != null && p.monthCards.TryGetValue(sid, out days) && days > 0 && !taken;
            ByteBuffer b = Reply(2055);
            b.writeBool(ok);
            if (!ok)
            {
                b.writeUTF(taken ? "Today's award has been taken." : "This month card has no award to take.");
                s.Send(b);
                return;
            }
            p.monthCards[sid] = days - 1;
            p.monthCardClaimed[sid] = DateTime.UtcNow.Date;
            p.coin += card.coins; p.corpsMerit += card.merits;
            b.writeShort(sid); b.writeInt(p.coin); b.writeInt(p.corpsMerit);
            s.Send(b);
        }

        static Goods GoodsOf(short sid)
        {
            return SampleFactory.goodsSample.get(sid) as Goods;
        }

        static int Cap(PlayerState p, Func<Building, int> cap)
        {
            int c = 0;
            foreach (BuildingState b in p.buildings.Values) c += cap(SampleFactory.buildingSample.get(b.sid) as Building);
            return c;
        }

        // The coin packs not bought yet give double the first time -> 1186.
        [Msg(3018, 13)]
        static void DoubleState(Session s, ByteBuffer d)
        {
            short[] sids = SampleFactory.goodsSample.Cast<Goods>().Where(g => g.type == Goods.TYPE_UCOIN && g.subType != Goods.MONTH_CARD
                && g.subType != Goods.DAY_GIFT && s.player != null && !s.player.goodsBought.Contains(g.sid)).Select(g => g.sid).ToArray();
            ByteBuffer b = Reply(1186);
            b.writeByte_((byte)sids.Length);
            foreach (short sid in sids) b.writeShort(sid);
            s.Send(b);
        }

        // Metal or crystal up to the goods' share of the cap, at the coin price of the amount -> 1073.
        [Msg(3018, 1)]
        static void BuyResource(Session s, ByteBuffer d)
        {
            PlayerState p = s.player;
            Goods g = GoodsOf(d.readShort());
            bool metal = g != null && g.subType == Goods.SUB_METAL;
            int value = 0, cost = 0;
            string fault = g == null || g.type != Goods.TYPE_RES || (g.subType != Goods.SUB_METAL && g.subType != Goods.SUB_CRYSTAL) ? "Unknown goods." : null;
            if (fault == null)
            {
                int cap = Cap(p, x => x is CenterBuilding ? (metal ? ((CenterBuilding)x).metalCap : ((CenterBuilding)x).crystalCap)
                    : x is StoreBuilding ? (metal ? ((StoreBuilding)x).metalCap : ((StoreBuilding)x).crystalCap) : 0);
                value = (int)(cap * g.buyValue - (metal ? p.metal : p.crystal));
                cost = GameContents.getResCost(value);
                fault = value <= 0 ? (metal ? "MetalFull_over" : "CrystalFull_over") : p.coin < cost ? "not_enough_ucoin" : null;
            }
            ByteBuffer b = Reply(1073);
            b.writeBool(fault == null);
            if (fault != null)
            {
                b.writeUTF(fault); b.writeInt(p.coin);
                s.Send(b);
                return;
            }
            p.coin -= cost;
            if (metal) p.metal += value; else p.crystal += value;
            b.writeInt(p.coin); b.writeInt(metal ? p.metal : 0); b.writeInt(metal ? 0 : p.crystal);
            s.Send(b);
        }

        // Energy up to the command centre's cap; each buy of the day costs once more -> 1094.
        [Msg(3018, 12)]
        static void BuyEnergy(Session s, ByteBuffer d)
        {
            PlayerState p = s.player;
            Goods g = SampleFactory.goodsSample.Cast<Goods>().First(x => x.type == Goods.TYPE_RES && x.subType == Goods.SUB_ENERGE);
            if (p.energyBuyPeriod.Remain == 0)
            {
                p.energyBuyCount = 0;
                p.energyBuyPeriod = new Countdown(86400, 86400);
            }
            int value = (int)(Cap(p, x => x is CenterBuilding ? ((CenterBuilding)x).energyCap : 0) * g.buyValue - p.energy);
            int cost = g.costValue * (p.energyBuyCount + 1);
            string fault = value <= 0 ? "Energy is full." : p.coin < cost ? "not_enough_ucoin" : null;
            ByteBuffer b = Reply(1094);
            b.writeBool(fault == null);
            if (fault != null) b.writeUTF(fault);
            else
            {
                p.coin -= cost;
                p.energy += value;
                p.energyBuyCount++;
            }
            b.writeInt(p.energy); b.writeInt(p.coin);
            if (fault == null)
            {
                b.writeBool(true);
                b.writeByte_(p.energyBuyCount);
                p.energyBuyPeriod.Write(b);
            }
            s.Send(b);
        }

        // Corps merit for coins -> 1224.
        [Msg(3018, 15)]
        static void BuyCorpsCoin(Session s, ByteBuffer d)
        {
            PlayerState p = s.player;
            Goods g = GoodsOf(d.readShort());
            string fault = g == null || g.type != Goods.TYPE_CCOIN ? "Unknown goods." : p.coin < g.costValue ? "not_enough_ucoin" : null;
            ByteBuffer b = Reply(1224);
            b.writeBool(fault == null);
            if (fault != null) b.writeUTF(fault);
            else
            {
                p.coin -= g.costValue;
                p.corpsMerit += (int)g.buyValue;
            }
            b.writeInt(p.corpsMerit); b.writeInt(p.coin);
            s.Send(b);
        }

        // Safe time for coins: the goods' seconds are added to the protection, then it cools down -> 1051.
        [Msg(3018, 4)]
        static void BuySafeTime(Session s, ByteBuffer d)
        {
            PlayerState p = s.player;
            short sid = d.readShort();
            Goods g = GoodsOf(sid);
            Countdown cd;
            string fault = g == null || g.type != Goods.TYPE_OTHER || g.subType != Goods.SUB_SAFE ? "Unknown goods."
                : p.safeTimeCDs.TryGetValue(sid, out cd) && cd.Remain > 0 ? "This safe time cannot be bought again yet."
                : p.coin < g.costValue ? "not_enough_ucoin" : null;
            ByteBuffer b = Reply(1051);
            b.writeBool(fault == null);
            if (fault != null)
            {
                b.writeUTF(fault);
                s.Send(b);
                return;
            }
            p.coin -= g.costValue;
            int remain = (p.safeTime == null ? 0 : p.safeTime.Remain) + (int)g.buyValue;
            p.safeTime = new Countdown(remain, remain);
            p.safeTimeCDs[sid] = cd = new Countdown(SafeTimeCooldown, SafeTimeCooldown);
            b.writeInt(p.coin); b.writeInt(remain); b.writeShort(sid); cd.Write(b);
            s.Send(b);
        }

        // The goods a store product id names (on any platform).
        static Goods GoodsOfProduct(string productId)
        {
            foreach (Goods g in SampleFactory.goodsSample)
                foreach (string entry in (g.productIdStr ?? "").Split(';'))
                {
                    string[] kv = entry.Split(',');
                    if (kv.Length == 2 && kv[1].Trim() == productId) return g;
                }
            return null;
        }

        // A paid receipt is checked with the store that issued it before anything is granted. The stand-in
        // holds no store key to check a receipt's signature against, so no receipt passes: the reply of the
        // goods' kind (coins 1011, builder robot 1188, month card 2056, day gift 2058) refuses it, carrying
        // the order id back so that the client drops the order from its cache.
        static void RefuseReceipt(Session s, short sid, string productId, string backPid)
        {
            Goods g = GoodsOf(sid);
            if (g != null && GoodsOfProduct(productId) != g) g = null;
            short id = g == null ? (short)1011 : g.type == Goods.TYPE_OTHER && g.subType == Goods.SUB_SCV ? (short)1188
                : g.subType == Goods.MONTH_CARD ? (short)2056 : g.subType == Goods.DAY_GIFT ? (short)2058 : (short)1011;
            ByteBuffer b = Reply(id);
            b.writeBool(false);
            b.writeUTF(backPid);
            b.writeUTF(g == null ? "Unknown product." : "The purchase could not be verified.");
            if (id == 1188)
            {
                PlayerState p = s.player;
                b.writeByte_(p == null ? (byte)0 : p.scvMaxCount); b.writeByte_(p == null ? (byte)0 : p.scvCount); b.writeBool(p != null && p.isAlreadyBuyScv);
            }
            s.Send(b);
            ServerHost.Log("purchase of " + productId + " refused: receipt not verified");
        }

        // iOS receipt: goods sid, product id, receipt, load platform.
        [Msg(3007, 4)]
        static void AppleReceipt(Session s, ByteBuffer d)
        {
            short sid = d.readShort();
            string productId = Str(d), receipt = Str(d);
            RefuseReceipt(s, sid, productId, receipt);
        }

        // Google Play purchase: goods sid, product id, purchase JSON, signature, load platform.
        [Msg(3007, 5)]
        static void GoogleReceipt(Session s, ByteBuffer d)
        {
            short sid = d.readShort();
            string productId = Str(d), json = Str(d);
            string orderId = "";
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    JsonElement e;
                    if (doc.RootElement.TryGetProperty("orderId", out e)) orderId = e.GetString();
                }
            }
            catch (JsonException) { }
            RefuseReceipt(s, sid, productId, orderId);
        }

        // A new, unpaid order for a product at its price (product id, price in cents, load platform), or
        // why not; the payment app is handed the order and pays (or not) with the provider.
        static string NewOrder(Session s, ByteBuffer d, out Goods g)
        {
            string productId = Str(d);
            int free = d.readInt();
            g = GoodsOfProduct(productId);
            if (g == null || g.free != free) return null;
            ServerHost.Log("order for " + productId + " (" + free + " cents) placed, unpaid");
            return "order-" + s.World.NextUid();
        }

        // WeChat Pay: the order string for the app -> 2053.
        [Msg(3007, 6)]
        static void WeChatOrder(Session s, ByteBuffer d)
        {
            Goods g;
            string order = NewOrder(s, d, out g);
            ByteBuffer b = Reply(2053);
            b.writeBool(order != null);
            b.writeUTF(order == null ? "Unknown product." : "out_trade_no=" + order + "&body=" + g.name + "&total_fee=" + g.free);
            s.Send(b);
        }

        // The "agame" SDK's pay: charset, notify url, partner, order number, sign, subject -> 2054.
        [Msg(3007, 7)]
        static void AgameOrder(Session s, ByteBuffer d)
        {
            Goods g;
            string order = NewOrder(s, d, out g);
            ByteBuffer b = Reply(2054);
            b.writeBool(order != null);
            if (order == null) b.writeUTF("Unknown product.");
            else foreach (string v in new[] { "utf-8", s.Server.config.appUrl + "/notify", "stand-in", order, "", g.name }) b.writeUTF(v);
            s.Send(b);
        }

        // push 1152 <text> | 1125 <icon> <text> | 1151 <alliance cap> <open gift: true/false> | 2057
        static string PushSocial(ServerHost server, short id, string[] a)
        {
            ByteBuffer b = Reply(id);
            bool openGift;
            byte cap;
            switch (id)
            {
                case 1152:
                    b.writeUTF(string.Join(" ", a.Skip(2)));
                    break;
                case 1125:
                    if (a.Length < 4) return "push 1125 <icon> <text> (icon - for the default)";
                    b.writeByte_(1);
                    b.writeUTF(a[2] == "-" ? "" : a[2]);
                    b.writeUTF(string.Join(" ", a.Skip(3)));
                    break;
                case 1151:
                    if (a.Length < 4 || !byte.TryParse(a[2], out cap) || !bool.TryParse(a[3], out openGift)) return "push 1151 <alliance cap> <true|false>";
                    b.writeByte_(cap);
                    b.writeBool(openGift);
                    break;
                default:
                    // Each player's month cards and day gifts, as a new day starts.
                    int sent = 0;
                    lock (server.world)
                    {
                        Session[] list;
                        lock (server.sessions) list = server.sessions.Where(x => x.isGame && x.player != null).ToArray();
                        foreach (Session s in list)
                        {
                            ByteBuffer m = Reply(2057);
                            s.player.WriteMonthCards(m);
                            s.Send(m);
                            sent++;
                        }
                    }
                    return "pushed 2057 to " + sent + " player(s)";
            }
            server.Broadcast(b);
            return "pushed " + id + " to " + GameClients(server) + " client(s)";
        }
    }
}
