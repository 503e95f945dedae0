/*
 * Reports handled errors to the crash reporting service, with where they happened and any extra
 * data.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;

namespace QUABETO.Recruitment.Core.Helpers
{
    public static class Logger
    {
        public static void Error(Exception ex, string source = null, IDictionary<string, string> additionalTelemetryData = null)
        {
            var properties = new Dictionary<string, string>(additionalTelemetryData ?? new Dictionary<string, string>());
            if (source != null)
                properties["Source"] = source;
            Crashes.TrackError(ex, properties);
        }
    }
}
