/*
 * Starts AppCenter with the Analytics and Crashes services for the given app ID.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace IXDEFEN.Telemetry
{
    /// <summary>
    /// Initializes Telemetry and AppCenter.
    /// </summary>
    internal static class Initializer
    {
        public static void Initialize(string appID)
        {
            InitializeTypes(appID);
        }

        private static void InitializeTypes(string appID)
        {
            var appCenterTypes = new List<Type>();

            appCenterTypes.Add(typeof(Analytics));
            appCenterTypes.Add(typeof(Crashes));

            // Starts both services in a single AppCenter.Start call.
            AppCenter.Start(appID, appCenterTypes.ToArray());
        }
    }
}
