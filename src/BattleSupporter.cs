/*
 * Reads a supporting fleet and its jump points from a server buffer. bytesReadSupporter lets Fleet
 * read its own data first, then reads one x, y, z float triple per formation. The point count
 * therefore follows formations.Length, and the order has to match what the server sent.
 */
using TorleVan.Net;
using UnityEngine;

/// <summary>
/// 迎兵
/// </summary>
public class BattleSupporter
{
    public Vector3[] jumpPoints;//（进入战斗点 无边界舰队中心点xyz）//舰队阵法 无边界数组
    public Fleet fleet;
    public BattleSupporter()
    {
		
		
    }

    public static BattleSupporter bytesReadSupporter(ByteBuffer data)
    {
        BattleSupporter supporter = new BattleSupporter();
        supporter.fleet = new Fleet();
        supporter.fleet.supportBytesRead(data);
        supporter.jumpPoints = new Vector3[supporter.fleet.formations.Length];
        for (int i = 0; i < supporter.jumpPoints.Length; i++)
        {
            // Vector3 is a struct, so assigning components through the array index updates the
            // stored element itself.
            supporter.jumpPoints[i].x = data.readFloat();
            supporter.jumpPoints[i].y = data.readFloat();
            supporter.jumpPoints[i].z = data.readFloat();
        }
        return supporter;
    }

}
