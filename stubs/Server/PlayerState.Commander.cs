// Stand-in for the game's servers: what the commander screen adds to a player's state (the place in the
// leaderboard last told to the player, from which 1135 reports a move) and the mail list as the player
// record writes it (part 27; 1063 sends it alone).
using TorleVan.Net;

namespace Server
{
    public partial class PlayerState
    {
        public int rankIndex;

        public void WriteMails(ByteBuffer b)
        {
            b.writeByte_((byte)mails.Count);
            foreach (Mail m in mails)
            {
                b.writeInt(m.uid); b.writeBool(m.isRead); b.writeUTF(m.sender); b.writeUTF(m.title);
                b.writeUTF(m.contents); b.writeInt(m.leftTime); b.writeInt(m.coinCount);
            }
        }
    }
}
