/*
 * Lets the tests call the service as the host platform does. Data builds the request wrapper.
 * Items fills the search options and calls GetItemsBySourceCode on a new service that is disposed
 * afterwards. Parts splits an ErrorFields definition on '|'.
 */
namespace PHQServices.Tests
{
    using System;
    using MarsFramework.Entities;
    using MarsFramework.Interfaces;
    using Obvifen.MMS.Entities.Catalog;
    using Obvifen.MMS.Entities.Core;
    using Obvifen.MMS.Entities.Performance;

    /// <summary>
    /// Calls a new PHQCatalogService through ICatalogImpl, as the host platform does.
    /// </summary>
    internal static class Host
    {
        public static ImplementationDataObject Data(object methodData, params string[] appData)
        {
            var data = new ImplementationDataObject
            {
                MethodData = methodData,
                appData = new ApplicationData(),
                iEvent = new MMSEvent { EventID = Guid.NewGuid(), TransactionID = Guid.NewGuid(), ClientName = "tests" }
            };
            // The array is read as name then value, so it needs an even length; a repeated name
            // keeps the later value.
            for (int i = 0; i < appData.Length; i += 2)
            {
                data.appData.Attributes[appData[i]] = appData[i + 1];
            }

            return data;
        }

        public static CatalogSourceItemSearchResult Items(string sourceCode, string startDate, string endDate, params string[] appData)
        {
            var options = new CatalogSourceItemSearchOptions { sourceCode = sourceCode, startDate = startDate, endDate = endDate };
            using (var service = new PHQCatalogService())
            {
                return ((ICatalogImpl)service).GetItemsBySourceCode(Data(options, appData));
            }
        }

        public static string[] Parts(string errorField)
        {
            return errorField.Split('|');
        }
    }
}
