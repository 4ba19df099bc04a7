/*
 * Drives a scripted animal scene along a spline path. Awake builds child audio sources and their
 * wrappers and sorts the timed actions; Start places the animal at the path's first node and
 * optionally freezes it in a pose. PlaySequence turns each action's relative trigger time into an
 * absolute fixed time, and FixedUpdate then runs every due action, along with the path-finished
 * actions once OnSplinePathFinished has stamped their times. When both action lists are exhausted
 * and background music has stopped, the scene with build index 0 is loaded.
 */
using UnityEngine;
using System;

[Serializable]
public class AnimalController : MonoBehaviour
{
    // Script Properties
    // Rotation fix degrees, since camera, etc. depend on forward being in the same world direction for all points of a spline
    public float m_rotationFixDegrees = 0;
    
    // Cached Components, for faster look-up in update/
    private Transform m_transform;
    private SplinePathFollower m_splinePathFollower;
    /// <summary>
    /// Fetched from Camera.main in Awake, so a main camera carrying a CameraController must exist
    /// by then.
    /// </summary>
    private CameraController m_cameraController;
    
    // Sequence trigger
    private float m_sequenceStartTime;
    /// <summary>
    /// Gates FixedUpdate: nothing runs until PlaySequence sets it, and it is cleared when the
    /// sequence ends.
    /// </summary>
    private bool m_sequencePlaying;
    
    // Running Action Variables
    private int m_nextActionIndex;
    /// <summary>
    /// Indexes m_onPathFinishedActions; advances only after m_pathFinished is set.
    /// </summary>
    private int m_pathActionIndex;
    
    // Path Finish Variable
    private bool m_pathFinished;

    // Animations
    public string m_poseAnimation;
    public float m_poseAnimationTime;
    
    // Audio
    public AudioClip m_backgroundMusic;
    public AudioClip m_animalSound;
    /// <summary>
    /// Passed to AudioWrapper as the asset paths for its sound-pool setup.
    /// </summary>
    public string[] m_kindleFireClipNames;
    /// <summary>
    /// Passed to BackgroundAudioWrapper as the media-player asset path.
    /// </summary>
    public string m_kindleFireBackgroundName;
    private AudioSource m_backgroundMusicSource;
    private BackgroundAudioWrapper m_backgroundAudioWrapper;
    private AudioSource m_animalPressedSource;
    private AudioSource m_oneShotSource;
    private AudioWrapper m_audioWrapper;
    
    // Public Actions defined in the Inspector
    public AnimalAction[] m_animalActions;
    public AnimalAction[] m_onPathFinishedActions;

    public virtual void Awake()
    {
        m_transform = transform;
        m_splinePathFollower = GetComponent<SplinePathFollower>();
        m_cameraController = Camera.main.GetComponent<CameraController>();
        m_sequencePlaying = false;
        m_pathFinished = false;
        m_nextActionIndex = 0;
        m_pathActionIndex = 0;
        
        GameObject backgroundMusic = new GameObject("BackgroundMusic");
        backgroundMusic.transform.parent = m_transform;
        m_backgroundMusicSource = backgroundMusic.AddComponent<AudioSource>();
        m_backgroundMusicSource.clip = m_backgroundMusic;
        m_backgroundMusicSource.playOnAwake = false;
        m_backgroundAudioWrapper = gameObject.AddComponent<BackgroundAudioWrapper>();
        // The wrapper reads the source's loop flag here, which is still false for the new
        // AudioSource; looping is switched on later by PlayBackgroundMusic.
        m_backgroundAudioWrapper.Initialize(m_backgroundMusicSource, m_kindleFireBackgroundName);
        
        GameObject animalPressedAudio = new GameObject("AnimalPressedAudio");
        animalPressedAudio.transform.parent = m_transform;
        m_animalPressedSource = animalPressedAudio.AddComponent<AudioSource>();
        m_animalPressedSource.clip = m_animalSound;
        m_animalPressedSource.playOnAwake = false;
        m_animalPressedSource.loop = false;
        
        GameObject oneShotAudio = new GameObject("OneShotAudio");
        oneShotAudio.transform.parent = m_transform;
        m_oneShotSource = oneShotAudio.AddComponent<AudioSource>();
        m_oneShotSource.playOnAwake = false;
        m_oneShotSource.loop = false;
        m_audioWrapper = gameObject.AddComponent<AudioWrapper>();
        // The one-shot source has no clip of its own; each PlaySound action supplies one.
        m_audioWrapper.Initialize(m_kindleFireClipNames);
        
        //Sort our animations by time
        System.Array.Sort(m_animalActions, CompareActionTimes);
    }

    public virtual void Start()
    {
        CharacterController characterController = (CharacterController)GetComponent(typeof(CharacterController));
        
        // Both position and rotation come from the start of the spline, at parameter 0.
        m_transform.position = m_splinePathFollower.m_firstNode.position;
        m_transform.rotation = m_splinePathFollower.m_splinePath.GetOrientationOnSpline(0);
        
        if (m_rotationFixDegrees != 0)
        {
            m_transform.Rotate(0, m_rotationFixDegrees, 0);
        }
        
        characterController.Move(new Vector3(0, 0, 0.01f));
        
        if (!m_poseAnimation.Equals(String.Empty))
        {
            // The pose clip is set to the chosen time, played and sampled once so the model takes
            // that frame, then stopped so it does not advance.
            animation[m_poseAnimation].time = m_poseAnimationTime;
            animation.Play(m_poseAnimation);
            animation.Sample();
            animation.Stop(m_poseAnimation);
        }
    }

    public virtual void FixedUpdate()
    {
        if (!m_sequencePlaying)
        {
            return;
        }
        
        //Run our available actions
        AnimalAction availableAction = GetAvailableAction();
        
        // Draining in a loop lets several actions that are due in the same physics step all run in
        // that step.
        while(availableAction != null)
        {
            RunAction(availableAction);
            availableAction = GetAvailableAction();
        }
        
        //Sequence is Finished
        if (m_nextActionIndex >= m_animalActions.Length && m_pathActionIndex >= m_onPathFinishedActions.Length && !m_backgroundAudioWrapper.IsPlaying())
        {
            // Reached only when both lists are used up and the background wrapper reports not
            // playing; StopBackgroundMusic only turns looping off, so the current pass of the
            // track finishes first.
            OnSequenceEnded();
            m_sequencePlaying = false;
        }
    }

    public virtual bool IsSequencePlaying()
    {
        return m_sequencePlaying;
    }

    public virtual AnimalAction GetAvailableAction()
    {
        AnimalAction availableAction = null;

        // A due action from the main list is returned first, and path actions are checked only
        // when the next main action is not yet due; FixedUpdate's loop then drains both.
        if (m_nextActionIndex < m_animalActions.Length)
        {
            availableAction = m_animalActions[m_nextActionIndex];

            if (availableAction.m_actualTriggerTime <= Time.fixedTime)
            {
                m_nextActionIndex++;
                return availableAction;
            }
        }

        // Path-finished actions are not sorted in Awake, so they are taken strictly in array
        // order: an entry waits until every earlier entry has fired.
        if (m_pathFinished && m_pathActionIndex < m_onPathFinishedActions.Length)
        {
            availableAction = m_onPathFinishedActions[m_pathActionIndex];

            if (availableAction.m_actualTriggerTime <= Time.fixedTime)
            {
                m_pathActionIndex++;
                return availableAction;
            }
        }

        return null;
    }

    /// <summary>
    /// Orders ascending by relative trigger time, e.g. times 2 and 5 give -1, so the 2s action
    /// comes first.
    /// </summary>
    public virtual int CompareActionTimes(AnimalAction action1, AnimalAction action2)
    {
        if (action1.m_triggerTime < action2.m_triggerTime)
        {
            return -1;
        }
        else
        {
            return action1.m_triggerTime == action2.m_triggerTime ? 0 : 1;   
        }
    }

    public virtual void PlaySequence()
    {
        m_sequencePlaying = true;
        // Trigger times are offsets from this moment, e.g. m_triggerTime 3 with the sequence
        // started at fixed time 10 fires at 13.
        m_sequenceStartTime = Time.fixedTime;

        for (int i = 0; i < m_animalActions.Length; i++)
        {
            //Compute our actual times
            m_animalActions[i].m_actualTriggerTime = m_sequenceStartTime + m_animalActions[i].m_triggerTime;
        }
    }

    public virtual void PlayBackgroundMusic()
    {
        // Starting only when idle avoids restarting a track that is already playing.
        if (!m_backgroundAudioWrapper.IsPlaying())
        {
            m_backgroundAudioWrapper.SetLooping(true);
            m_backgroundAudioWrapper.Play();
        }
    }

    public virtual void StopBackgroundMusic()
    {
        // Looping is turned off rather than playback stopped, so the track ends at the close of
        // its current pass.
        if (m_backgroundAudioWrapper.IsPlaying())
        {
            m_backgroundAudioWrapper.SetLooping(false);
        }
    }

    public virtual void RunAction(AnimalAction action)
    {
        if (AnimalActionType.SetMovementSpeed == action.m_actionType)
        {
            m_splinePathFollower.SetSpeed(action.m_movementSpeed);
        }
        else if (AnimalActionType.PlaySound == action.m_actionType)
        {
            // Routed through AudioWrapper, which picks the sound pool or the AudioSource.
            m_audioWrapper.PlayOneShot(m_oneShotSource, action.m_soundClip);
        }
        else if (AnimalActionType.PlayAnimation == action.m_actionType)
        {
            // The clip's start time is set before the cross-fade, so it fades in from
            // m_animationStartTime.
            animation[action.m_animationName].time = action.m_animationStartTime;
            animation.CrossFade(action.m_animationName);
        }
        else if (AnimalActionType.StopAnimation == action.m_actionType)
        {
            animation.Stop(action.m_animationName);
        }
        else if (AnimalActionType.MoveCamera == action.m_actionType)
        {
            // The camera move runs as a coroutine on this component.
            StartCoroutine(m_cameraController.MoveCamera(action.m_cameraActionDuration, action.m_cameraZoomDistance, action.m_cameraHeightDistance, action.m_cameraOrbitDegrees, action.m_cameraLookDamping));
        }
        else if (AnimalActionType.PlayBackgroundMusic == action.m_actionType)
        {
            PlayBackgroundMusic();
        }
        else if (AnimalActionType.StopBackgroundMusic == action.m_actionType)
        {
            StopBackgroundMusic();
        }
    }

    public virtual void OnSplinePathFinished()
    {
        //Compute our OnPathFinished actual trigger times
        float currentTime = Time.fixedTime;
        
        for (int i = 0; i < m_onPathFinishedActions.Length; i++)
        {
            // These times are offsets from the moment the path finished, not from the sequence
            // start.
            m_onPathFinishedActions[i].m_actualTriggerTime = currentTime + m_onPathFinishedActions[i].m_triggerTime;
        }
        
        // Set only after every time is stamped, so GetAvailableAction never reads an unstamped
        // entry.
        m_pathFinished = true;
    }

    public virtual void OnSequenceEnded()
    {
        Application.LoadLevel(0);
    }

    public virtual void OnAnimalPressed()
    {
        // Skips the press while the sound is still sounding, so repeated taps do not stack it; on
        // the sound-pool path this is the clip-length estimate.
        if (!m_audioWrapper.IsPlaying(m_animalPressedSource))
        {
            m_audioWrapper.Play(m_animalPressedSource);
        }
    }
}
