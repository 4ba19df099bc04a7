// A plain stand-in of the Android device behind AndroidJavaObject: the activity's asset files,
// android.media.SoundPool and android.media.MediaPlayer, with only the calls the game makes. It
// makes no sound: it prints what it plays, and a player plays for its asset's length of game time.
using System.Collections.Generic;
using UnityEngine;

namespace AndroidDevice
{
    public static class Device
    {
        /// <summary>The app's asset files by name, each with its play length in seconds.</summary>
        public static Dictionary<string, float> assets = new Dictionary<string, float>();

        internal static object Create(string className, object[] args)
        {
            switch (className)
            {
                case "android.media.SoundPool": return new SoundPool();
                case "android.media.MediaPlayer": return new MediaPlayer();
            }
            throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
        }

        internal static object GetStatic(string className, string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
                return new Activity();
            throw new AndroidJavaException("java.lang.NoSuchFieldError: " + className + "." + fieldName);
        }
    }

    public class Activity
    {
        public AssetManager getAssets() { return new AssetManager(); }
    }

    public class AssetManager
    {
        public AssetFileDescriptor openFd(string fileName)
        {
            if (!Device.assets.ContainsKey(fileName))
                throw new AndroidJavaException("java.io.FileNotFoundException: " + fileName);
            return new AssetFileDescriptor { m_descriptor = new FileDescriptor { m_asset = fileName } };
        }
    }

    public class FileDescriptor
    {
        internal string m_asset;
    }

    public class AssetFileDescriptor
    {
        internal FileDescriptor m_descriptor;
        public FileDescriptor getFileDescriptor() { return m_descriptor; }
        public long getStartOffset() { return 0; }
        /// <summary>
        /// The length is the asset's seconds times 16000, not the file's byte count that Android
        /// returns.
        /// </summary>
        public long getLength() { return (long)(Device.assets[m_descriptor.m_asset] * 16000); }
        public void close() { }
    }

    public class SoundPool
    {
        readonly Dictionary<int, string> m_sounds = new Dictionary<int, string>();
        readonly Dictionary<int, string> m_streams = new Dictionary<int, string>();
        int m_lastSoundId, m_lastStreamId;

        /// <summary>
        /// The id is usable at once here; Android loads in the background, and playing before
        /// loading completes fails.
        /// </summary>
        public int load(AssetFileDescriptor afd, int priority)
        {
            m_sounds[++m_lastSoundId] = afd.m_descriptor.m_asset;
            return m_lastSoundId;
        }

        /// <summary>Starts a new stream of the sound; 0 for a sound that isn't loaded.</summary>
        public int play(int soundID, float leftVolume, float rightVolume, int priority, int loop, float rate)
        {
            if (!m_sounds.ContainsKey(soundID))
                return 0;
            m_streams[++m_lastStreamId] = m_sounds[soundID];
            Engine.Print("SoundPool plays " + m_sounds[soundID] + (loop != 0 ? " (looping)" : ""));
            return m_lastStreamId;
        }

        public void stop(int streamID)
        {
            if (m_streams.Remove(streamID))
                Engine.Print("SoundPool stops stream " + streamID);
        }

        public bool unload(int soundID)
        {
            if (m_sounds.ContainsKey(soundID))
                Engine.Print("SoundPool unloads " + m_sounds[soundID]);
            return m_sounds.Remove(soundID);
        }

        public void release()
        {
            Engine.Print("SoundPool released");
            m_sounds.Clear();
            m_streams.Clear();
        }
    }

    public class MediaPlayer
    {
        readonly Playback m_playback = new Playback();
        string m_asset;
        bool m_prepared;

        public void setDataSource(FileDescriptor fd, long offset, long length) { m_asset = fd.m_asset; }
        public void prepare() { m_prepared = m_asset != null; }
        public void setLooping(bool looping) { m_playback.loop = looping; }
        public void setVolume(float leftVolume, float rightVolume) { }

        public void start()
        {
            if (!m_prepared)
                throw new AndroidJavaException("java.lang.IllegalStateException: start before prepare");
            Engine.Print("MediaPlayer plays " + m_asset);
            m_playback.Start(Device.assets[m_asset]);
        }

        public void pause()
        {
            m_playback.Pause();
            Engine.Print("MediaPlayer paused " + m_asset);
        }

        public void stop()
        {
            m_playback.Stop();
            m_prepared = false;
            Engine.Print("MediaPlayer stopped " + m_asset);
        }

        public void release()
        {
            Engine.Print("MediaPlayer released " + m_asset);
            m_asset = null;
        }

        public bool isPlaying() { return m_playback.IsPlaying; }
    }
}
