//军团数据
public class CorpsData {
    public string userName;
    public string roleName;
    public ColonizeStation colonizer;
    public float x;
    public float y;
    public float z;
    public int hp;
    public int hpMax;
    public bool isLock;//玩家是否上锁

    public CorpsData() {
    }

    /// <summary>
    /// Types 1 to 3 each pick their own low model name; a null colonizer or any other type falls
    /// back to the type 1 model.
    /// </summary>
    public string getMiniColonizer() {
        if (colonizer != null) {
            if (colonizer.type == 1) return "ColonizeShip_01_low";
            if (colonizer.type == 2) return "ColonizeShip_02_low";
            if (colonizer.type == 3) return "ColonizeShip_03_low";
        }
        return "ColonizeShip_01_low";
    }

    /// <summary>
    /// Fields are read in a fixed order (lock flag, two strings, colonizer id, x, y, z, hp, hpMax),
    /// which must match the message layout or every later field is misread.
    /// </summary>
    public static CorpsData bytesReadCorpsData(TorleVan.Net.ByteBuffer data) {
        CorpsData corpsData = new CorpsData();
        corpsData.isLock = data.readBool();
        corpsData.userName = data.readUTF(false);
        corpsData.roleName = data.readUTF(false);
        // If the instance is not a ColonizeStation, "as" leaves colonizer null.
        corpsData.colonizer = SampleFactory.colonizeStation.getInstance(data.readShort()) as ColonizeStation;
        corpsData.x = data.readFloat();
        corpsData.y = data.readFloat();
        corpsData.z = data.readFloat();
        corpsData.hp = data.readInt();
        corpsData.hpMax = data.readInt();
        return corpsData;
    }

}
