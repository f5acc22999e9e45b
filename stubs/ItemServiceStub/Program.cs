// Replacement for the supplier's item service: serves a catalog file at an address until stopped.
namespace ItemServiceStub
{
    using System;
    using System.IO;
    using System.Threading;

    public static class Program
    {
        public static void Main(string[] args)
        {
            string catalogFile = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "catalog.xml");
            string address = args.Length > 1 ? args[1] : "http://localhost:8080/ItemService/";

            using (new ItemServiceHost(catalogFile, address))
            {
                Console.WriteLine("Item service replacement listening on " + address);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
