// The start and the frame loop: registers the scenes and prefabs, loads RootScene (whose boot script loads the current
// level) and runs frames of 1/60 s, printing what the UI shows after each.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Launcher
    {
        // Longest the boot may take to reach a level ready for a throw.
        const float BOOT_TIMEOUT = 10f;

        public static Display s_display = new Display (Console.Out);
        public static World s_world = new World ();

        public static void register ()
        {
            Prefabs.register ();
            BootScenes.register ();
            HudScene.register ();
            LevelScenes.register ();
        }

        // Starts the game and runs it until a ball waits to be thrown, then a little longer for the mission to show.
        public static void boot ()
        {
            register ();
            SceneManager.LoadScene ("RootScene");
            for (float t = 0f; t < BOOT_TIMEOUT && readyBall () == null && !EngineHost.QuitRequested; t += EngineHost.FrameTime)
                step ();
            run (0.5f);
        }

        public static void step ()
        {
            EngineHost.Step ();
            s_display.update ();
            s_world.update ();
        }

        public static void run (float seconds)
        {
            int frames = (int)Math.Ceiling (seconds / EngineHost.FrameTime - 1e-4);
            for (int i = 0; i < frames && !EngineHost.QuitRequested; i++)
                step ();
        }

        // The ball waiting in its launch position, or null (no level, or the ball is still sliding in).
        public static BallBehavior readyBall ()
        {
            GameManager game = GameManager.getInstance ();
            if (game == null || GameObject.FindObjectOfType<HUDRelay> () == null || game.ReadyBall == null)
                return null;
            BallBehavior ball = game.ReadyBall.GetComponent<BallBehavior> ();
            return ball.m_entering_scene ? null : ball;
        }
    }
}
