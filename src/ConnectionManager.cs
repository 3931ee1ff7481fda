/*
 * Tracks connectivity from reports by other code and shows or hides the no-connection UI when the
 * state changes. After the first confirmation it runs a "SessionTick" CloudScript forever: every
 * 90 seconds while connected, every 2 seconds otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

public class ConnectionManager : MonoBehaviour
{
		// Singleton handling
		public static ConnectionManager	Instance	{ get; private set; }
		/// <summary>
		/// Starts as None until the first report arrives.
		/// </summary>
		public eConnection				IsConnected	{ get; private set; }

        private const float SessionCheckTime        = 90.0f;
        /// <summary>
        /// Set at the start of the session coroutine and not cleared in this class, so only one
        /// loop ever starts.
        /// </summary>
        private bool IsChecking                     = false;
        private float lastConfirmedConnectTime      = 0.0f;

		void Awake()
		{
				// First we check if there are any other instances conflicting
				if (Instance == null)
						Instance = this;
				else if (Instance != this)
				{
						Destroy(gameObject);
						return;
				}

				DontDestroyOnLoad(gameObject);
				IsConnected = eConnection.None;
		}

		void Start()
		{

		}

        public void ConnectionError()
        {
            SetConnectionError();
        }

        public void ConnectionConfirmed()
        {
            SetConnectionConfirm();
            // Unity runs the coroutine up to its first yield right away, so IsChecking is true
            // before this call returns.
            if (false == IsChecking)
                StartCoroutine(ContinuedConnectionCoroutine());
        }

        void CheckConnectionAction(bool result)
        {
            if (true == result)
                SetConnectionConfirm();
            else
            {
                SetConnectionError();
            }
        }

        /// <summary>
        /// Error UI is raised only on a change into False, including from None, so repeated errors
        /// don't raise it again.
        /// </summary>
        void SetConnectionError()
        {
            if (IsConnected != eConnection.False)
            {
                Debug.Log("ConnectionManager: False");
                ErrorController.Instance.RaiseNoConnectionError();
                if (null != MenuManager.Instance)
                    MenuManager.Instance.ShowNoConnection();
            }

            IsConnected = eConnection.False;
        }

        /// <summary>
        /// The timestamp is updated on every confirmation, but the UI is hidden only on a change
        /// into True.
        /// </summary>
        void SetConnectionConfirm()
        {
            if (IsConnected != eConnection.True)
            {
                Debug.Log("ConnectionManager: True");
                ErrorController.Instance.ClearNoConnectionErrors();
                if (null != MenuManager.Instance)
                    MenuManager.Instance.HideNoConnection();
            }

            IsConnected = eConnection.True;
            lastConfirmedConnectTime = Time.time;
        }

        IEnumerator ContinuedConnectionCoroutine()
        {
            IsChecking      = true;

            // The wait length is chosen before each wait. A connection lost during a 90 second
            // wait shortens the interval only after that wait ends.
            float currentWait = SessionCheckTime;

            while (1 < 2)
            {
                if (IsConnected == eConnection.True)
                    currentWait = SessionCheckTime;
                else
                    currentWait = 2.0f;

                yield return new WaitForSeconds(currentWait);
                DoSessioncheck();
            }
        }

        /// <summary>
        /// The response is only logged here.
        /// </summary>
        void DoSessioncheck()
        {
            AccountManager.CloudScriptResponseDelegate Responder = (data, result) =>
            {
                Debug.Log("Session tick: " + Time.time);
            };

            AccountManager.Instance.RunCloudScript("SessionTick", null, Responder);
        }

		public enum eConnection
		{
				None,
				False,
				True
		}

}
