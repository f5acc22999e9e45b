// Stand-in for the host platform's framework library: only the members PHQServices uses.
using System;
using System.Collections.Generic;
using Obvifen.MMS.Entities.Catalog;
using Obvifen.MMS.Entities.Core;
using Obvifen.MMS.Entities.Performance;
using Obvifen.MMS.Entities.Performance.Interfaces;

namespace MarsFramework
{
    public enum Severity
    {
        Information,
        Critical
    }
}

namespace MarsFramework.Entities
{
    public class ImplementationDataObject
    {
        public object MethodData;
        public ApplicationData appData;
        public IEvent iEvent;
    }
}

namespace MarsFramework.Interfaces
{
    using MarsFramework.Entities;

    public interface ICatalogImpl
    {
        ItemInventoryStatusSearchResult GetItemInventoryStatuses(ImplementationDataObject data);

        CatalogSourceItemSearchResult GetItemsBySourceCode(ImplementationDataObject data);
    }
}

namespace MarsFramework.Helpers
{
    /// <summary>
    /// Writes the platform's log and event records to standard error.
    /// </summary>
    public static class EventServiceHelper
    {
        private static readonly List<string> ServiceCodes = new List<string>();

        public static void MakeLogEntry(string title, IEvent evt, Exception ex, string source, Severity severity)
        {
            Log(title, evt, source, ex == null ? null : ex.Message, severity);
        }

        public static void MakeLogEntry(string title, IEvent evt, string source, object data, Severity severity)
        {
            Log(title, evt, source, data, severity);
        }

        public static void CreateEvent(MMSEvent evt)
        {
            Console.Error.WriteLine("EVENT {0} service {1} mode {2} status {3}", evt.EventID, evt.ServiceID, evt.Mode, evt.StatusCode);
        }

        public static int GetServiceIdFromServiceCode(string code)
        {
            lock (ServiceCodes)
            {
                if (!ServiceCodes.Contains(code))
                {
                    ServiceCodes.Add(code);
                }

                return ServiceCodes.IndexOf(code) + 1;
            }
        }

        private static void Log(string title, IEvent evt, string source, object data, Severity severity)
        {
            Console.Error.WriteLine("{0} [{1}] {2} event {3}: {4}", severity, source, title, evt == null ? "-" : evt.EventID.ToString(), data);
        }
    }
}
