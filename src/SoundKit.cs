/*
 * Spawns a sound prefab by resource id and returns the instance; an error is logged and null is
 * returned when nothing loads.
 */
using UnityEngine;

public class SoundKit
{
    public static GameObject playSound(string soundId)
    {
        // The sound is placed at the world origin.
        GameObject sound = ResourcesLoader.loadInstance(soundId,Vector3.zero,Quaternion.identity);
        if (sound == null)
        {
            Debug.LogError("sound path err:" + soundId);
        }
        return sound;
    }
    public static GameObject playSound(Vector3 wordPos,string soundId)
    {
        GameObject sound = null;
        // A null or empty id is not loaded and falls through to the error log.
        if(!string.IsNullOrEmpty(soundId))
        {
            sound = ResourcesLoader.loadInstance(soundId, wordPos, Quaternion.identity);
        }
        if (sound == null)
        {
            Debug.LogError("sound path err:" + soundId);
        }
        return sound;
    }
}
