// Stand-in for the game's servers: what they know. The data tables are the game's own SampleFactory
// tables (the client's, when both run in one process); players live in memory by user id, and
// platform accounts map to user ids. Nothing is kept when the server stops.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

namespace Server
{
    public partial class World
    {
        public readonly Config config;
        public readonly Dictionary<string, PlayerState> players = new Dictionary<string, PlayerState>();
        public readonly Dictionary<string, string> accounts = new Dictionary<string, string>();
        int lastUid;

        // Runs on the thread that builds the server, which is the engine's thread.
        public World(Config config)
        {
            this.config = config;
            if (SampleFactory.shipSample == null)
            {
                if (config.resourcesPath != "") Engine.ResourcesPath = Path.GetFullPath(config.resourcesPath);
                new GameObject("SampleFactory").AddComponent<SampleFactory>();
            }
            // Commanders already on this server, so that their names are taken.
            foreach (string name in config.commanders)
            {
                PlayerState p = Player("npc-" + (players.Count + 1));
                p.roleName = name;
            }
        }

        public int NextUid()
        {
            return ++lastUid;
        }

        public string NewGuestId()
        {
            return "guest-" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        // The player of that user id; an unknown id gets a new player.
        public PlayerState Player(string userId)
        {
            PlayerState p;
            if (!players.TryGetValue(userId, out p))
            {
                p = new PlayerState(this, userId);
                players[userId] = p;
            }
            return p;
        }

        public bool NameTaken(string name, PlayerState self)
        {
            foreach (PlayerState p in players.Values)
            {
                if (p != self && string.Equals(p.roleName, name, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }
    }
}
