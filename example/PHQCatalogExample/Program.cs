/*
 * Runs one catalog operation from the command line: the first argument picks items or inventory,
 * the remaining name=value pairs fill the request, and the result is written to standard output as
 * XML. Only sourceCode, startDate and endDate go into the search options; any other name becomes
 * an application data attribute, and a repeated name keeps its last value. The service is disposed
 * when its using block ends, before the result is serialized.
 */
namespace PHQCatalogExample
{
    using System;
    using System.Xml.Serialization;
    using MarsFramework.Entities;
    using MarsFramework.Interfaces;
    using Obvifen.MMS.Entities.Catalog;
    using Obvifen.MMS.Entities.Core;
    using Obvifen.MMS.Entities.Performance;
    using PHQServices;

    /// <summary>
    /// Does the host platform's part: builds the request, calls the adapter as its ICatalogImpl and
    /// prints the result as XML.
    /// </summary>
    public static class Program
    {
        private const string Usage = "usage: PHQCatalogExample items|inventory [name=value ...]";

        public static int Main(string[] args)
        {
            if (args.Length == 0 || (args[0] != "items" && args[0] != "inventory"))
            {
                Console.Error.WriteLine(Usage);
                return 1;
            }

            var options = new CatalogSourceItemSearchOptions();
            var data = new ImplementationDataObject
            {
                appData = new ApplicationData(),
                iEvent = new MMSEvent { EventID = Guid.NewGuid(), TransactionID = Guid.NewGuid(), ClientName = "PHQCatalogExample", StartDateTime = DateTime.Now }
            };

            for (int i = 1; i < args.Length; i++)
            {
                int equals = args[i].IndexOf('=');
                // A result below 1 rejects an argument with no '=' (IndexOf gives -1) and one with
                // an empty name such as '=x' (index 0). An argument like 'a=' passes with an empty
                // value.
                if (equals < 1)
                {
                    Console.Error.WriteLine(Usage);
                    return 1;
                }

                // Only the first '=' splits, so 'x=a=b' gives name x and value 'a=b'.
                string name = args[i].Substring(0, equals), value = args[i].Substring(equals + 1);
                if (name == "sourceCode") options.sourceCode = value;
                else if (name == "startDate") options.startDate = value;
                else if (name == "endDate") options.endDate = value;
                else data.appData.Attributes[name] = value;
            }

            object result;
            using (var service = new PHQCatalogService())
            {
                ICatalogImpl catalog = service;
                if (args[0] == "items")
                {
                    data.MethodData = options;
                    result = catalog.GetItemsBySourceCode(data);
                }
                else
                {
                    // The inventory operation gets empty options, but any name=value pairs still
                    // reach it through appData.
                    data.MethodData = new ItemInventoryStatusSearchOptions();
                    result = catalog.GetItemInventoryStatuses(data);
                }
            }

            new XmlSerializer(result.GetType()).Serialize(Console.Out, result);
            Console.WriteLine();
            return 0;
        }
    }
}
