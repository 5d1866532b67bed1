// Stand-in for DeltaDNA's DDNA and Settings (DeltaDNA analytics SDK): keeps the settings and the
// started state; no events are sent. As the SDK does, a missing user id is made up once and kept
// in PlayerPrefs.
using System;
using UnityEngine;

namespace DeltaDNA
{
    public class Settings
    {
        public bool DebugMode { internal get; set; }
    }

    public class DDNA
    {
        private static DDNA s_Instance;

        private readonly Settings m_Settings = new Settings();

        static DDNA()
        {
            Player.Resetting += () => s_Instance = null;
        }

        public static DDNA Instance
        {
            get { return s_Instance ?? (s_Instance = new DDNA()); }
        }

        public Settings Settings
        {
            get { return m_Settings; }
        }

        public string ClientVersion { internal get; set; }

        internal bool HasStarted { get; private set; }

        public void StartSDK(string envKey, string collectURL, string engageURL, string userID)
        {
            const string userKey = "DDSDK_USER_ID";
            if (string.IsNullOrEmpty(userID))
                userID = PlayerPrefs.HasKey(userKey) ? PlayerPrefs.GetString(userKey) : Guid.NewGuid().ToString();
            PlayerPrefs.SetString(userKey, userID);
            HasStarted = true;
            Debug.Log("DDNA: analytics started for user " + userID + " (client " + ClientVersion + ")");
        }

        public void StopSDK()
        {
            if (!HasStarted)
                return;
            HasStarted = false;
            Debug.Log("DDNA: analytics stopped");
        }
    }
}
