// The host's entry: boots the game, then runs the commands read from standard input until its end, "quit", or the
// game quitting.
using System;
using UnityEngine;

namespace Host
{
    static class Program
    {
        static int Main ()
        {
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
