// Stand-in for the GameAnalytics Unity SDK (GA.API.Design): design events are printed, not sent.
using System.Globalization;

public static class GA
{
    public static class API
    {
        public static class Design
        {
            public static void NewEvent(string eventName)
            {
                UnityEngine.Debug.Log("GA design event: " + eventName);
            }

            public static void NewEvent(string eventName, float value)
            {
                UnityEngine.Debug.Log("GA design event: " + eventName + " = " + value.ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
