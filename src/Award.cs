/*
 * Carries a set of resource amounts, with awardType as a bit mask recording which fields are
 * present. Each property setter sets its bit, and bytesRead reads a field only when its bit is
 * set, so the mask both drives parsing and marks what applies. awardPlayer adds the present
 * amounts to the player, while refushPlayer overwrites the player's values with them.
 */
using TorleVan.Net;

public class Award
{
    /// <summary>
    /// One bit per field. Example: a type of 0x05 means coin and crystal only.
    /// </summary>
    public const int A_COIN = 0x01;
    public const int A_METAL = 0x02;
    public const int A_CRYSTAL = 0x04;
    public const int A_SCORE = 0x08;
    public const int A_MERIT = 0x10;
    public const int A_ENERGY = 0x20;
    public const int A_CORPSWAR_ACT = 0x40;
    public int awardType;
    private int mine;
    private int metal;
    private int crystal;
    private int score;
    private int merit;
    private int energy;
    private int corpsWarAct;
    /// <summary>
    /// Read together with score and applied only under the A_SCORE bit.
    /// </summary>
    public short honorSid;
    /// <summary>
    /// Setting any property, even to zero, marks that field as present.
    /// </summary>
    public int Mine
    {
        get { return mine; }
        set
        {
            mine = value;
            awardType |= A_COIN;
        }
    }
    public int Metal
    {
        get { return metal; }
        set
        {
            metal = value;
            awardType |= A_METAL;
        }
    }
    public int Crystal
    {
        get { return crystal; }
        set
        {
            crystal = value;
            awardType |= A_CRYSTAL;
        }
    }
    public int Score
    {
        get { return score; }
        set
        {
            score = value;
            awardType |= A_SCORE;
        }
    }
    public int MERIT
    {
        get { return merit; }
        set 
		{
			merit=value;
			awardType|= A_MERIT;
		}
    }
    public int ENERGY
    {
        get { return energy; }
        set
        {
            energy = value;
            awardType |= A_ENERGY;
        }
    }
    public int CORPSWAR_ACT
    {
        get { return corpsWarAct; }
        set 
		{
			corpsWarAct=value;
			awardType|= A_CORPSWAR_ACT;
		}
    }
    /// <summary>
    /// Adds each present amount. A field whose bit is clear leaves the player's value untouched.
    /// </summary>
    public void awardPlayer(Player player)
    {
        if (awardType == 0)
            return;

        if ((awardType & A_COIN) == A_COIN)
        {
            player.Coin += mine;
        }
        if ((awardType & A_METAL) == A_METAL)
        {
            player.Metal += metal;
        }
        if ((awardType & A_CRYSTAL) == A_CRYSTAL)
        {
            player.Crystal += crystal;
        }
        if ((awardType & A_SCORE) == A_SCORE)
        {
            // Score and honor are assigned rather than added, even when the other fields are
            // added.
            player.Score = score;
            player.HonorSid = honorSid;
        }
        if ((awardType & A_MERIT) == A_MERIT)
        {
            player.CorpsMerit += merit;
        }
        if ((awardType & A_ENERGY) == A_ENERGY)
        {
			player.Energy+=energy;
        }
        if ((awardType & A_CORPSWAR_ACT) == A_CORPSWAR_ACT)
        {
            player.SlgEnergy += corpsWarAct;
        }
    }

    /// <summary>
    /// Uses the same mask as awardPlayer but assigns every present field, so the award is treated
    /// as the player's new totals.
    /// </summary>
    public void refushPlayer(Player player)
    {
        if (awardType == 0)
            return;

        if ((awardType & A_COIN) == A_COIN)
        {
            player.Coin = mine;
        }
        if ((awardType & A_METAL) == A_METAL)
        {
            player.Metal = metal;
        }
        if ((awardType & A_CRYSTAL) == A_CRYSTAL)
        {
            player.Crystal = crystal;
        }
        if ((awardType & A_SCORE) == A_SCORE)
        {
            player.Score = score;
            player.HonorSid = honorSid;
        }
        if ((awardType & A_MERIT) == A_MERIT)
        {
            player.CorpsMerit = merit;
        }
        if ((awardType & A_ENERGY) == A_ENERGY)
        {
            player.Energy = energy;
        }
        if ((awardType & A_CORPSWAR_ACT) == A_CORPSWAR_ACT)
        {
            player.SlgEnergy = corpsWarAct;
        }
    }

    /// <summary>
    /// Fields are read in bit order. score and honorSid are two-byte shorts; the rest are four-byte
    /// ints. Example: type 0x09 reads an int for mine, then a short score and a short honorSid.
    /// </summary>
    public static Award bytesRead(ByteBuffer data)
    {

        Award award = new Award();
        award.awardType = data.readInt();
        if ((award.awardType & A_COIN) == A_COIN)
        {
            award.mine = data.readInt();
        }
        if ((award.awardType & A_METAL) == A_METAL)
        {
            award.metal = data.readInt();
        }
        if ((award.awardType & A_CRYSTAL) == A_CRYSTAL)
        {
            award.crystal = data.readInt();
        }
        if ((award.awardType & A_SCORE) == A_SCORE)
        {
            award.score = data.readShort();
            award.honorSid = data.readShort();
        }
        if ((award.awardType & A_MERIT) == A_MERIT)
        {
            award.merit = data.readInt();
        }
        if ((award.awardType & A_ENERGY) == A_ENERGY)
        {
            award.energy = data.readInt();
        }
        if ((award.awardType & A_CORPSWAR_ACT) == A_CORPSWAR_ACT)
        {
            award.corpsWarAct = data.readInt();
        }
        return award;
    }
}
