/*
 * Seven action kinds: movement speed, sound, animation, camera and music.
 */
using UnityEngine;

public enum AnimalActionType
{
	SetMovementSpeed,
	PlaySound,
	PlayAnimation,
	StopAnimation,
	MoveCamera,
	PlayBackgroundMusic,
	StopBackgroundMusic
}
