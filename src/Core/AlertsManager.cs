/*
 * Keeps the alerts that push notifications brought, saved in Settings.AlertsJson, and tells
 * listeners when one arrives, is read or is deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Core
{
    public class AlertsManager
    {
        /// <summary>
        /// Load and Save are static and read the one setting, so every instance sees the same
        /// alerts; the events are per instance, so listeners must subscribe on Shared.
        /// </summary>
        public static AlertsManager Shared { get; } = new AlertsManager();

        public event Action<Alert> AlertArrived;
        public event Action<Alert> AlertWasRead;
        public event Action<Alert> AlertDeleted;

        public IEnumerable<Alert> GetAlerts()
        {
            // Newest first, while GetNonReadAlerts keeps the stored order.
            return Load().OrderByDescending(a => a.Date);
        }

        public List<Alert> GetNonReadAlerts()
        {
            return Load().Where(a => !a.Read).ToList();
        }

        public void AddAlert(Alert alert)
        {
            // Each change reloads the whole list, edits it and writes it all back before raising
            // its event, so handlers already see the saved state.
            var alerts = Load();
            alerts.Add(alert);
            Save(alerts);
            AlertArrived?.Invoke(alert);
        }

        public void ReadAlert(string alertId)
        {
            var alerts = Load();
            var alert = alerts.FirstOrDefault(a => a.Id == alertId);
            // An unknown id or an alert already read returns without saving or raising
            // AlertWasRead.
            if (alert == null || alert.Read)
                return;
            alert.Read = true;
            Save(alerts);
            AlertWasRead?.Invoke(alert);
        }

        public void DeleteAlert(Alert alert)
        {
            var alerts = Load();
            // Matches by Id, removing every stored copy, and AlertDeleted fires even when none
            // matched.
            alerts.RemoveAll(a => a.Id == alert.Id);
            Save(alerts);
            AlertDeleted?.Invoke(alert);
        }

        static List<Alert> Load()
        {
            var json = Settings.AlertsJson;
            // A missing or empty setting gives an empty list, never null.
            return string.IsNullOrEmpty(json) ? new List<Alert>() : JsonConvert.DeserializeObject<List<Alert>>(json);
        }

        static void Save(List<Alert> alerts)
        {
            Settings.AlertsJson = JsonConvert.SerializeObject(alerts);
        }
    }
}
