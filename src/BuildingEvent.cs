/*
 * Building upgrade timer: it reads a building type and an isBorn flag before the shared timing
 * fields. On expiry it reports the end of the upgrade for that building type; subclasses can
 * override sendUpgradeOver.
 */
using TorleVan.Net;


public class BuildingEvent : TimeEvent
{
    public bool isBorn;
    public byte buildingType;
    public BuildingEvent():base()
    {

    }

    public override TimeEvent bytesRead(ByteBuffer data)
    {
        buildingType = data.readByte_();
        isBorn = data.readBool();

        timeOverAction = sendUpgradeOver;
        base.bytesRead(data);
        return this;
    }

    public virtual void sendUpgradeOver()
    {
        // Removing itself here means the manager's own Remove after this callback finds nothing.
        TimeEventManager.removeTimeEvent(this);
        ByteBuffer bb = new ByteBuffer();
        bb.writeShort(MessageId.MODULE);
        bb.writeByte_(SubCode.BUILDING_UPGRADTEEND);
        bb.writeByte_(buildingType);
        GameTcpClient.Send(bb);
    }
}
