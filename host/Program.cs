// The host's entry: boots the game, then runs the commands read from standard input until its end, "quit", or the
// game quitting.
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Host
{
    static class Program
    {
        // The native stand-in's own call: a rewarded video ready (it has none unless told).
        [DllImport ("game")] static extern void stub_video_ad_set_ready (int ready);

        static int Main ()
        {
            if (Environment.GetEnvironmentVariable ("HOST_VIDEO_READY") == "1")
                stub_video_ad_set_ready (1);
            Launcher.boot ();
            string line;
            while (!EngineHost.QuitRequested && (line = Console.ReadLine ()) != null)
                if (!Commands.run (line))
                    break;
            Launcher.s_display.flush ();
            return 0;
        }
    }
}
