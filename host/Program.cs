// The start of the game outside Unity: reads the settings, builds scene 0, then runs the frame loop and
// the typed commands that stand in for the touch screen and the display (see App).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "settings.json");
            Settings settings = Settings.Load(file);
            BlockingCollection<string> input = new BlockingCollection<string>();
            Thread reader = new Thread(() => {
                string line;
                while ((line = Console.ReadLine()) != null) input.Add(line);
                input.Add("quit");
            });
            reader.IsBackground = true;
            reader.Start();
            App.Start(settings);
            while (!UnityEngine.StandIn.Engine.QuitRequested)
            {
                App.Frame();
                string line;
                while (input.TryTake(out line))
                {
                    if (!App.Run(line)) return 0;
                }
                Thread.Sleep(settings.frameMillis);
            }
            return 0;
        }
    }
}
