/*
 * Stores key/value data for each account ID in memory. Updates are merged into existing entries,
 * and clientUserDataChangedEvent is raised with the affected account ID.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ClientUserData : MonoBehaviour
{
		// Singleton handling
		public static	ClientUserData	Instance	{ get; private set; }

        // Events
        public static event System.Action<string> clientUserDataChangedEvent;
    
		public	List<UserData>			clientUserDataList;

		void Awake()
		{
				// First we check if there are any other instances conflicting
				if (Instance == null)
						Instance = this;
				else if (Instance != this) {
						Destroy (gameObject);
						return;
				}

				// Comment to turn singleton off
				DontDestroyOnLoad (gameObject);

				clientUserDataList = new List<UserData> ();
		}

		/// <summary>
		/// Returns null when either the account or the key is unknown.
		/// </summary>
		public string GetClientUserData(string accountId, string key)
		{
        UserData user = clientUserDataList.Find(e => e.AccountId.Equals(accountId));
        if (null != user && user.Data.ContainsKey(key))
            return user.Data[key];

        return null;
		}

		/// <summary>
		/// For a new account, the given dictionary itself is stored. For a known account, keys are
		/// overwritten or added but never removed, and the event fires in both cases.
		/// </summary>
		public void UpdateClientUserData(string accountId, Dictionary<string, string> data)
		{
        UserData user = clientUserDataList.Find(e => e.AccountId.Equals(accountId));

        if (null == user)
        {
            user = new UserData(accountId, data);
            clientUserDataList.Add(user);
        }
        else
        {
            foreach (KeyValuePair<string, string> pair in data)
            {
                if (user.Data.ContainsKey(pair.Key))
                    user.Data[pair.Key] = pair.Value;
                else
                    user.Data.Add(pair.Key, pair.Value);
            }
        }

            if (clientUserDataChangedEvent != null)
                clientUserDataChangedEvent(accountId);
		}
}
