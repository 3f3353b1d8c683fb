/*
 * Reads one player ranking entry from a server buffer. The fields must be read in exactly this
 * order, and the three short values are widened into ints.
 */
using TorleVan.Net;
public class Rank
{
    public int index;
    public int indexOffset;
    public string name;
    public short rankSid;
    public int score;
    public int scoreMax;
    public static Rank bytesRead(ByteBuffer data)
    {
        Rank model = new Rank();
        model.rankSid = data.readShort();
        model.index = data.readShort();
        model.indexOffset = data.readShort();
        model.name = data.readUTF(false);
        model.score = data.readInt();
        model.scoreMax = data.readInt();
        return model;
    }
}
