// Plain stand-ins for analytics and push services: Fabric (Answers, Crashlytics, Runtime),
// Unity Analytics and OneSignal log what they are given; and for the Particle2DUGUI UI effect.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric.Answers
{
    public class Answers
    {
        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null) => Debug.Log("Answers.LogCustom " + eventName);
        public static void LogLevelStart(string level, Dictionary<string, object> customAttributes = null) => Debug.Log("Answers.LogLevelStart " + level);
        public static void LogLevelEnd(string level, double? score = null, bool? success = null, Dictionary<string, object> customAttributes = null) =>
            Debug.Log("Answers.LogLevelEnd " + level + " score " + score + " success " + success);
    }
}

namespace Fabric.Crashlytics
{
    public class Crashlytics { public static void Log(string message) => Debug.Log("Crashlytics.Log " + message); }
}

namespace Fabric.Runtime
{
    public class Fabric { public static void Initialize() => Debug.Log("Fabric.Initialize"); }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("Analytics.CustomEvent " + customEventName);
            // This stub always returns Ok, whereas Unity Analytics can return other results, such
            // as when it is disabled.
            return AnalyticsResult.Ok;
        }
    }
}

public class OSNotificationOpenedResult { }

public class OneSignal : MonoBehaviour
{
    public delegate void NotificationOpened(OSNotificationOpenedResult result);
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }
    public static OSInFocusDisplayOption inFocusDisplayType { get; set; }

    public class UnityBuilder
    {
        internal string appId;
        /// <summary>
        /// This stub drops the handler, so it never runs, whereas OneSignal calls it when the user
        /// opens a notification.
        /// </summary>
        public UnityBuilder HandleNotificationOpened(NotificationOpened handler) => this;
        public void EndInit() => Debug.Log("OneSignal.EndInit " + appId);
    }

    public static UnityBuilder StartInit(string appID, string googleProjectNumber = null) => new UnityBuilder { appId = appID };
}

/// <summary>Plain stand-in for a UI particle effect: nothing is drawn.</summary>
public class Particle2DUGUI : UnityEngine.UI.MaskableGraphic { }
