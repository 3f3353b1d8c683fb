/*
 * The first item of the login loading queue, run once the player's record has arrived: it loads
 * the models of the player's ships and flagships into ResourcesLoader one a frame. GetPercent
 * reports the share done, 1 when finished.
 */
using System.Collections;
using System.Collections.Generic;

public class ResourcesPreloader
{
    private static int done = 0;
    private static int total = 1;

    public static IEnumerator initResources()
    {
        List<string> paths = new List<string>();
        foreach (Ship ship in Player.player.Ships.Values)
        {
            paths.Add(ship.getPath());
        }
        foreach (Ship ship in Player.player.FlagShips.Values)
        {
            paths.Add(ship.path);
        }
        done = 0;
        total = paths.Count;
        foreach (string path in paths)
        {
            yield return null;
            ResourcesLoader.load(path);
            done++;
        }
    }

    public static float GetPercent()
    {
        return total == 0 ? 1 : (float)done / total;
    }
}
