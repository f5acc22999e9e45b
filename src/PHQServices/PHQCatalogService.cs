namespace PHQServices
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Obvifen.MMS.Entities.Catalog;
    using Obvifen.MMS.Entities.Core;
    using Obvifen.MMS.Entities.Performance;
    using Obvifen.MMS.Entities.Performance.Interfaces;
    using MarsFramework;
    using MarsFramework.Entities;
    using MarsFramework.Helpers;
    using MarsFramework.Interfaces;
    using PHQServices.Utilities;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Adapts the external supplier catalog service to the platform's catalog contract.
    /// Configuration is copied into instance fields on each call and stays there for later calls on
    /// the same instance, so one instance should not serve two differently configured requests at
    /// once.
    /// </summary>
    [Serializable]
    public class PHQCatalogService : MarshalByRefObject, ICatalogImpl, IDisposable
    {
        /// <summary>
        /// Event of the calling platform operation. It is set at the start of each private
        /// operation and is the parent of every provider event.
        /// </summary>
        private IEvent marsEvent;

        /// <summary>
        /// Event for the single outbound supplier call. It is created before the call and written
        /// again when the call ends.
        /// </summary>
        private IEvent providerEvent;
        /// <summary>
        /// Definition for Supplier Get Catalog
        /// </summary>
        private feedCatalog extResponse;
        /// <summary>
        /// Gets or sets GetItemsBySourceCodeHelper
        /// </summary>
        private PHQServices.Utilities.GetItemsBySourceCodeHelper getItemsBySourceCodeHelper { get; set; }
        /// <summary>
        /// Gets or sets ImageURL
        /// </summary>
        private string imageURL = string.Empty;
        /// <summary>
        /// Gets or sets ImageDimensions
        /// </summary>
        private IDictionary<string, string> imageDimensions = new Dictionary<string, string>
        {
            { "ProductDetailImageWidth", "290" },

            { "ProductDetailImageHeight", "290" },

            { "ThumbnailImageWidth", "100" },

            { "ThumbnailImageHeight", "100" }
        };
        /// <summary>
        /// Gets or sets OverrideDropShipQty
        /// </summary>
        private bool overrideDropShipQty;
        /// <summary>
        /// Gets or sets DropShipQty
        /// </summary>
        private int dropShipQty = 0;
        /// <summary>
        /// These two values are reassigned on every GetItemsBySourceCode call, even when blank. A
        /// blank value leaves the supplier's status unchanged.
        /// </summary>
        private string overrideDropShipItemStatus = string.Empty;
        private string overrideDropShipOnHandStatus = string.Empty;

        /// <summary>
        /// The override flags and billable component codes below keep their last values when the
        /// matching attribute is blank on a later call.
        /// </summary>
        private bool overrideRedemptionFee = false;
        private string redemptionFeeBillableCompCode = string.Empty;

        private bool overrideDeliveredSell = false;
        private string deliveredSellBillableCompCode = string.Empty;

        /// <summary>
        /// Gets or sets a value indicating whether to do some clean up work
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Initializes a new instance of the PHQCatalogService class
        /// </summary>
        public PHQCatalogService()
        {
            // One helper serves every call on this instance, so the response it builds carries
            // over between validation, processing and response building.
            this.getItemsBySourceCodeHelper = new GetItemsBySourceCodeHelper();
        }
        /// <summary>
        /// This method will pass in an array of catalog items and return a collection of catalog item statuses
        /// </summary>
        /// <param name="data">this object contains the data that needs processing</param>
        /// <returns>return the result of the results</returns>
        public ItemInventoryStatusSearchResult GetItemInventoryStatuses(ImplementationDataObject data)
        {
            ItemInventoryStatusSearchResult returnValue = null;
            try
            {
                // A null MethodData, or one of another type, reaches the private overload as null.
                returnValue =
                    this.GetItemInventoryStatuses(
                        data.MethodData as ItemInventoryStatusSearchOptions, 
                        data.appData,
                        data.iEvent);
                
            }
            catch (Exception ex)
            {
                // The call above threw, so returnValue is always null at this point and a fresh
                // result carries the failure status.
                if (returnValue == null)
                {
                    returnValue = new ItemInventoryStatusSearchResult();
                }

                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("ExternalServiceCallName", "PHQ");
                // The numeric prefix of the fault definition is reused as the error code
                // parameter.
                parameters.Add("ErrorCode", this.GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                parameters.Add("ErrorDescription", "ProcessingError");
                returnValue.status = this.PopulateStatus(ErrorFields.PROCESS_FAILURE, parameters, true);

                // marsEvent may still hold the event of an earlier call if the failure happened
                // before it was reassigned.
                EventServiceHelper.MakeLogEntry("ProcessingError", this.marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Severity.Critical);
                return returnValue;
            }

            return returnValue;
        }

        /// <summary>
        /// This method will pass in a search criteria and return a collection of catalog items
        /// </summary>
        /// <param name="data">this object contains the data that needs processing</param>
        /// <returns>return the result of the results</returns>
        public CatalogSourceItemSearchResult GetItemsBySourceCode(ImplementationDataObject data)
        {
            // Public entry point. It loads the override settings from application data, then
            // delegates. Any exception becomes a PROCESS_FAILURE status instead of propagating.
            CatalogSourceItemSearchResult returnValue = null;
            try
            {
                /**
                 * OverrideDropShipQty will determine if you want assign a new value to onHandQuantity if 
                 * quantity is equal to zero and onhandStatus is equal to DropShip else don't override the value. 
                 * If OverideDropShipQty = "True" then new DropShipQty will be applied or if it is empty then it will default to zero.
                 */

                if (!String.IsNullOrWhiteSpace(data.appData.GetAttributeValueByCd("OverrideRedemptionFee")))
                {
                    // Boolean.TryParse writes false when the text is not "true" or "false", so an
                    // unparseable value turns the override off instead of keeping the earlier
                    // value.
                    Boolean.TryParse(data.appData.GetAttributeValueByCd("OverrideRedemptionFee"), out this.overrideRedemptionFee);
                }

                if (!String.IsNullOrWhiteSpace(data.appData.GetAttributeValueByCd("RedemptionFeeBillableCompCode")))
                {
                    // The fee code is compared later against an upper-cased supplier code, so it
                    // only matches when configured in upper case.
                    this.redemptionFeeBillableCompCode = data.appData.GetAttributeValueByCd("RedemptionFeeBillableCompCode");
                }

                if (!String.IsNullOrWhiteSpace(data.appData.GetAttributeValueByCd("OverrideDropShipQty")))
                {
                    // As with the redemption fee flag, unparseable text sets this to false.
                    Boolean.TryParse(data.appData.GetAttributeValueByCd("OverrideDropShipQty"), out this.overrideDropShipQty);
                }

                if (!String.IsNullOrWhiteSpace(data.appData.GetAttributeValueByCd("DropShipQty")))
                {
                    // Int32.TryParse writes 0 on failure, so a non-numeric DropShipQty makes the
                    // replacement quantity zero.
                    Int32.TryParse(data.appData.GetAttributeValueByCd("DropShipQty"), out this.dropShipQty);
                }

                if (!String.IsNullOrWhiteSpace(data.appData.GetAttributeValueByCd("OverrideDeliveredSell")))
                {
                    Boolean.TryParse(data.appData.GetAttributeValueByCd("OverrideDeliveredSell"), out this.overrideDeliveredSell);
                }

                if (!String.IsNullOrWhiteSpace(data.appData.GetAttributeValueByCd("DeliveredSellBillableCompCode")))
                {
                    // Compared later against the upper-cased supplier fee code, so only an
                    // upper-case value can match.
                    this.deliveredSellBillableCompCode = data.appData.GetAttributeValueByCd("DeliveredSellBillableCompCode");
                }

                // Assigned even when blank, which clears any status override left from an earlier
                // call.
                this.overrideDropShipItemStatus = data.appData.GetAttributeValueByCd("OverrideDropShipItemStatus");

                this.overrideDropShipOnHandStatus = data.appData.GetAttributeValueByCd("OverrideDropShipOnHandStatus");

                // Settings must be loaded before this call because the response builder reads them
                // from the instance fields.
                returnValue =
                    this.GetItemsBySourceCode(
                        data.MethodData as CatalogSourceItemSearchOptions,
                        data.appData,
                        data.iEvent);
            }
            catch (Exception ex)
            {
                if (returnValue == null)
                {
                    returnValue = new CatalogSourceItemSearchResult();
                }

                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("ExternalServiceCallName", "PHQ");
                parameters.Add("ErrorCode", this.GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                parameters.Add("ErrorDescription", "ProcessingError");
                returnValue.status = this.PopulateStatus(ErrorFields.PROCESS_FAILURE, parameters, true);

                EventServiceHelper.MakeLogEntry("ProcessingError", this.marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Severity.Critical);
                return returnValue;
            }

            return returnValue;
        }
       
        #region PrivateMethods
        /// <summary>
        /// This method will pass in a search criteria and return a collection of catalog items
        /// </summary>
        /// <param name="searchOptions">this object contains the data that needs processing</param>
        /// <returns>return the result of the results</returns>
        private CatalogSourceItemSearchResult GetItemsBySourceCode(
            CatalogSourceItemSearchOptions searchOptions, 
            ApplicationData appData, 
            IEvent iEvent)
        {
            // Loads the image settings, validates the request, then queries the supplier.
            // Validation failures are returned as a status rather than thrown.
            CatalogSourceItemSearchResult returnValue = null;

            try
            {
                // Must be set first because the provider event and every log entry below use it as
                // their parent.
                this.marsEvent = iEvent;

                // Prefix for image values that the supplier sends as bare file names.
                this.imageURL = appData.GetAttributeValueByCd("AHQImageURL");

                // Check if ThumbnailImageWidth application data is supplied
                if (!string.IsNullOrEmpty(appData.GetAttributeValueByCd("ThumbnailImageWidth")))
                {
                    // The defaults of 100 and 290 pixels are replaced only when a non-empty value
                    // is configured. A replacement persists on the instance.
                    this.imageDimensions["ThumbnailImageWidth"] = appData.GetAttributeValueByCd("ThumbnailImageWidth");
                }

                // Check if ThumbnailImageHeight application data is supplied
                if (!string.IsNullOrEmpty(appData.GetAttributeValueByCd("ThumbnailImageHeight")))
                {
                    this.imageDimensions["ThumbnailImageHeight"] = appData.GetAttributeValueByCd("ThumbnailImageHeight");
                }

                // Check if ProductDetailImageWidth application data is supplied
                if (!string.IsNullOrEmpty(appData.GetAttributeValueByCd("ProductDetailImageWidth")))
                {
                    this.imageDimensions["ProductDetailImageWidth"] = appData.GetAttributeValueByCd("ProductDetailImageWidth");
                }

                // Check if ProductDetailImageHeight application data is supplied
                if (!string.IsNullOrEmpty(appData.GetAttributeValueByCd("ProductDetailImageHeight")))
                {
                    this.imageDimensions["ProductDetailImageHeight"] = appData.GetAttributeValueByCd("ProductDetailImageHeight");
                }

                // Validate the request
                bool validationSuccess;
                // On success returnValue comes back null and is filled by ProcessCatalogRequest.
                // On failure it holds the helper's response with its error.
                this.ValidateCatalogSourceCodeItemsRequest(searchOptions, out validationSuccess, ref returnValue);

                // Check if the validation for the request was successful
                if (validationSuccess)
                {
                    returnValue = this.ProcessCatalogRequest(searchOptions);
                }
                else
                {
                    // This assumes the failing validation added at least one detailed message.
                    EventServiceHelper.MakeLogEntry("Validation Failed", iEvent, AppDomain.CurrentDomain.FriendlyName, returnValue.status.DetailedMessage[0].ToString(), Severity.Information);
                }
            }
            catch (Exception ex)
            {
                EventServiceHelper.MakeLogEntry("ProcessingError", this.marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Severity.Critical);
                throw;
            }

            return returnValue;
        }
        /// <summary>
        /// This method will validate the data that was entered and return if it is valid or not. If it is not valid it will also the error codes so they can be returned.
        /// </summary>
        /// <param name="catalogSourceCodeItemsRequest">the Search Options Request</param>
        /// <param name="isValid">returns boolean determining if validation passed or not</param>
        /// <param name="response">returns response containing validation error codes</param>
        private void ValidateCatalogSourceCodeItemsRequest(
            CatalogSourceItemSearchOptions catalogSourceCodeItemsRequest,
            out bool isValid,
            ref CatalogSourceItemSearchResult response)
        {
            // Checks run in a fixed order and stop at the first failure, so only one error is ever
            // reported. The source code is checked before the dates are examined.
            isValid = true;

            DateTime startDate = DateTime.MinValue;
            DateTime endDate = DateTime.MinValue;

            try
            {
                // Check if the source code was supplied
                if (string.IsNullOrEmpty(catalogSourceCodeItemsRequest.sourceCode))
                {
                    // The helper is initialised from the request before each error is appended, so
                    // the error response echoes that request.
                    this.getItemsBySourceCodeHelper.Initialize(catalogSourceCodeItemsRequest);
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add("RequiredFieldName", "SourceCode");
                    this.getItemsBySourceCodeHelper.AppendError(ErrorFields.MISSING_REQUIRED_FIELD, parameters);
                    response = this.getItemsBySourceCodeHelper.Response;
                    isValid = false;
                    return;
                }

                // Cleared so that the caller sees null when validation passes.
                response = null;

                // Check if only the end date was supplied
                if (string.IsNullOrEmpty(catalogSourceCodeItemsRequest.startDate) && !string.IsNullOrEmpty(catalogSourceCodeItemsRequest.endDate))
                {
                    this.getItemsBySourceCodeHelper.Initialize(catalogSourceCodeItemsRequest);
                    this.getItemsBySourceCodeHelper.AppendError(ErrorFields.INVALID_REQUEST, new Dictionary<string, string>());
                    response = this.getItemsBySourceCodeHelper.Response;
                    isValid = false;
                    return;
                }

                // Validate Start Date
                if (!string.IsNullOrEmpty(catalogSourceCodeItemsRequest.startDate))
                {
                    // Parsing uses the current culture, so the accepted date formats depend on the
                    // host's settings.
                    if (!DateTime.TryParse(catalogSourceCodeItemsRequest.startDate, out startDate))
                    {
                        this.getItemsBySourceCodeHelper.Initialize(catalogSourceCodeItemsRequest);
                        var parameters = new Dictionary<string, string>();
                        parameters.Add("RequiredFieldName", "StartDate");
                        this.getItemsBySourceCodeHelper.AppendError(ErrorFields.INVALID_DATE_FORMAT, parameters);
                        response = this.getItemsBySourceCodeHelper.Response;
                        isValid = false;
                        return;
                    }

                    // The parsed date is written back in current culture format. The range check
                    // below and the supplier call both use this rewritten text.
                    catalogSourceCodeItemsRequest.startDate = startDate.ToString();
                }

                // Validate End Date
                if (!string.IsNullOrEmpty(catalogSourceCodeItemsRequest.endDate))
                {
                    if (!DateTime.TryParse(catalogSourceCodeItemsRequest.endDate, out endDate))
                    {
                        this.getItemsBySourceCodeHelper.Initialize(catalogSourceCodeItemsRequest);
                        var parameters = new Dictionary<string, string>();
                        parameters.Add("RequiredFieldName", "EndDate");
                        this.getItemsBySourceCodeHelper.AppendError(ErrorFields.INVALID_DATE_FORMAT, parameters);
                        response = this.getItemsBySourceCodeHelper.Response;
                        isValid = false;
                        return;
                    }

                    // Normalised in the same way as the start date.
                    catalogSourceCodeItemsRequest.endDate = endDate.ToString();
                }

                // Equal dates pass. Only a start date later than the end date is rejected, for
                // example start 2/1 with end 1/1.
                if (!string.IsNullOrEmpty(catalogSourceCodeItemsRequest.startDate) && !string.IsNullOrEmpty(catalogSourceCodeItemsRequest.endDate)
                    && DateTime.Parse(catalogSourceCodeItemsRequest.startDate) > DateTime.Parse(catalogSourceCodeItemsRequest.endDate))
                {
                    this.getItemsBySourceCodeHelper.Initialize(catalogSourceCodeItemsRequest);
                    this.getItemsBySourceCodeHelper.AppendError(ErrorFields.INVALID_DATES, new Dictionary<string, string>());
                    response = this.getItemsBySourceCodeHelper.Response;
                    isValid = false;
                    return;
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// This method will initialize all the services that were passed into the request.
        /// </summary>
        /// <param name="client">catalog service object</param>
        /// <returns>returns the success of the initialization of the services</returns>
        private bool InitialiseCatalogService(out ItemServiceClient client)
        {
            // Returns false and a null client when construction fails, for example when the
            // endpoint configuration cannot be loaded. The failure is logged, not thrown.
            bool retVal = false;
            try
            {
                // This is the place where you create a SOAP object and pass in the web reference Client Object.
                client = new ItemServiceClient();
                retVal = true;
            }
            catch (Exception ex)
            {
                client = null;
                EventServiceHelper.MakeLogEntry("ProcessingError", this.marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Severity.Critical);
            }

            return retVal;
        }
        /// <summary>
        /// This method will process the request that was passed to the CatalogRequest service
        /// </summary>
        /// <param name="request">catalog request search options</param>
        /// <returns>resulting catalog search information</returns>
        private CatalogSourceItemSearchResult ProcessCatalogRequest(CatalogSourceItemSearchOptions request)
        {
            // Calls the supplier and maps its reply. Supplier faults are turned into TIMEOUT or
            // SUBSYTEM_EXCEPTION responses. A client that cannot be created, a null reply or any
            // other error is thrown to the caller. The client is closed on every path.
            ItemServiceClient svc = null;
            CatalogSourceItemSearchResult response = null;
            
            try
            {
                // Replaced by the helper's response when the supplier reply is mapped.
                response = new CatalogSourceItemSearchResult();

                // Cleared so that a failed call does not report the reply of an earlier request,
                // and its error goes into a response initialised from this request.
                this.extResponse = null;
                this.getItemsBySourceCodeHelper.Initialize(request);

                // This method will initilize all of the services
                if (this.InitialiseCatalogService(out svc))
                {
                    // A start date selects the incremental supplier operation. Without one, the
                    // full catalog for the source code is requested.
                    if (!string.IsNullOrEmpty(request.startDate))
                    {
                        if (string.IsNullOrEmpty(request.endDate))
                        {
                            // An open-ended range runs up to the current local time, written as
                            // current culture text.
                            request.endDate = DateTime.Now.ToString();
                        }

                        // The provider event is created and written before the call, so a hang or
                        // timeout still leaves a record.
                        this.InitializeProviderEvent(this.marsEvent, "getItemsBySourceAndLastUpdate");

                        EventServiceHelper.MakeLogEntry("Sending request to External Catalog Service", this.providerEvent, AppDomain.CurrentDomain.FriendlyName, request, Severity.Information);

                        // Set again right before the call so the recorded duration covers only the
                        // supplier round trip.
                        this.providerEvent.StartDateTime = DateTime.Now;

                        try
                        {
                            // Call to Supplier method
                            this.extResponse = svc.getItemsBySourceAndLastUpdate(request.sourceCode, request.startDate, request.endDate);
                            // The event is closed before the reply is logged. The supplier error
                            // code is copied onto it at that point.
                            this.UpdateProviderEvent(Mode.Success);

                            EventServiceHelper.MakeLogEntry("Recieved response from External Catalog Service", this.providerEvent, AppDomain.CurrentDomain.FriendlyName, this.extResponse, Severity.Information);
                        }
                        catch (System.Exception ex1)
                        {
                            this.UpdateProviderEvent(Mode.Failure);

                            // A timeout is recognised only by its message text, compared after
                            // trimming and lower-casing. Any other fault is reported as a
                            // subsystem exception.
                            if (ex1.Message != null && ex1.Message.Trim().ToLower().Equals("the operation has timed out"))
                            {
                                this.getItemsBySourceCodeHelper.AppendError(ErrorFields.TIMEOUT, new Dictionary<string, string>());

                                EventServiceHelper.MakeLogEntry("ProcessingError", this.providerEvent, ex1, AppDomain.CurrentDomain.FriendlyName, Severity.Critical);

                                return this.getItemsBySourceCodeHelper.Response;
                            }

                            this.getItemsBySourceCodeHelper.AppendError(ErrorFields.SUBSYTEM_EXCEPTION, new Dictionary<string, string>());

                            EventServiceHelper.MakeLogEntry("ProcessingError", this.providerEvent, ex1, AppDomain.CurrentDomain.FriendlyName, Severity.Critical);
                            return this.getItemsBySourceCodeHelper.Response;
                        }
                    }
                    else
                    {
                        this.InitializeProviderEvent(this.marsEvent, "getItemsBySourceCode");

                        EventServiceHelper.MakeLogEntry("Sending request to External Catalog Service", this.providerEvent, AppDomain.CurrentDomain.FriendlyName, request, Severity.Information);

                        this.providerEvent.StartDateTime = DateTime.Now;

                        try
                        {
                            // Call to Supplier method
                            this.extResponse = svc.getItemsBySourceCode(request.sourceCode);
                            this.UpdateProviderEvent(Mode.Success);

                            EventServiceHelper.MakeLogEntry("Recieved response from External Catalog Service", this.providerEvent, AppDomain.CurrentDomain.FriendlyName, this.extResponse, Severity.Information);
                        }
                        catch (System.Exception ex1)
                        {
                            this.UpdateProviderEvent(Mode.Failure);

                            if (ex1.Message != null && ex1.Message.Trim().ToLower().Equals("the operation has timed out"))
                            {
                                this.getItemsBySourceCodeHelper.AppendError(ErrorFields.TIMEOUT, new Dictionary<string, string>());

                                EventServiceHelper.MakeLogEntry("ProcessingError", this.providerEvent, ex1, AppDomain.CurrentDomain.FriendlyName, Severity.Critical);

                                return this.getItemsBySourceCodeHelper.Response;
                            }

                            this.getItemsBySourceCodeHelper.AppendError(ErrorFields.SUBSYTEM_EXCEPTION, new Dictionary<string, string>());

                            EventServiceHelper.MakeLogEntry("ProcessingError", this.providerEvent, ex1, AppDomain.CurrentDomain.FriendlyName, Severity.Critical);
                            return this.getItemsBySourceCodeHelper.Response;
                        }
                    }

                    // A null reply from a call that did not throw is treated as a processing
                    // error, not as an empty catalog.
                    if (this.extResponse != null)
                    {
                        this.BuildCatalogSourceCodeItemsResponse(this.extResponse, request, ref response);
                    }
                    else
                    {
                        EventServiceHelper.MakeLogEntry("ProcessCatalogRequest", this.providerEvent, AppDomain.CurrentDomain.FriendlyName, "External response is null", Severity.Information);

                        throw new Exception("External response is null.");
                    }
                }
                else
                {
                    throw new Exception("The supplier client could not be created.");
                }
            }
            catch (Exception ex)
            {
                EventServiceHelper.MakeLogEntry("ProcessCatalogRequest", this.providerEvent, AppDomain.CurrentDomain.FriendlyName, ex, Severity.Critical);
                throw;
            }
            finally
            {
                if (svc != null)
                {
                    try
                    {
                        svc.Close();
                    }
                    catch
                    {
                        // A faulted channel cannot be closed, only aborted.
                        svc.Abort();
                    }
                }
            }

            return response;
        }
        /// <summary>
        /// This method will build the catalog response array based on the response from the external catalog service.
        /// </summary>
        /// <param name="extResponse">response from the external Catalog Response Handler</param>
        /// <param name="request">the request from the caller for which to build the Catalog Response Handler off.</param>
        /// <param name="response">the catalog response that is built by this method.</param>
        private void BuildCatalogSourceCodeItemsResponse(feedCatalog extResponse, CatalogSourceItemSearchOptions request, ref CatalogSourceItemSearchResult response)
        {
            // errorCode and number are scratch targets reused by many TryParse calls. Each call
            // overwrites them, and errorCode is reused for the supplier status after the loop.
            int errorCode = 0;
            int number = 0;
            float estimatedShipping;
            float fairMarketValue;
            float msrp;
            float realisticRetail;
            float recommendedSell;
            try
            {
                // Reinitialises the shared helper from this request, so any error appended earlier
                // does not leak into this response.
                if (this.getItemsBySourceCodeHelper.Response != null)
                {
                    this.getItemsBySourceCodeHelper.Initialize(request);
                    response = this.getItemsBySourceCodeHelper.Response;
                }

                // The result always holds exactly one CatalogFeed. That feed is empty when the
                // supplier returns no items.
                response.catalogFeed = new Collection<CatalogFeed>();

                CatalogFeed catalogFeedOutput = new CatalogFeed();

                catalogFeedOutput.itemFeed = new Collection<ItemFeed>();

                if (extResponse.items != null && extResponse.items.Length > 0)
                {
                    foreach (var itm in extResponse.items)
                    {
                        // Null entries in the supplier array are skipped silently.
                        if (itm != null)
                        {
                            ItemFeed itemFeedOutput = new ItemFeed();

                            itemFeedOutput.brand = itm.brand;
                            itemFeedOutput.brandDescription = itm.brandDescription;
                            itemFeedOutput.brandTerms = itm.brandTerms;
                            itemFeedOutput.categoryOne = itm.categoryOne;
                            itemFeedOutput.categoryThree = itm.categoryThree;
                            itemFeedOutput.categoryTwo = itm.categoryTwo;
                            itemFeedOutput.countryOfOrigin = itm.countryOfOrigin;
                            itemFeedOutput.customizationRequiredFlag = itm.customizationRequiredFlag;
                            // The supplier sends amounts as text. Text that is not numeric becomes
                            // null rather than zero, and the same applies to the other float
                            // fields.
                            itemFeedOutput.estimatedShipping = float.TryParse(itm.estimatedShipping, out estimatedShipping) ? estimatedShipping : (float?)null;
                            itemFeedOutput.estimatedShippingDays = itm.estimatedShippingDays;
                            itemFeedOutput.modelNumber = itm.modelNumber;
                            itemFeedOutput.fairMarketValue = float.TryParse(itm.fairMarketValue, out fairMarketValue) ? fairMarketValue : (float?)null;
                            itemFeedOutput.giftWrapAvailable = itm.giftWrapAvailable;
                            itemFeedOutput.itemBulletedFeatures = itm.itemBulletedFeatures;
                            itemFeedOutput.itemDescription = itm.description;
                            itemFeedOutput.itemLength = itm.itemLength;
                            itemFeedOutput.itemWidth = itm.itemWidth;
                            itemFeedOutput.itemHeight = itm.itemHeight;
                            itemFeedOutput.itemDimensions = itm.itemDimensions;
                            itemFeedOutput.itemFeatures = itm.features;
                            itemFeedOutput.itemKeywords = itm.keywords;
                            itemFeedOutput.itemMSRP = float.TryParse(itm.msrp, out msrp) ? msrp : (float?)null;
                            itemFeedOutput.itemNumber = itm.baseItemNumber;
                            itemFeedOutput.itemNumberInv = itm.invItemNumber;
                            itemFeedOutput.itemType = itm.itemType;
                            itemFeedOutput.itemWarranty = itm.itemWarranty;
                            itemFeedOutput.itemWeight = itm.itemWeight;
                            itemFeedOutput.mandatoryShipMethod = itm.mandatoryShipMethod;
                            // Quantity and stock date are left empty at item level. They are
                            // carried per attribute below.
                            itemFeedOutput.onHandQuantity = null;
                            itemFeedOutput.priceProtectionLevel = itm.priceProtectionLevel;
                            itemFeedOutput.realisticRetail = float.TryParse(itm.realisticRetail, out realisticRetail) ? realisticRetail : (float?)null;
                            itemFeedOutput.recommendedSell = float.TryParse(itm.recommendedSell, out recommendedSell) ? recommendedSell : (float?)null;
                            itemFeedOutput.rushDeliveryFlag = itm.twoDayDelivery;
                            itemFeedOutput.stockExpectedDate = null;
                            itemFeedOutput.subBrand = itm.subBrand;

                            string itemImageData = string.Empty;
                            string detailedImage = string.Empty;
                            string thumbNailImageData = string.Empty;
                            string thumbNailImage = string.Empty;

                            // Check if Image URL provided is just the file name
                            if (!PHQServices.Utilities.GetItemsBySourceCodeHelper.IsURL(itm.itemDetailImage))
                            {
                                itemImageData = PHQServices.Utilities.GetItemsBySourceCodeHelper.ParseOutImageSpecs(itm.itemDetailImage, this.imageDimensions, "ProductDetail");
                                detailedImage = this.imageURL + itemImageData;
                            }
                            else
                            {
                                detailedImage = itm.itemDetailImage;
                            }

                            itemFeedOutput.productDetailImage = detailedImage;

                            // Check if Thumbnail URL provided is just the file name
                            if (!PHQServices.Utilities.GetItemsBySourceCodeHelper.IsURL(itm.thumbnailImage))
                            {
                                thumbNailImageData = PHQServices.Utilities.GetItemsBySourceCodeHelper.ParseOutImageSpecs(itm.thumbnailImage, this.imageDimensions, "Thumbnail");
                                thumbNailImage = this.imageURL + thumbNailImageData;
                            }
                            else
                            {
                                thumbNailImage = itm.thumbnailImage;
                            }

                            itemFeedOutput.thumbNailImage = thumbNailImage;

                            // itemFeedAttribute stays null, not empty, when the supplier sends no
                            // attributes.
                            if (itm.attributes != null && itm.attributes.Length > 0)
                            {
                                itemFeedOutput.itemFeedAttribute = new Collection<ItemFeedAttribute>();

                                foreach (feedItemAttribute itemAttr in itm.attributes)
                                {
                                    ItemFeedAttribute attributeOutput = new ItemFeedAttribute();
                                    attributeOutput.addedToCatalogDate = itemAttr.addedToCatalogDate;
                                    attributeOutput.catalogCode = itemAttr.catalogCode;
                                    attributeOutput.catalogItemNumber = itemAttr.catalogItemNumber;
                                    attributeOutput.catalogItemStatus = itemAttr.catalogItemStatus;
                                    // Direct casts from the supplier's numeric fields. These are
                                    // not parsed, so they never become null here.
                                    attributeOutput.deliveredSellAmount = (float)(itemAttr.deliveredSellAmount);
                                    // Each parse overwrites number, so a failed parse yields null
                                    // and never the previous value.
                                    attributeOutput.expectedQuantity = int.TryParse(itemAttr.expectedQty, out number) ? number : (int?)null;
                                    attributeOutput.dropShipLeadTime = int.TryParse(itemAttr.dropShipLeadTime, out number) ? number : (int?)null;
                                    attributeOutput.nonShipLeadTime = int.TryParse(itemAttr.nonShipLeadTime, out number) ? number : (int?)null;

                                    // temporarily set to null, will be set in the supplier service
                                    attributeOutput.feedBOMComp = new FeedBOMComp
                                        {
                                            itemSKU = null,

                                            itemDescription = null,

                                            componentDetails = null,

                                            itemSeq = null,

                                            quantity = null,

                                            dateEffectivityTo = null
                                        };

                                    if (itemAttr.abbreviationMapping != null && itemAttr.abbreviationMapping.Length > 0)
                                    {
                                        attributeOutput.itemFeedAttributeAbbreviation = new Collection<ItemFeedAttributeAbbreviation>();

                                        foreach (feedItemAttributeAbbreviation abbr in itemAttr.abbreviationMapping)
                                        {
                                            var itemFeedAttributeAbbreviationOutput = new ItemFeedAttributeAbbreviation();
                                            itemFeedAttributeAbbreviationOutput.abbreviation = abbr.abbreviation;
                                            itemFeedAttributeAbbreviationOutput.attributeType = abbr.attributeType;
                                            itemFeedAttributeAbbreviationOutput.attributeTypeCode = abbr.attributeTypeCode;
                                            itemFeedAttributeAbbreviationOutput.attributeTypeDisplayText = abbr.attributeTypeDisplayText;
                                            itemFeedAttributeAbbreviationOutput.description = abbr.description;
                                            // A sequence that is not numeric becomes null.
                                            itemFeedAttributeAbbreviationOutput.sequence = int.TryParse(abbr.sequence, out errorCode) ? errorCode : (int?)null;

                                            attributeOutput.itemFeedAttributeAbbreviation.Add(itemFeedAttributeAbbreviationOutput);
                                        }
                                    }

                                    if (itemAttr.fees != null && itemAttr.fees.Length > 0)
                                    {
                                        attributeOutput.itemFeedFeeInformation = new Collection<ItemFeedFeeInformation>();

                                        foreach (feedItemFeeInformation fee in itemAttr.fees)
                                        {
                                            // Fees with a null code, or whose upper-cased code
                                            // equals the configured redemption fee code, are left
                                            // out of the output. An empty configured code excludes
                                            // nothing because the supplier code is non-null at
                                            // this point.
                                            if (fee.billableComponentCode != null && fee.billableComponentCode.ToUpper() != this.redemptionFeeBillableCompCode)
                                            {

                                                var itemFeedFeeInformationOutput = new ItemFeedFeeInformation();

                                                itemFeedFeeInformationOutput.billableComponentCode = fee.billableComponentCode;
                                                itemFeedFeeInformationOutput.catalogCode = fee.catalogCode;
                                                itemFeedFeeInformationOutput.catalogItemNumber = fee.catalogItemNumber;
                                                itemFeedFeeInformationOutput.componentTypeCode = fee.componentTypeCode;
                                                itemFeedFeeInformationOutput.costingCategory = fee.costingCategory;
                                                itemFeedFeeInformationOutput.defaultShipMethod = fee.defaultShipMethod;
                                                itemFeedFeeInformationOutput.paxClientFlag = fee.paxClientFlag;
                                                itemFeedFeeInformationOutput.priceListCode = fee.priceListCode;
                                                itemFeedFeeInformationOutput.pricingCode = fee.pricingCode;
                                                // Only whole numbers survive. A decimal amount such
                                                // as "12.50" fails int.TryParse and becomes null.
                                                itemFeedFeeInformationOutput.fixedAmount = int.TryParse(fee.fixedAmt, out errorCode) ? errorCode : (int?)null;
                                                itemFeedFeeInformationOutput.refundableFlag = IsTrue(fee.refundableFlag);
                                                itemFeedFeeInformationOutput.taxableFlag = IsTrue(fee.taxableFlag);

                                                attributeOutput.itemFeedFeeInformation.Add(itemFeedFeeInformationOutput);
                                            }

                                            //If delivered sell override is true then take the delivered sell amount
                                            //from the fee's alternate value

                                            if (this.overrideDeliveredSell && fee.billableComponentCode != null && fee.billableComponentCode.ToUpper() == this.deliveredSellBillableCompCode)
                                            {
                                                // A missing alternate value yields 0. Text that is
                                                // not numeric makes float.Parse throw, and the whole
                                                // request is then reported as a processing failure.
                                                attributeOutput.deliveredSellAmount = float.Parse(fee.alternateValue ?? "0");
                                            }
                                        }
                                    }

                                    attributeOutput.itemSellAmount = (float)(itemAttr.itemSellAmount);
                                    attributeOutput.itemSKU = itemAttr.mmItemNumber;
                                    attributeOutput.itemStatus = itemAttr.itemStatus;
                                    attributeOutput.lastUpdatedDate = itemAttr.lastUpdatedDate;
                                    // Parsed before the overrides below, which depend on the
                                    // numeric value.
                                    attributeOutput.onHandQuantity = int.TryParse(itemAttr.onHandQty, out number) ? number : (int?)null;
                                    attributeOutput.onhandStatus = itemAttr.onhandStatus;

                                    // apply overrides
                                    if (this.overrideDropShipQty && itemAttr.onhandStatus != null && itemAttr.onhandStatus.ToUpper() == "DROPSHIP")
                                    {
                                        // Change DropShip Item status if OverrideDropShipItemStatus is not empty 
                                        if (!string.IsNullOrWhiteSpace(this.overrideDropShipItemStatus))
                                        {
                                            attributeOutput.itemStatus = this.overrideDropShipItemStatus;
                                        }

                                        // Change DropShip On hand status if OverrideDropShipOnHandStatus is not empty 
                                        if (!string.IsNullOrWhiteSpace(this.overrideDropShipOnHandStatus))
                                        {
                                            attributeOutput.onhandStatus = this.overrideDropShipOnHandStatus;
                                        }

                                        // Apply replacement quantity to DropShip items if its initial quantity is 0
                                        if (attributeOutput.onHandQuantity == 0)
                                        {
                                            attributeOutput.onHandQuantity = this.dropShipQty;
                                        }
                                    }

                                    // When the redemption fee override is on, the amount is sent
                                    // as null, not zero.
                                    attributeOutput.redemptionFeeAmount = this.overrideRedemptionFee ? (float?)null : Convert.ToSingle(itemAttr.redemptionFeeAmount);
                                    attributeOutput.salesTaxAmount = (float)(itemAttr.salesTaxAmount);
                                    attributeOutput.salesTaxCostCategory = itemAttr.salesTaxCostCategory;
                                    attributeOutput.shippingAmount = (float)(itemAttr.shippingAmount);
                                    attributeOutput.shippingCostCategory = itemAttr.shippingCostCategory;
                                    attributeOutput.stockExpectedDate = itemAttr.stockExpectedDate;

                                    itemFeedOutput.itemFeedAttribute.Add(attributeOutput);
                                }
                            }

                            catalogFeedOutput.itemFeed.Add(itemFeedOutput);
                        }
                    }
                }

                response.catalogFeed.Add(catalogFeedOutput);

                // Set StatusCode to external status code and StatusMessage to external message (This will be further used by Data service)
                if (int.TryParse(extResponse.errorCode, out errorCode) && errorCode != 0)
                {
                    // This writes into the status of the helper response initialised above.
                    response.status.StatusCode = errorCode;
                    response.status.StatusMessage = extResponse.errorInformation;
                }
                else
                {
                    response.status = this.PopulateStatus(ErrorFields.SUCCESS, null, true);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Only "Y" counts as true, ignoring case and surrounding whitespace. "Yes", "1" and null
        /// are all false.
        /// </summary>
        private static bool IsTrue(string value)
        {
            try
            {
                // if this value was null then return false
                if (value == null)
                {
                    return false;
                }

                // remove leading and trailing whitespace
                value = value.Trim();

                // only Y is treated as true
                value = value.ToLower();

                if (value == "y")
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// This method will initialize the provider des service that this service uses
        /// </summary>
        /// <param name="parentEvent">The parent event, which will be event passed into the MARS service</param>
        /// <param name="operationName">This is the name of the operation that is calling the provider, used in logging purposes</param>
        private void InitializeProviderEvent(IEvent parentEvent, string operationName)
        {
            try
            {
                string serviceCode = "PHQ";

                // The service code becomes "PHQ." plus the operation name, for example
                // "PHQ.getItemsBySourceCode". The client name is taken from the platform event.
                this.providerEvent = this.InitializeEvent(serviceCode + "." + operationName, this.marsEvent.ClientName, parentEvent);
                MMSEvent providerMmsEvent = this.providerEvent as MMSEvent;

                /*
                 * The event information is sent prior to making to the provider call because the Provider might possibly time out.
                 * In such a case, we will not lose event record information 
                 */
                EventServiceHelper.CreateEvent(providerMmsEvent);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// This method will initialize a event
        /// </summary>
        /// <param name="serviceCode">service code that this event is for</param>
        /// <param name="clientName">the client that is requesting this event</param>
        /// <param name="parentEvent">The event that is the parent event for this event.</param>
        /// <returns>The initialilzed event object</returns>
        private IEvent InitializeEvent(string serviceCode, string clientName, IEvent parentEvent)
        {
            IEvent evt = null;
            try
            {
                // A new event with a fresh id and the Mode New. It shares the parent's transaction
                // id so the provider call can be traced under the platform request.
                evt = new MMSEvent();
                evt.ParentEvent = parentEvent as MMSEvent;
                evt.EventID = Guid.NewGuid();
                evt.TransactionID = parentEvent.TransactionID;
                evt.ServiceID = EventServiceHelper.GetServiceIdFromServiceCode(serviceCode);
                evt.ClientName = clientName;
                evt.StartDateTime = DateTime.Now;
                evt.Mode = Mode.New;
            }
            catch
            {
                throw;
            }

            return evt;
        }
        /// <summary>
        /// This method will update the provider event
        /// </summary>
        /// <param name="mode">the mode to set the event to</param>
        private void UpdateProviderEvent(Mode mode)
        {
            try
            {
                // CreateEvent is called a second time with the same event id, so the record
                // written before the call is completed with its end time, mode and status.
                this.providerEvent.EndDateTime = DateTime.Now;
                this.providerEvent.Mode = mode;
                if (this.extResponse != null && this.extResponse.errorCode != null)
                {
                    this.providerEvent.StatusCode = this.extResponse.errorCode;
                }

                MMSEvent providerMmsEvent = this.providerEvent as MMSEvent;

                /*
                 * The provider event information is logged upfront as well as updated here, 
                 * so that the event information is not lost on a fault or timeout
                 */
                EventServiceHelper.CreateEvent(providerMmsEvent);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// This method will create a service status with the passed error data and return it.
        /// </summary>
        /// <param name="errorMessage">the error message / enumeration for which to create error Response</param>
        /// <param name="parameters">parameters</param>
        /// <param name="populateDetailedMessage">populate Detailed Message</param>
        /// <returns>Service Status</returns>
        private ServiceStatus PopulateStatus(string errorMessage, Dictionary<string, string> parameters, bool populateDetailedMessage)
        {
            // Builds a ServiceStatus from a fault definition in the form "code|detail|status
            // message". A definition with fewer than three parts makes the indexing below throw.
            int number = 0;
            ServiceStatus status = null;
            try
            {
                status = new ServiceStatus();
                status.DetailedMessage = new Collection<string>();

                string message = null;

                // Check out the ErrorFields class. All the outbound errors have a Fault Code that end with '|'. We are pulling out the Fault Code from the error message.
                string[] errorPropertyParts = errorMessage.Split('|');

                // Check if errorPropertyParts' array has something to ensure that we are not having a array index out of bounds exception.
                if (errorPropertyParts.Length > 0)
                {
                    // Set status code
                    status.StatusCode = int.TryParse(errorPropertyParts[0], out number) ? number : 0;

                    // Check if Detailed Message needs to be filled in
                    if (populateDetailedMessage)
                    {
                        // The second part of the error message is the Detailed Message
                        message = errorPropertyParts[1];

                        // Check if there are any replacement fields in the Detailed Message that need replacement
                        if (parameters != null)
                        {
                            // Loop thorugh the replacement values and replace the fields in the Detailed Message
                            foreach (KeyValuePair<string, string> param in parameters)
                            {
                                // Each key's placeholder is replaced with its braces. For example,
                                // "Missing {RequiredFieldName}" with RequiredFieldName=SourceCode
                                // becomes "Missing SourceCode".
                                message = message.Replace(string.Format("{{{0}}}", param.Key), param.Value);
                            }
                        }

                        status.DetailedMessage.Add(message);
                    }

                    // The third part of the error message is the Status Message
                    status.StatusMessage = errorPropertyParts[2];
                }
            }
            catch
            {
                throw;
            }

            return status;
        }

        /// <summary>
        /// This method will return the proper error code based on the error message passed.
        /// </summary>
        /// <param name="errorMessage">the error message / enumeration for which to get the actual numerical service status error code responded with.</param>
        /// <returns>The Error Code</returns>
        private long GetStatusCodeFromErrorMessage(string errorMessage)
        {
            // Returns 0 for a blank definition or a non-numeric prefix, since TryParse writes 0 on
            // failure.
            long errorCode = default(long);
            try
            {
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    string[] errorPropertyParts = errorMessage.Split('|');

                    if (errorPropertyParts.Length > 0)
                    {
                        long.TryParse(errorPropertyParts[0], out errorCode);
                    }
                }
            }
            catch
            {
                throw;
            }

            return errorCode;
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Destructor
        /// </summary>
        ~PHQCatalogService()
        {
            // The finalizer only sets the flag, because this class holds no unmanaged resources.
            this.Dispose(false);
        }

        /// <summary>
        /// Implements the cleanup
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This method will let the system perform commom clean up tasks.
        /// </summary>
        /// <param name="disposeManagedResources">A flag which determines whether managed resources needs to be disposed or not.</param>
        protected virtual void Dispose(bool disposeManagedResources)
        {
            // Dispose only marks the instance. Repeated calls have no further effect.
            if (!this.disposed)
            {
                this.disposed = true;
            }
        }
        #endregion

        /// <summary>
        /// This method will pass in an array of catalog items and return a collection of catalog item statuses
        /// </summary>
        /// <param name="searchOptions">the Item Inventory Status Search Options Request</param>
        /// <returns>the results of the data processing</returns>
        private ItemInventoryStatusSearchResult GetItemInventoryStatuses(
            ItemInventoryStatusSearchOptions searchOptions, 
            ApplicationData appData,
            IEvent iEvent)
        {
            // Inventory status lookup is not offered by this adapter. It always answers with the
            // NOT_IMPLEMENTED status and never calls the supplier.
            ItemInventoryStatusSearchResult returnValue = null;

            try
            {
                // Set so that the log entry below is attached to the caller's event.
                this.marsEvent = iEvent;

                returnValue = new ItemInventoryStatusSearchResult();

                returnValue.status = this.PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);

                EventServiceHelper.MakeLogEntry("ItemInventoryStatusesResponse", this.marsEvent, AppDomain.CurrentDomain.FriendlyName, returnValue, Severity.Information);
            }
            catch
            {
                throw;
            }
            
            return returnValue;
        }
    }
}
