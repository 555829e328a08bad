// Stand-in for the MasterAudio plug-in (DarkTonic.MasterAudio): plays nothing and prints the name of each sound and
// playlist it is asked for. ICustomEventReceiver is the project's own and stays out of here.
using System;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class AudioEventGroup { }

    public class MasterAudio : MonoBehaviour
    {
        public static float MasterVolumeLevel { get; set; } = 1f;
        public static float PlaylistMasterVolume { get; set; } = 1f;

        public static void PlaySoundAndForget (string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            Console.WriteLine ("[sound] " + sType);
        }

        public static PlaySoundResult PlaySound (string sType)
        {
            Console.WriteLine ("[sound] " + sType);
            return new PlaySoundResult { ActingVariation = new SoundGroupVariation () };
        }
    }

    public class PlaySoundResult
    {
        public SoundGroupVariation ActingVariation { get; set; }
    }

    // A sound of the stand-in has no length: it is over as soon as it starts.
    public class SoundGroupVariation
    {
        public bool IsPlaying { get { return false; } }

        public void Stop () { }
    }

    public class PlaylistController : MonoBehaviour
    {
        public void ChangePlaylist (string playlistName, bool playFirstClip = true)
        {
            Console.WriteLine ("[playlist] " + playlistName);
        }

        public void StopPlaylist (bool onlyFadingClip = false)
        {
            Console.WriteLine ("[playlist] stop");
        }
    }
}
