// The "universe"/"universeC" scene (the game itself): what the scene file holds, in parts kept in the
// Universe.*.cs files (UI roots and screens, space and station, engine-side helpers).
using System;
using UnityEngine;

namespace Host
{
    public static partial class Universe
    {
        public static void Build()
        {
            Space();
            Ui();
            Helpers();
            Battle();
            Slg();
            Colony();
            Ships();
        }

        static partial void Ui();
        static partial void Space();
        static partial void Helpers();
        static partial void Battle();
        static partial void Slg();
        static partial void Colony();
        static partial void Ships();

        static GameObject Make(string name, GameObject parent, params Type[] components)
        {
            return Scenes.Make(name, parent, components);
        }
    }
}
