/*
 * Holds one corps member or applicant as read from the network, together with the position sample
 * that decides what they may do. Setting PositionSid resolves title again, with 0 meaning no
 * position. CompareTo orders members by contribution, highest first, and the can checks read
 * permission bits from the position's limits.
 */
using UnityEngine;
using TorleVan.Net;
public class CorpsMember : System.IComparable<CorpsMember>
{
    private short positionSid;
    public short PositionSid
    {
        get { return positionSid; }
        set { positionSid = value;
        // Sid 0 clears the title, so every permission check returns false.
        if (positionSid != 0)
        {
            title = SampleFactory.corpsPositionSample.getInstance(positionSid) as CorpsPosition;
        }
        else
        {
            title = null;
        }
        }
    }
    public string userId;
    public string roleName;
    public int contribute;
    public int hornorLevel;
    public int playerLevel;
    public int leftTime;
   
    public CorpsPosition title;
    public int CompareTo(CorpsMember other)
    {
        
        // Returns 0 for equal contributions, so the sort treats them as equal.
        if (this.contribute == other.contribute)
        {
            return 0;
        }
        if (this.contribute < other.contribute)//执行此方法的可以认为是大值
        {
            // Returning 1 when this is smaller puts larger contributions first, so 500 sorts ahead
            // of 200.
            return 1;
        }
        return -1;
    }
    public bool canOperatMember()
    {
        if (title == null)
        {
            return false;
        }
        // A limits value of -1 grants every right. Otherwise bit 1 allows managing members, bit 2
        // editing the notice and bit 4 editing the info.
        if (title.limits == -1) //master
        {
            return true;
        }

        return (title.limits&1)==1;
    }
    public bool canModifyNotice()
    {
        if (title == null)
        {
            return false;
        }
        if (title.limits == -1)
        {
            return true;
        }
        return (title.limits & 2) == 2;
    }

    public bool canModifyInfos()
    {
        if (title == null)
        {
            return false;
        }
        if (title.limits == -1)
        {
            return true;
        }
        return (title.limits & 4) == 4;
    }

    public CorpsMember bytesRead(ByteBuffer data)
    {
        userId = data.readUTF(false);
        roleName = data.readUTF(false);
        // Sets the backing field and resolves title directly, bypassing the property setter's
        // check for 0.
        positionSid = data.readShort();
        title = SampleFactory.corpsPositionSample.getInstance(positionSid) as CorpsPosition;
        playerLevel = data.readShort();
        contribute =  data.readInt();
        hornorLevel = data.readShort();
        leftTime = data.readInt();
        return this;
    }
}
