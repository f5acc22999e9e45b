// Replacement for the supplier's item service: a WCF host that answers the adapter's two catalog
// operations from an XML data file of catalogs, one per source code.
namespace ItemServiceStub
{
    using System;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.Xml.Serialization;

    /// <summary>
    /// Server side of the two supplier operations the adapter calls, with the namespace, actions and
    /// message format of the ItemService proxy.
    /// </summary>
    [ServiceContract(Namespace = ItemServiceHost.Namespace, Name = "ItemService")]
    public interface IItemServiceStub
    {
        [OperationContract(Action = "getItemsBySourceCode", ReplyAction = "*")]
        [XmlSerializerFormat(Style = OperationFormatStyle.Rpc)]
        [return: MessageParameter(Name = "catalog")]
        feedCatalog getItemsBySourceCode(string sourceCode);

        [OperationContract(Action = "getItemsBySourceAndLastUpdate", ReplyAction = "*")]
        [XmlSerializerFormat(Style = OperationFormatStyle.Rpc)]
        [return: MessageParameter(Name = "catalog")]
        feedCatalog getItemsBySourceAndLastUpdate(string sourceCode, string startDate, string endDate);
    }

    /// <summary>
    /// The data file: catalogs, each a source code and its items.
    /// </summary>
    [XmlRoot("catalogs", Namespace = ItemServiceHost.Namespace)]
    public class CatalogFile
    {
        [XmlElement("catalog")]
        public SourceCatalog[] catalogs;
    }

    [XmlType(Namespace = ItemServiceHost.Namespace)]
    public class SourceCatalog
    {
        [XmlAttribute]
        public string sourceCode;

        [XmlElement("item")]
        public feedItem[] items;
    }

    /// <summary>
    /// Hosts the service at an address until disposed. The data file is read on each request.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ItemServiceHost : IItemServiceStub, IDisposable
    {
        public const string Namespace = "http://item.service.external.motivation.obvifen.com/";

        private readonly string catalogFile;
        private readonly ServiceHost host;

        public ItemServiceHost(string catalogFile, string address)
        {
            this.catalogFile = catalogFile;
            this.host = new ServiceHost(this);
            this.host.AddServiceEndpoint(typeof(IItemServiceStub), new BasicHttpBinding(), address);
            this.host.Open();
        }

        public feedCatalog getItemsBySourceCode(string sourceCode)
        {
            SourceCatalog catalog = this.Find(sourceCode);
            if (catalog == null)
            {
                return Error("1", "Unknown source code: " + sourceCode);
            }

            return new feedCatalog { errorCode = "0", items = catalog.items ?? new feedItem[0] };
        }

        public feedCatalog getItemsBySourceAndLastUpdate(string sourceCode, string startDate, string endDate)
        {
            DateTime start, end;
            if (!DateTime.TryParse(startDate, out start))
            {
                return Error("2", "Invalid start date: " + startDate);
            }

            if (!DateTime.TryParse(endDate, out end))
            {
                return Error("2", "Invalid end date: " + endDate);
            }

            feedCatalog result = this.getItemsBySourceCode(sourceCode);
            if (result.errorCode != "0")
            {
                return result;
            }

            foreach (feedItem item in result.items)
            {
                item.attributes = (item.attributes ?? new feedItemAttribute[0]).Where(a =>
                {
                    DateTime updated;
                    return DateTime.TryParse(a.lastUpdatedDate, out updated) && updated >= start && updated <= end;
                }).ToArray();
            }

            result.items = result.items.Where(i => i.attributes.Length > 0).ToArray();
            return result;
        }

        public void Dispose()
        {
            this.host.Close();
        }

        private static feedCatalog Error(string code, string information)
        {
            return new feedCatalog { errorCode = code, errorInformation = information };
        }

        private SourceCatalog Find(string sourceCode)
        {
            using (var reader = File.OpenRead(this.catalogFile))
            {
                var file = (CatalogFile)new XmlSerializer(typeof(CatalogFile)).Deserialize(reader);
                return (file.catalogs ?? new SourceCatalog[0]).FirstOrDefault(c => c.sourceCode == sourceCode);
            }
        }
    }
}
