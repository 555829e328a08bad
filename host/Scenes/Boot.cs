// The scenes around the levels: RootScene (the game's boot script), the loading screen and the audio.
using DarkTonic.MasterAudio;
using UnityEngine;

namespace Host
{
    static class BootScenes
    {
        public static void register ()
        {
            EngineHost.RegisterScene ("RootScene", root);
            EngineHost.RegisterScene ("loading", loading);
            EngineHost.RegisterScene ("Audio", audio);
        }

        static void root ()
        {
            Build.node ("Root", null).AddComponent<BootLoader> ();
        }

        // Tagged "Loading": LevelLoader removes it once the level has loaded. No camera here, so that the level's
        // camera is the one the game finds.
        static void loading ()
        {
            GameObject screen = Build.node ("LoadingScreen", null);
            screen.tag = "Loading";
            LoadingManager manager = screen.AddComponent<LoadingManager> ();
            manager.PT1_logo = Build.node ("PT1_logo", screen);
            manager.PT1_logo.SetActive (false);
            manager.PT2_logo = Build.node ("PT2_logo", screen);
            manager.PT2_logo.SetActive (false);

            GameObject camera = Build.node ("LoadingCamera", null);
            camera.tag = "Loading";
            camera.AddComponent<AudioListener> ();
        }

        // Loaded once by the first level and kept across scene loads, as MasterAudio persists.
        static void audio ()
        {
            GameObject master = Build.node ("MasterAudio", null);
            master.AddComponent<MasterAudio> ();
            Object.DontDestroyOnLoad (master);
            GameObject playlist = Build.node ("PlaylistController", null);
            playlist.AddComponent<PlaylistController> ();
            Object.DontDestroyOnLoad (playlist);
        }
    }
}
