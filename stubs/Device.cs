// Stand-ins for the phone's haptics (MoreMountains.NiceVibrations) and its native audio player
// (E7.Native): each reports the haptic or the sound file it would play.
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { Selection, LightImpact, MediumImpact }

    public static class MMVibrationManager
    {
        public static void Haptic(HapticTypes type)
        {
            Engine.Report("haptic: " + type);
        }
    }
}

namespace E7.Native
{
    public static class NativeAudio
    {
        public static NativeAudioPointer Load(string audioPath)
        {
            return new NativeAudioPointer { file = audioPath };
        }
    }

    public class NativeAudioPointer
    {
        internal string file;

        public NativeAudioController Play()
        {
            Engine.Report("sound: " + file);
            return new NativeAudioController();
        }
    }

    public class NativeAudioController
    {
    }
}
