/*
 * Reads one guild ranking entry from a server buffer, consuming each field in sequence, so the
 * order must match how the server writes it.
 */
using TorleVan.Net;
public class CorpsRank
{
    public int index;
    public int indexOffset;
    public byte CorpsIconIndex;
    public int CorpsColor;
    public string name;
    public int score;
    public int stars;
    public byte level;
    public short memberCount;
    public static CorpsRank bytesRead(ByteBuffer data)
    {
        CorpsRank model = new CorpsRank();
        // Position values arrive as shorts and are widened to int.
        model.index = data.readShort();
        model.indexOffset = data.readShort();
        model.CorpsIconIndex = data.readByte_();
        // The colour arrives packed into one int.
        model.CorpsColor = data.readInt();
        model.name = data.readUTF(false);
        model.score = data.readInt();
        model.stars = data.readInt();
        model.level = data.readByte_();
        model.memberCount = data.readShort();
        return model;
    }
}
