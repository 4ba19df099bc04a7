/*
 * Cycles an Animation component through the clips walk, run and lookOut, crossfading over 0.2
 * seconds. The up and down arrow keys raise or lower the speed of every animation state by 0.2 per
 * press.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class ChangeAnim_rabbit : MonoBehaviour
{
    public int currentClip;
    
    public virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            var state = default(AnimationState);
            var enumerator = UnityRuntimeServices.GetEnumerator(this.animation);
            // Each state is written back through UnityRuntimeServices.Update after its speed
            // changes.
            while (enumerator.MoveNext())
            {
                state = (AnimationState) enumerator.Current;
                state.speed = state.speed + 0.2f;
                UnityRuntimeServices.Update(enumerator, state);
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                var state = default(AnimationState);
                var enumerator = UnityRuntimeServices.GetEnumerator(this.animation);
                while (enumerator.MoveNext())
                {
                    state = (AnimationState) enumerator.Current;
                    state.speed = state.speed - 0.2f;
                    UnityRuntimeServices.Update(enumerator, state);
                }
            }
        }
        // The crossfade is requested every frame for the current clip; a value outside 0 to 2
        // starts no clip.
        if (this.currentClip == 0)
        {
            this.animation.CrossFade("walk", 0.2f);
        }
        else
        {
            if (this.currentClip == 1)
            {
                this.animation.CrossFade("run", 0.2f);
            }
            else
            {
                if (this.currentClip == 2)
                {
                    this.animation.CrossFade("lookOut", 0.2f);
                }
            }
        }
        // Once nothing is playing, it moves to the next clip and wraps 2 back to 0.
        if (!this.animation.isPlaying)
        {
            this.currentClip ++;
            if (this.currentClip == 3)
            {
                this.currentClip = 0;
            }
        }
    }
    
    public virtual void Main()
    {
    }
}
