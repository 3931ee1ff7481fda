/*
 * Configures AppsFlyer with the key and app id when AnalyticsController.Start calls it, and skips
 * all setup in debug builds.
 */
using UnityEngine;

public static class AppsFlyerController
{
    public const string APPSFLYER_DEV_KEY = "YOUR_APPSFLYER_DEV_KEY";
    public const string APPSFLYER_APP_ID = "YOUR_APPSFLYER_APP_ID";

    public static void Initialise()
    {
        if (Debug.isDebugBuild)
            return;

        AppsFlyer.setAppsFlyerKey(APPSFLYER_DEV_KEY);
        AppsFlyer.setAppID("com.braberel.drarinor");
    }
}
