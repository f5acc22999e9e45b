/*
 * Runs catalog calls against the stub item service, which each test starts from TestCatalog.xml in
 * the output folder and closes at the end of its using block. The tests check field mapping and
 * image links, filtering by last update, how a supplier error becomes the status, the fault when
 * no service answers, and application data overrides.
 */
namespace PHQServices.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using ItemServiceStub;
    using MarsFramework.Interfaces;
    using Obvifen.MMS.Entities.Catalog;
    using PHQServices.Utilities;
    using Xunit;

    /// <summary>
    /// Catalog jobs through the supplier replacement, started at the address of App.config.
    /// </summary>
    public class SupplierTests
    {
        private const string ImageUrl = "http://images.test/get?";

        private static ItemServiceHost StartSupplier()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            return new ItemServiceHost(Path.Combine(folder, "TestCatalog.xml"), "http://localhost:8731/ItemService/");
        }

        [Fact]
        public void FullCatalogIsMapped()
        {
            using (StartSupplier())
            {
                // AHQImageURL gives the prefix of the image links, and ThumbnailImageWidth is
                // expected to set the thumbnail width to 64 while its height stays 100.
                var result = Host.Items("SRC1", null, null, "AHQImageURL", ImageUrl, "ThumbnailImageWidth", "64");

                Assert.Equal(0, result.status.StatusCode);
                var items = result.catalogFeed.Single().itemFeed;
                Assert.Equal(2, items.Count);
                Assert.Equal(12.5f, items[0].itemMSRP);
                Assert.Equal(ImageUrl + "item=boot&width=290&height=290", items[0].productDetailImage);
                Assert.Equal(ImageUrl + "item=boot_t&width=64&height=100", items[0].thumbNailImage);
                Assert.Equal("http://images.test/b_t.jpg", items[1].thumbNailImage);
                var attribute = items[0].itemFeedAttribute[0];
                Assert.Equal(3, attribute.itemFeedAttributeAbbreviation.Single().sequence);
                Assert.True(attribute.itemFeedFeeInformation[0].refundableFlag);
                Assert.False(attribute.itemFeedFeeInformation[0].taxableFlag);
            }
        }

        [Fact]
        public void LastUpdateRangeKeepsOnlyAttributesUpdatedInIt()
        {
            using (StartSupplier())
            {
                // With both ends of the range given, the stub keeps only attributes updated inside
                // the range and drops items that are left with none, so one item with one
                // attribute is expected.
                var ranged = Host.Items("SRC1", "2026-02-01", "2026-04-01");
                var item = Assert.Single(ranged.catalogFeed.Single().itemFeed);
                Assert.Equal("A2", Assert.Single(item.itemFeedAttribute).catalogItemNumber);

                var toNow = Host.Items("SRC1", "2026-01-01", null);
                var attributes = toNow.catalogFeed.Single().itemFeed.SelectMany(i => i.itemFeedAttribute);
                Assert.Equal(new[] { "A1", "A2" }, attributes.Select(a => a.catalogItemNumber));
            }
        }

        [Fact]
        public void SupplierErrorBecomesTheStatus()
        {
            using (StartSupplier())
            {
                var result = Host.Items("NOPE", null, null);

                // The stub's errorCode 1 and its error text are expected to pass through as the
                // status code and status message.
                Assert.Equal(1, result.status.StatusCode);
                Assert.Equal("Unknown source code: NOPE", result.status.StatusMessage);
            }
        }

        [Fact]
        public void UnreachableSupplierIsASubsystemException()
        {
            using (var service = new PHQCatalogService())
            {
                ICatalogImpl catalog = service;
                using (StartSupplier())
                {
                    // The first call succeeds while the stub is up. The same service is then
                    // called after the stub has closed and is expected to give the subsystem
                    // exception code and no feed.
                    Assert.Equal(0, catalog.GetItemsBySourceCode(Host.Data(new CatalogSourceItemSearchOptions { sourceCode = "SRC1" })).status.StatusCode);
                }

                var result = catalog.GetItemsBySourceCode(Host.Data(new CatalogSourceItemSearchOptions { sourceCode = "SRC1" }));

                Assert.Equal(int.Parse(Host.Parts(ErrorFields.SUBSYTEM_EXCEPTION)[0]), result.status.StatusCode);
                Assert.Null(result.catalogFeed);
            }
        }

        [Fact]
        public void ApplicationDataOverridesTheSupplierValues()
        {
            using (StartSupplier())
            {
                // Each Override flag is followed by the values for its group: drop-ship quantity,
                // item status and on-hand status, then the redemption fee and delivered sell
                // billable component codes.
                var result = Host.Items(
                    "SRC1", null, null,
                    "OverrideDropShipQty", "true", "DropShipQty", "9", "OverrideDropShipItemStatus", "D", "OverrideDropShipOnHandStatus", "Vendor",
                    "OverrideRedemptionFee", "true", "RedemptionFeeBillableCompCode", "RDM",
                    "OverrideDeliveredSell", "true", "DeliveredSellBillableCompCode", "DLV");

                var attributes = result.catalogFeed.Single().itemFeed[0].itemFeedAttribute;
                Assert.Equal(9, attributes[0].onHandQuantity);
                Assert.Equal("D", attributes[0].itemStatus);
                Assert.Equal("Vendor", attributes[0].onhandStatus);
                // In this data, the override reaches only the first attribute, and the second
                // keeps the supplier quantity of 7.
                Assert.Equal(7, attributes[1].onHandQuantity);
                Assert.Null(attributes[0].redemptionFeeAmount);
                Assert.Equal("DLV", Assert.Single(attributes[0].itemFeedFeeInformation).billableComponentCode);
                Assert.Equal(20.5f, attributes[0].deliveredSellAmount);

                // The BADALT source is expected to turn the delivered sell override into a process
                // failure.
                var failure = Host.Items("BADALT", null, null, "OverrideDeliveredSell", "true", "DeliveredSellBillableCompCode", "DLV");
                Assert.Equal(int.Parse(Host.Parts(ErrorFields.PROCESS_FAILURE)[0]), failure.status.StatusCode);
            }
        }
    }
}
