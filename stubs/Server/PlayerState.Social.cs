// Stand-in for the game's servers: what they keep for the chat, the seven-day login gift, the month
// cards' daily award and the store: the last lines of each chat channel, the player's
// login days and claims, the safe-time cool-downs and the coin packs bought.
using System;
using System.Collections.Generic;
using TorleVan.Net;

namespace Server
{
    public class ChatLine
    {
        public string userId, roleName, text, corpsId;
        public short level;
        public byte icon;
        public int color = -1;
        public DateTime time = DateTime.UtcNow;
    }

    public partial class World
    {
        // Newest first, ChatKeep lines a channel; the language and corps channels by language and corps id.
        public const int ChatKeep = 30;
        public readonly List<ChatLine> globalChat = new List<ChatLine>();
        public readonly Dictionary<string, List<ChatLine>> languageChat = new Dictionary<string, List<ChatLine>>();
        public readonly Dictionary<string, List<ChatLine>> corpsChat = new Dictionary<string, List<ChatLine>>();

        public static List<ChatLine> Channel(Dictionary<string, List<ChatLine>> channels, string key)
        {
            List<ChatLine> lines;
            if (!channels.TryGetValue(key, out lines)) channels[key] = lines = new List<ChatLine>();
            return lines;
        }

        public static void Add(List<ChatLine> lines, ChatLine line)
        {
            lines.Insert(0, line);
            if (lines.Count > ChatKeep) lines.RemoveAt(ChatKeep);
        }
    }

    public partial class PlayerState
    {
        // Seven-day gift: giftDay is the count of days played (up to 7) since giftStart, giftClaimed the
        // last day whose gift was taken.
        public DateTime giftStart, giftLastDay;
        public byte giftDay, giftClaimed;
        // The day each month card's award was last taken (monthCards holds the award days left).
        public Dictionary<short, DateTime> monthCardClaimed = new Dictionary<short, DateTime>();
        public Dictionary<short, Countdown> safeTimeCDs = new Dictionary<short, Countdown>();
        public List<short> goodsBought = new List<short>();

        // A new day of play counts one more day of the seven-day gift.
        public void CountLoginDay()
        {
            DateTime today = DateTime.UtcNow.Date;
            if (giftDay == 0) giftStart = today;
            if (giftLastDay == today || giftDay >= 7) return;
            giftDay++;
            giftLastDay = today;
        }

        // Part 29 of the player record: the safe-time goods still cooling down (sid, remain, all).
        public void WriteSafeTimeCDs(ByteBuffer b)
        {
            List<KeyValuePair<short, Countdown>> cds = new List<KeyValuePair<short, Countdown>>();
            foreach (KeyValuePair<short, Countdown> cd in safeTimeCDs) if (cd.Value.Remain > 0) cds.Add(cd);
            b.writeByte_((byte)cds.Count);
            foreach (KeyValuePair<short, Countdown> cd in cds)
            {
                b.writeShort(cd.Key);
                cd.Value.Write(b);
            }
        }
    }
}
