using System;
using UnityEngine;

/// <summary>
/// Sends short sounds to the SoundPool on Kindle Fire devices and to Unity AudioSources elsewhere.
/// </summary>
public class AudioWrapper : MonoBehaviour
{
    private bool m_useSoundPool;
    private AndroidSoundPool m_soundPool;
    
    //Sets up using the android sound pool in the case of the kindle fire
    public virtual void Initialize(string[] filePaths)
    {
        if (IsKindleFire())
        {
            m_useSoundPool = true;
            InitializeSoundPool(filePaths);
        }
        else
        {
            m_useSoundPool = false;
        }
    }
    
    public virtual void InitializeSoundPool(string[] filePaths)
    {
        m_soundPool = gameObject.AddComponent<AndroidSoundPool>();
        m_soundPool.Initialize(filePaths);
    }
    
    //This hijacks the method to see if the device we are running on is a kindle fire
    //It uses lower case because the kindle fire string is "Kindle Fire"
    public virtual bool IsKindleFire()
    {
        // Matches on the lowercase model name so any casing of the device name is found.
        return SystemInfo.deviceModel.ToLower().Contains("kindle fire");
    }
    
    public virtual void PlayOneShot(AudioSource audioSource, AudioClip audioClip)
    {
        if (m_useSoundPool)
        {
            // SoundPool plays are coroutines because they may wait for the per-frame start budget.
            StartCoroutine(m_soundPool.PlayOneShot(audioClip, 1.0f, 0));
        }
        else
        {
            audioSource.PlayOneShot(audioClip);
        }
    }
    
    public virtual void Play(AudioSource audioSource)
    {
        if (m_useSoundPool)
        {
            StartCoroutine(m_soundPool.Play(audioSource, 1.0f, 0));
        }
        else
        {
            audioSource.Play();
        }
    }
    
    public virtual void Stop(AudioSource audioSource)
    {
        if (m_useSoundPool)
        {
            m_soundPool.Stop(audioSource);
        }
        else
        {
            audioSource.Stop();
        }
    }
    
    public virtual bool IsPlaying(AudioSource audioSource)
    {
        // On the SoundPool path, playing means a tracked stream, estimated from clip length unless it loops.
        return m_useSoundPool ? m_soundPool.IsPlaying(audioSource) : audioSource.isPlaying;
    }
}
