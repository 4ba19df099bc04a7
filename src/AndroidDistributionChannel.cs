/*
 * Two values name the Android distribution channels the code distinguishes.
 */
using UnityEngine;

public enum AndroidDistributionChannel
{
	GooglePlay,
	AmazonAppStore
}
