/*
 * Three slider states: hidden, displayed, or being dragged.
 */
using UnityEngine;

public enum SliderState
{
	Hidden, 
	Displayed,
	Dragging
}
