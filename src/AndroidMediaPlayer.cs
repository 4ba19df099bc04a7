/*
 * Plays one audio asset through a native Android MediaPlayer created over JNI, behind play, pause,
 * looping and is-playing calls. Initialize must run before any other member, since each one calls
 * into m_mediaPlayer. IsPlaying asks Java at most once per frame and reuses that answer until the
 * ResetIsPlaying coroutine clears the cache on the next frame. OnApplicationPause pauses the
 * player when the app is suspended and restarts it on resume only if it was playing. OnDestroy
 * stops and releases the native player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AndroidMediaPlayer : MonoBehaviour
{
    private AndroidJavaObject m_mediaPlayer;
    
    /// <summary>
    /// Set only in OnApplicationPause: true when playback was paused by the app suspending, so
    /// resuming restarts only music that was audible.
    /// </summary>
    private bool m_playOnResume;
    
    /// <summary>
    /// Holds the last isPlaying answer; it is read only while m_useCachedIsPlayingValue is true.
    /// </summary>
    private bool m_cachedIsPlayingValue;
    private bool m_useCachedIsPlayingValue;
    
    public virtual void Initialize(string fileName, float volumeLevel, bool loop)
    {
        m_playOnResume = false;
        m_useCachedIsPlayingValue = false;
        
        // The app's assets are reached through UnityPlayer.currentActivity, so fileName is a path
        // inside the package's assets folder rather than a file-system path.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject assetsObject = activity.Call<AndroidJavaObject>("getAssets");
        AndroidJavaObject assetAFD = assetsObject.Call<AndroidJavaObject>("openFd", fileName);
        AndroidJavaObject fileDescriptor = assetAFD.Call<AndroidJavaObject>("getFileDescriptor");
        
        m_mediaPlayer = new AndroidJavaObject("android.media.MediaPlayer");
        // The asset descriptor covers a region of a larger file, so the start offset and length
        // tell the player which bytes to read.
        m_mediaPlayer.Call("setDataSource", new object[]{fileDescriptor, assetAFD.Call<long>("getStartOffset"), assetAFD.Call<long>("getLength")});
        assetAFD.Call("close");
        // prepare is synchronous and must finish before start can be called, so Initialize blocks
        // until the asset is ready.
        m_mediaPlayer.Call("prepare");
        m_mediaPlayer.Call("setLooping", loop);
        // The same level is applied to both the left and right channels.
        m_mediaPlayer.Call("setVolume", new object[]{volumeLevel, volumeLevel});
    }
    
    public virtual void SetLooping(bool loop)
    {
        m_mediaPlayer.Call("setLooping", loop);
    }
    
    public virtual bool IsPlaying()
    {
        if (m_useCachedIsPlayingValue)
        {
            return m_cachedIsPlayingValue;
        }
        
        // The first call in a frame queries Java, turns the cache on and schedules its reset, so
        // later calls in the same frame get the same answer.
        m_cachedIsPlayingValue = m_mediaPlayer.Call<bool>("isPlaying");
        m_useCachedIsPlayingValue = true;
        StartCoroutine(ResetIsPlaying());
        
        return m_cachedIsPlayingValue;
    }
    
    // The isPlaying on the media player is unreliable, since it gives us different answers depending upon when
    // it is called. Therefore we cache the first value we get and use it for the next frame.
    public virtual IEnumerator ResetIsPlaying()
    {
        // yield null resumes on the next frame, so the cached value lasts for the rest of the
        // current frame.
        yield return null;
        
        m_useCachedIsPlayingValue = false;
    }
    
    public virtual void Play()
    {
        m_mediaPlayer.Call("start");
    }
    
    public virtual void Pause()
    {
        m_mediaPlayer.Call("pause");
    }
    
    public virtual void OnDestroy()
    {
        m_mediaPlayer.Call("stop");
        m_mediaPlayer.Call("release");
        m_mediaPlayer = null;
    }
    
    public virtual void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // May return the value cached earlier in this frame instead of a fresh query.
            if (IsPlaying())
            {
                m_mediaPlayer.Call("pause");
                m_playOnResume = true;
            }
            else
            {
                m_playOnResume = false;
            }
        }
        else
        {
            if (m_playOnResume)
            {
                // Uses the raw start call rather than Play, so subclasses overriding Play are
                // bypassed here.
                m_mediaPlayer.Call("start");
            }
        }
    }
}
