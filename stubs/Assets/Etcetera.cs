// Plain stand-in of the Android native dialogs plugin (the device's dialogs): nothing is put up;
// each alert and review prompt is printed with what it was given.
using UnityEngine;

public static class EtceteraAndroid
{
    public static void showAlert(string title, string message, string positiveButton)
    {
        Engine.Print("Alert: " + title + " | " + message + " [" + positiveButton + "]");
    }

    public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, string packageName)
    {
        Engine.Print(string.Format("Review prompt: {0} | {1} (after {2} launches, first after {3} hours, then every {4} hours; {5})",
            title, message, launchesUntilPrompt, hoursUntilFirstPrompt, hoursBetweenPrompts, packageName));
    }

    public static void askForReviewNow(string title, string message, string packageName)
    {
        Engine.Print("Review prompt now: " + title + " | " + message + " (" + packageName + ")");
    }
}
