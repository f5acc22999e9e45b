using System;
using System.Collections.Generic;
using System.Linq;
using Obvifen.MMS.Entities.Catalog;
using System.Collections.ObjectModel;

namespace PHQServices.Utilities
{
    /// <summary>
    /// GetItemsBySourceCodeHelper class holds the response for the items by source code search and reports errors into its status.
    /// </summary>
    public class GetItemsBySourceCodeHelper : IErrorHandler
    {
        public CatalogSourceItemSearchResult Response
        {
            get;
            set;
        }

        public GetItemsBySourceCodeHelper()
        {
            Initialize(null);
        }

        /// <summary>
        /// Initializes the response params for GetItemsBySourceCodeHelper for output.
        /// </summary>
        /// <param name="request"></param>
        public void Initialize(CatalogSourceItemSearchOptions request)
        {
            // create the outgoing response
            Response = new CatalogSourceItemSearchResult();
            Response.status = new Obvifen.MMS.Entities.Core.ServiceStatus();
            if (request != null)
            {
                Response.sourceCode = request.sourceCode;
                Response.startDate = request.startDate;
                Response.endDate = request.endDate;
            }
        }

        /// <summary>
        /// Appends error code, error location to the status collection.
        /// Parses the erorCode from the ErrorMessage and Parameters are used to display detailed error for the user.
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <param name="parameters"></param>
        public void AppendError(string errorMessage, Dictionary<string, string> parameters)
        {
            int errorCode = 0;
            string errorDescription = string.Empty;

            // Expects "code|detail|status message"; with fewer than three parts the status is left
            // unchanged. A null message throws.
            string[] parsedErrorMessag = errorMessage.Split('|');
            //Parse the Error for Error Code, Error Location, Error Message, and Appending Supporting Code
            if (parsedErrorMessag.Length > 2)
            {
                // A code that doesn't parse as an int is stored as 0.
                Response.status.StatusCode = int.TryParse(parsedErrorMessag[0], out errorCode) ? errorCode : 0;
                errorDescription = parsedErrorMessag[1];
                foreach (var parameter in parameters)
                {
                    // Each key's placeholder is replaced with its braces. For example,
                    // "Item {id} missing" with id=42 becomes "Item 42 missing". With no
                    // parameters, the braces stay in the text.
                    errorDescription = errorDescription.Replace(string.Format("{{{0}}}", parameter.Key), parameter.Value);
                }
                // Replaces any earlier detail list, so only the latest error is kept.
                Response.status.DetailedMessage = new Collection<string>();
                Response.status.DetailedMessage.Add(errorDescription);
                Response.status.StatusMessage = parsedErrorMessag[2];
            }
        }

        /// <summary>
        /// Check if the input string is a URL.
        /// </summary>
        /// <param name="inputString">The string to be checked.</param>
        /// <returns></returns>
        public static bool IsURL(string inputString)
        {
            bool isURL = false;
            try
            {
                // Matches the scheme anywhere in the string, not only at the start. A null input
                // throws.
                if (inputString.Contains("http:") || inputString.Contains("https:"))
                {
                    isURL = true;
                }
            }
            catch
            {
                throw;
            }

            return isURL;
        }

        /// <summary>
        /// Helper method to append the required suffix to the image name.
        /// </summary>
        /// <param name="fullImageName">The full name of the image</param>
        /// <param name="suffix">The suffix to be appended to the image name</param>
        /// <returns>The revised image name</returns>
        public static string ParseOutImageName(string fullImageName, string suffix)
        {
            string imageName = "";
            try
            {
                string[] split = fullImageName.Split('.');

                if (split.Length >= 2)
                {
                    // Keeps only the first and last dot-separated parts. For example,
                    // "shoe.front.jpg" with "_sm" becomes "shoe_sm.jpg".
                    imageName = split[0] + suffix + "." + split[split.Length - 1];
                }
                else
                {
                    // A name with no dot is returned as is, without the suffix.
                    imageName = fullImageName;
                }
            }
            catch
            {
                throw;
            }

            return imageName;
        }

        public static string ParseOutImageSpecs(string fullImageName, IDictionary<string, string> dimensions, string imageType)
        {
            string imageSpecs = "";
            try
            {
                string[] split = fullImageName.Split('.');

                if (split.Length >= 0)
                {
                    // The keys are built from imageType. For example, "Large" reads
                    // "LargeImageWidth" and "LargeImageHeight". A missing key throws
                    // KeyNotFoundException. For example, "shoe.jpg" gives
                    // "item=shoe&width=…&height=…".
                    imageSpecs = string.Format("item={0}&width={1}&height={2}", split[0], dimensions[imageType + "ImageWidth"], dimensions[imageType + "ImageHeight"]);
                }
                else
                {
                    imageSpecs = null;
                }
            }
            catch
            {
                throw;
            }

            return imageSpecs;
        }
    }
}
