/*
 * Holds the Android distribution channel as a static setting, defaulting to the GooglePlay value.
 */
using UnityEngine;
using System;

public class BuildSettings : MonoBehaviour
{
    [NonSerialized]
    public static AndroidDistributionChannel ANDROID_DISTRIBUTION_CHANNEL = AndroidDistributionChannel.GooglePlay;
}
