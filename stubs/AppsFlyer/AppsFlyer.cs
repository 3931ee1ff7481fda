// Stand-in for the AppsFlyer attribution SDK (global AppsFlyer class): nothing is sent; events
// are written to the console.
using System;
using System.Collections.Generic;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
    }

    public static void setAppID(string appId)
    {
        Console.WriteLine("AppsFlyer app id " + appId);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Console.WriteLine("AppsFlyer event " + eventName + " " + Newtonsoft.Json.JsonConvert.SerializeObject(eventValues));
    }
}
