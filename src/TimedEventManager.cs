/*
 * Holds named timed events whose timestamps come from callbacks, and reports the time left until
 * each one. Remaining reads the event's current timestamp text, parses it and subtracts the local
 * time. The manager is a single instance that survives scene loads; later copies destroy their
 * GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TimedGameEvent
{
    public TimedEventManager.TimedEventType Type;

    /// <summary>
    /// Called on every TimeStamp read, so the value can change between calls.
    /// </summary>
    private Func<string> GetTimestamp;

    public TimedGameEvent(TimedEventManager.TimedEventType type, Func<string> getTimestamp)
    {
        Type = type;
        GetTimestamp = getTimestamp;
    }

    public string TimeStamp
    {
        get
        {
            return GetTimestamp();
        }
    }
}

public class TimedEventManager : MonoBehaviour {
    public enum TimedEventType {
        Daily,
        EndTime
    }

    public static TimedEventManager Instance { get; private set; }

    /// <summary>
    /// Created in Awake; the other methods rely on it existing.
    /// </summary>
    private Dictionary<string, TimedGameEvent> GameEvents;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        
        DontDestroyOnLoad(gameObject);

        GameEvents = new Dictionary<string, TimedGameEvent>();
    }

    /// <summary>
    /// The first registration under a name wins, and later ones with that name are ignored.
    /// </summary>
    public void AddGameTimedEvent(string name, TimedGameEvent gameEvent)
    {
        if (!GameEvents.ContainsKey(name))
        {
            GameEvents.Add(name, gameEvent);
        }
    }

    public void RemoveGameTimedEvent(string name)
    {
        if (GameEvents.ContainsKey(name))
        {
            GameEvents.Remove(name);
        }
    }

    /// <summary>
    /// Returns a TimeSpan of -1 tick when the name is unknown or the timestamp won't parse. A
    /// timestamp 2 hours ahead gives about +2h, and one 5 minutes past gives about -5m.
    /// </summary>
    public TimeSpan Remaining(string name)
    {
        if (!GameEvents.ContainsKey(name))
        {
            return new TimeSpan(-1);
        }

        TimedGameEvent gameEvent = GameEvents[name];
        DateTime parsedDate;
        if (!DateTime.TryParse(gameEvent.TimeStamp, out parsedDate))
        {
            return new TimeSpan(-1);
        }

        DateTime currentTime = DateTime.Now;


        TimeSpan timer = parsedDate.Subtract(currentTime);

        return timer;
    }
}
