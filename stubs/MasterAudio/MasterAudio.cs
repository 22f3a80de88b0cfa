// Stand-in for Master Audio (DarkTonic.MasterAudio): plays no sound; keeps the current playlist.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio
    {
        public class Playlist
        {
            public string playlistName;
        }

        static PlaySoundResult Result()
        {
            return new PlaySoundResult { ActingVariation = new SoundGroupVariation() };
        }

        public static PlaySoundResult PlaySound(string sType)
        {
            return Result();
        }

        /// <summary>
        /// Always true though no sound plays; Master Audio reports false when the sound cannot be
        /// played.
        /// </summary>
        public static bool PlaySoundAndForget(string sType)
        {
            return true;
        }

        public static bool PlaySound3DAndForget(string sType, Transform sourceTrans)
        {
            return true;
        }

        public static bool PlaySound3DAtTransformAndForget(string sType, Transform sourceTrans)
        {
            return true;
        }

        public static bool PlaySound3DAtVector3AndForget(string sType, Vector3 sourcePosition)
        {
            return true;
        }

        public static PlaySoundResult PlaySound3DFollowTransform(string sType, Transform sourceTrans)
        {
            return Result();
        }

        public static bool PlaySound3DFollowTransformAndForget(string sType, Transform sourceTrans)
        {
            return true;
        }

        public static void ChangePlaylistByName(string playlistName, bool playFirstClip)
        {
            // Only records the name on the single controller; playFirstClip is ignored and no
            // music switches, unlike Master Audio.
            PlaylistController.Instances[0].CurrentPlaylist = new Playlist { playlistName = playlistName };
        }

        public static void FadePlaylistToVolume(float targetVolume, float fadeTime)
        {
        }

        public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime)
        {
        }

        public static void RestartPlaylist()
        {
        }

        public static void StopPlaylist()
        {
        }
    }

    // A plain object (no scene object): the one controller of Instances.
    public class PlaylistController
    {
        public static List<PlaylistController> Instances { get; } = new List<PlaylistController> { new PlaylistController() };

        public MasterAudio.Playlist CurrentPlaylist { get; internal set; } = new MasterAudio.Playlist { playlistName = "music" };
    }

    public class PlaySoundResult
    {
        public SoundGroupVariation ActingVariation { get; internal set; }
    }

    // A plain object: stands for the voice playing a sound.
    public class SoundGroupVariation
    {
        public void Stop()
        {
        }

        public void FadeOutNow()
        {
        }
    }

    public class EventSounds : MonoBehaviour
    {
    }
}
