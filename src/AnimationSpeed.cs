/*
 * Sets the playback speed of the target's default animation clip once, at Start.
 */
using UnityEngine;

public class AnimationSpeed : MonoBehaviour
{
    public Animation animationTarget;
    public float speed = 1.0f;
    
    public virtual void Start ()
    {
        animationTarget[animationTarget.clip.name].speed = speed;
    }
}
