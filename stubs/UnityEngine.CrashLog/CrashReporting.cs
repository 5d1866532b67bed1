// Stand-in for UnityEngine.CrashLog.CrashReporting (Unity engine): no crash service here; Init is
// logged.
namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        public static void Init(string cloudProjectId, string appVersion, string appName)
        {
            Debug.Log("CrashReporting: crash reporting started for project " + cloudProjectId);
        }
    }
}
