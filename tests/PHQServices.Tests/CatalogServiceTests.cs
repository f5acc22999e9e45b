/*
 * Checks answers that need no supplier: request validation, the unimplemented inventory call, a
 * null method data object, and the helper's image and error formatting. Each case builds its
 * expected values by splitting an ErrorFields constant on '|', so a change to a constant's text
 * carries over to these tests.
 */
namespace PHQServices.Tests
{
    using System.Collections.Generic;
    using MarsFramework.Interfaces;
    using Obvifen.MMS.Entities.Catalog;
    using PHQServices.Utilities;
    using Xunit;

    public class CatalogServiceTests
    {
        /// <summary>
        /// Each row gives the search fields, the expected fault and, where the message has
        /// {RequiredFieldName}, the field name to put in it. The rows cover no source code, an end
        /// date without a start date, an unparsable start date, and a start later than the end.
        /// Each expects exactly one detailed message and no catalog feed.
        /// </summary>
        [Theory]
        [InlineData(null, null, null, ErrorFields.MISSING_REQUIRED_FIELD, "SourceCode")]
        [InlineData("SRC1", null, "2026-01-01", ErrorFields.INVALID_REQUEST, null)]
        [InlineData("SRC1", "not a date", null, ErrorFields.INVALID_DATE_FORMAT, "StartDate")]
        [InlineData("SRC1", "2026-02-01", "2026-01-01", ErrorFields.INVALID_DATES, null)]
        public void InvalidRequestsAnswerTheirErrorWithoutCallingTheSupplier(string sourceCode, string startDate, string endDate, string error, string field)
        {
            var result = Host.Items(sourceCode, startDate, endDate);

            string[] parts = Host.Parts(error);
            Assert.Equal(int.Parse(parts[0]), result.status.StatusCode);
            Assert.Equal(parts[2], result.status.StatusMessage);
            Assert.Equal(field == null ? parts[1] : parts[1].Replace("{RequiredFieldName}", field), Assert.Single(result.status.DetailedMessage));
            Assert.Null(result.catalogFeed);
        }

        [Fact]
        public void InventoryStatusesAreNotImplemented()
        {
            using (var service = new PHQCatalogService())
            {
                var result = ((ICatalogImpl)service).GetItemInventoryStatuses(Host.Data(new ItemInventoryStatusSearchOptions()));

                Assert.Equal(int.Parse(Host.Parts(ErrorFields.NOT_IMPLEMENTED)[0]), result.status.StatusCode);
            }
        }

        [Fact]
        public void MissingMethodDataIsAProcessFailure()
        {
            using (var service = new PHQCatalogService())
            {
                // A null MethodData is expected to give the process failure code, with a detailed
                // message that holds both that code and the text PHQ.
                var result = ((ICatalogImpl)service).GetItemsBySourceCode(Host.Data(null));

                string code = Host.Parts(ErrorFields.PROCESS_FAILURE)[0];
                Assert.Equal(int.Parse(code), result.status.StatusCode);
                Assert.Contains("PHQ", result.status.DetailedMessage[0]);
                Assert.Contains(code, result.status.DetailedMessage[0]);
            }
        }

        [Fact]
        public void HelperParsesImagesAndIgnoresMalformedErrors()
        {
            var dimensions = new Dictionary<string, string> { { "ThumbnailImageWidth", "40" }, { "ThumbnailImageHeight", "30" } };
            // The test expects 'shoe.front.jpg' to become item=shoe, with the width and height
            // taken from the ThumbnailImageWidth and ThumbnailImageHeight entries.
            Assert.Equal("item=shoe&width=40&height=30", GetItemsBySourceCodeHelper.ParseOutImageSpecs("shoe.front.jpg", dimensions, "Thumbnail"));
            Assert.Equal("shoe_sm.jpg", GetItemsBySourceCodeHelper.ParseOutImageName("shoe.front.jpg", "_sm"));
            Assert.False(GetItemsBySourceCodeHelper.IsURL("shoe.jpg"));
            Assert.True(GetItemsBySourceCodeHelper.IsURL("https://images.test/shoe.jpg"));

            var helper = new GetItemsBySourceCodeHelper();
            // A definition with only two '|' parts is expected to leave the status untouched: code
            // 0 and no status message.
            helper.AppendError("7|only two parts", new Dictionary<string, string>());
            Assert.Equal(0, helper.Response.status.StatusCode);
            Assert.Null(helper.Response.status.StatusMessage);

            // Placeholders are expected to be filled by dictionary key, so {Item} becomes 42 and
            // {SourceCode} becomes SRC1.
            helper.AppendError("7|Item {Item} is missing from {SourceCode}|Bad item", new Dictionary<string, string> { { "Item", "42" }, { "SourceCode", "SRC1" } });
            Assert.Equal("Item 42 is missing from SRC1", Assert.Single(helper.Response.status.DetailedMessage));
        }
    }
}
