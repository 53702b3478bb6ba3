// Stand-in for Firebase Analytics (Firebase.Analytics): each event is printed and kept in
// FirebaseAnalytics.LoggedEvents for tests to read.
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Analytics
{
    public sealed class LoggedEvent
    {
        public string Name, ParameterName, ParameterValue;

        public override string ToString()
        {
            return Name + " (" + ParameterName + " = " + ParameterValue + ")";
        }
    }

    public sealed class FirebaseAnalytics
    {
        public static readonly List<LoggedEvent> LoggedEvents = new List<LoggedEvent>();

        /// <summary>
        /// Event names are not checked here, unlike Firebase, which drops events whose names break
        /// its rules.
        /// </summary>
        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            var loggedEvent = new LoggedEvent { Name = name, ParameterName = parameterName, ParameterValue = parameterValue };
            lock (LoggedEvents)
                LoggedEvents.Add(loggedEvent);
            Debug.Log("Analytics: " + loggedEvent);
        }
    }
}
