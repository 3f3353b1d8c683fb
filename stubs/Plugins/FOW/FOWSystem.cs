// Stand-in for the fog-of-war plugin (FOWSystem): keeps the revealers over a square world of worldSize around an
// origin while the fog runs. The fog texture it would draw is left out, as the stand-in draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class FOWSystem : MonoBehaviour
{
    public enum LOSChecks
    {
        None
    }

    public class Revealer
    {
        public bool isActive;
        public LOSChecks los = LOSChecks.None;
        public Vector3 pos;
        public float inner;
        public float outer;
    }

    static FOWSystem instance;
    static readonly List<Revealer> revealers = new List<Revealer>();
    public int worldSize = 256;
    public Vector3 origin;
    bool running;

    // The scene's fog; made when the scene has none.
    public static FOWSystem Instance
    {
        get
        {
            if (instance == null)
                instance = new GameObject("FOWSystem").AddComponent<FOWSystem>();
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    public static Revealer CreateRevealer()
    {
        return new Revealer();
    }

    public static void AddRevealer(Revealer r)
    {
        revealers.Add(r);
    }

    public static void DeleteRevealer(Revealer r)
    {
        revealers.Remove(r);
    }

    public void InitFOW(int size, Vector3 pos)
    {
        worldSize = size;
        origin = pos;
    }

    public void StartFOW()
    {
        running = true;
    }

    public void ShutDownFOW()
    {
        running = false;
        revealers.Clear();
    }
}
