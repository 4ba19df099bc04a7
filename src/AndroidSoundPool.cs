/*
 * Plays short clips through an Android SoundPool with a small AudioSource-like API. Initialize
 * creates the pool and loads every asset path, keying each sound id by the file name without its
 * extension, and clips are later matched to that key by AudioClip.name. m_frameCount limits how
 * many sounds start per frame: the play coroutines wait while it is above 4, and Update sets it
 * back to 0 each frame, so up to five plays start in one frame. Play records a stream id per
 * AudioSource, which stands in for is-playing, and play counts stop an earlier play's timeout from
 * clearing a newer play's entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class AndroidSoundPool : MonoBehaviour
{
    private AndroidJavaObject m_soundPool;
    
    /// <summary>
    /// Maps a file name without extension to the sound id returned by SoundPool.load.
    /// </summary>
    private Dictionary<string, int> m_soundIndices;
    
    private string[] m_filePaths;
    
    /// <summary>
    /// Caches clip lookups so each clip name is resolved once.
    /// </summary>
    private Dictionary<AudioClip, int> m_clipToSoundId;
    
    /// <summary>
    /// An entry exists from the moment Play starts a stream until Stop or the clip-length timeout
    /// removes it; IsPlaying reports exactly this.
    /// </summary>
    private Dictionary<AudioSource, int> m_sourceToStreamId;
    /// <summary>
    /// Counts how many times Play has started each source; entries are never removed.
    /// </summary>
    private Dictionary<AudioSource, int> m_playCounts;
    
    /// <summary>
    /// Number of sounds started since the last Update.
    /// </summary>
    private int m_frameCount;
    
    public virtual void Initialize(string[] filePaths)
    {
        const int MAX_STREAMS = 8; //The maximum number of simultaneous streams for this SoundPool object
        const int STREAMTYPE_MUSIC = 3; //retrieved from android.media.AudioManager.STREAM_MUSIC
        
        // The arguments are the SoundPool constructor's maximum stream count, stream type and
        // sample-rate-converter quality, the last being 0.
        m_soundPool = new AndroidJavaObject("android.media.SoundPool", MAX_STREAMS, STREAMTYPE_MUSIC, 0);
        m_soundIndices = new Dictionary<string, int>();
        m_clipToSoundId = new Dictionary<AudioClip, int>();
        m_sourceToStreamId = new Dictionary<AudioSource, int>();
        m_playCounts = new Dictionary<AudioSource, int>();
        m_filePaths = filePaths;
        
        m_frameCount = 0;
        
        LoadSounds(filePaths);
    }
    
    public virtual void LoadSounds(string[] filePaths)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject assetsObject = activity.Call<AndroidJavaObject>("getAssets");
        AndroidJavaObject assetAFD = null;
        string filePath = null;
        
        for (int i = 0; i < filePaths.Length; i++)
        {
            filePath = filePaths[i];
            
            assetAFD = assetsObject.Call<AndroidJavaObject>("openFd", filePath);
            // load is given priority 1 and returns the sound id. Two paths with the same base
            // name, e.g. a/x.ogg and b/x.wav, make Dictionary.Add throw on the second.
            m_soundIndices.Add(Path.GetFileNameWithoutExtension(filePath), m_soundPool.Call<int>("load", new object[]{assetAFD, 1}));
            assetAFD.Call("close");
        }
    }
    
    public virtual void UnloadSounds()
    {
        foreach(string fileName in m_soundIndices.Keys)
        {
            // The bool returned by unload is discarded.
            m_soundPool.Call<bool>("unload", m_soundIndices[fileName]);
        }
        
        m_soundIndices.Clear();
    }
    
    public virtual int GetSoundIdForClip(AudioClip audioClip)
    {
        if (m_clipToSoundId.ContainsKey(audioClip))
        {
            return m_clipToSoundId[audioClip];
        }
        
        // A clip whose name matches no loaded file gets -1, and that -1 is cached like any other
        // id.
        int newSoundId = GetSoundIdForString(audioClip.name);
        m_clipToSoundId.Add(audioClip, newSoundId);
        return newSoundId;
    }
    
    public virtual IEnumerator PlayOneShot(AudioClip audioClip, float volume, int priority)
    {
        // With the count at 5 or more, the coroutine waits whole frames until Update has cleared
        // it.
        while (m_frameCount > 4)
        {
            yield return null;
        }
        
        // The play arguments are sound id, left volume, right volume, priority, loop count 0 for a
        // single pass, and rate 1.0 for normal speed.
        m_soundPool.Call<int>("play", GetSoundIdForClip(audioClip), volume, volume, priority, 0, 1.0f);
        ++m_frameCount;
    }
    
    public virtual IEnumerator Play(AudioSource audioSource, float volume, int priority)
    {
        // A source that already has a tracked stream is ignored, so calling Play again does not
        // layer a second copy.
        if (m_sourceToStreamId.ContainsKey(audioSource))
        {
            yield break;
        }
        
        if (m_frameCount > 4) //If we can't play another sound right now, wait
        {
            while (m_frameCount > 4)
            {
                yield return null;
            }
            // While this coroutine waited, another Play for the same source may have started and
            // registered a stream.
            if (m_sourceToStreamId.ContainsKey(audioSource)) //Play might get called again, so check
            {
                yield break;
            }
        }
        
        // A loop count of -1 repeats forever, matching an AudioSource set to loop.
        int streamId = m_soundPool.Call<int>("play", GetSoundIdForClip(audioSource.clip), volume, volume, priority, audioSource.loop ? -1 : 0, 1.0f);
        m_sourceToStreamId.Add(audioSource, streamId);
        ++m_frameCount;
        
        //Now we have trouble checking if the sound stops, so we approximate by waiting the duration of the sound
        int currentPlayCount = IncrementPlayCount(audioSource);
        // A looping stream plays until Stop, so its source keeps the stream id.
        if (audioSource.loop)
        {
            yield break;
        }
        // Waits the clip length scaled by timeScale, e.g. a 2s clip at timeScale 1 frees the
        // source after 2s.
        yield return new WaitForSeconds(audioSource.clip.length * Time.timeScale);
        // Only the newest play may clear the entry. For example, a 2s clip is played (count 1),
        // stopped, then played again (count 2); when the first coroutine wakes it sees 2, not 1,
        // and leaves the second stream's entry alone.
        if (currentPlayCount == GetPlayCount(audioSource) && m_sourceToStreamId.ContainsKey(audioSource))
        {
            m_sourceToStreamId.Remove(audioSource);
        }
    }
    
    public virtual void Stop(AudioSource audioSource)
    {
        // Stopping a source with no tracked stream does nothing.
        if (!m_sourceToStreamId.ContainsKey(audioSource))
        {
            return;
        }
        
        int streamId = m_sourceToStreamId[audioSource];
        m_soundPool.Call("stop", streamId);
        
        m_sourceToStreamId.Remove(audioSource);
    }
    
    public virtual bool IsPlaying(AudioSource audioSource)
    {
        return m_sourceToStreamId.ContainsKey(audioSource);
    }
    
    public virtual int GetSoundIdForString(string fileName)
    {
        // Unknown names give -1 instead of throwing.
        return m_soundIndices.ContainsKey(fileName) ? m_soundIndices[fileName] : -1;
    }
    
    public virtual int GetPlayCount(AudioSource audioSource)
    {
        return m_playCounts.ContainsKey(audioSource) ? m_playCounts[audioSource] : 0;
    }
    
    public virtual int IncrementPlayCount(AudioSource audioSource)
    {
        // The first play of a source records 1; later plays add one, e.g. a third play returns 3.
        if (!m_playCounts.ContainsKey(audioSource))
        {
            m_playCounts.Add(audioSource, 1);
            return 1;
        }
        
        int playCount = m_playCounts[audioSource];
        
        ++playCount;
        m_playCounts[audioSource] = playCount;
        
        return playCount;
    }
    
    public virtual void Update()
    {
        // Runs once per frame; coroutines resuming after yield null see the reset count and may
        // start sounds again.
        m_frameCount = 0;
    }
    
    public virtual void OnDestroy()
    {
        // Sounds are unloaded while the pool is still alive, before release frees it.
        UnloadSounds();
        
        m_soundPool.Call("release");
        m_soundPool = null;
    }
}
