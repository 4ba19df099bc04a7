using UnityEngine;

/// <summary>
/// Sends background music to the Android MediaPlayer on Kindle Fire devices and to a Unity
/// AudioSource elsewhere.
/// </summary>
public class BackgroundAudioWrapper : MonoBehaviour
{
    private AudioSource m_audioSource;
    
    private bool m_useMediaPlayer;
    private AndroidMediaPlayer m_mediaPlayer;
    
    //Sets up using the android media player in the case of the kindle fire
    public virtual void Initialize(AudioSource audioSource, string filePath)
    {
        if (IsKindleFire())
        {
            m_useMediaPlayer = true;
            // On this path m_audioSource stays null, so only the media player branch may be taken
            // afterwards.
            InitializeMediaPlayer(filePath, audioSource.loop);
        }
        else
        {
            m_useMediaPlayer = false;
            m_audioSource = audioSource;
        }
    }
    
    //This hijacks the method to see if the device we are running on is a kindle fire
    //It uses lower case because the kindle fire string is "Kindle Fire"
    public virtual bool IsKindleFire()
    {
        return SystemInfo.deviceModel.ToLower().Contains("kindle fire");
    }
    
    public virtual void InitializeMediaPlayer(string filePath, bool loop)
    {
        m_mediaPlayer = gameObject.AddComponent<AndroidMediaPlayer>();
        // The media player starts at volume 2.0 with the AudioSource's loop flag.
        m_mediaPlayer.Initialize(filePath, 2.0f, loop);
    }
    
    public virtual void SetLooping(bool loop)
    {
        if (m_useMediaPlayer)
        {
            m_mediaPlayer.SetLooping(loop);
        }
        else
        {
            m_audioSource.loop = loop;
        }
    }
    
    public virtual bool IsPlaying()
    {
        return m_useMediaPlayer ? m_mediaPlayer.IsPlaying() : m_audioSource.isPlaying;
    }
    
    public virtual void Play()
    {
        if (m_useMediaPlayer)
        {
            m_mediaPlayer.Play();
        }
        else
        {
            m_audioSource.Play();
        }
    }
    
    public virtual void Pause()
    {
        if (m_useMediaPlayer)
        {
            m_mediaPlayer.Pause();
        }
        else
        {
            m_audioSource.Pause();
        }
    }
}
