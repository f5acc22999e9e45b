// Stand-in for the host platform's catalog entities: only the members PHQServices uses.
using System.Collections.ObjectModel;

namespace Obvifen.MMS.Entities.Catalog
{
    public class CatalogSourceItemSearchOptions
    {
        public string sourceCode, startDate, endDate;
    }

    public class CatalogSourceItemSearchResult
    {
        public string sourceCode, startDate, endDate;
        public Obvifen.MMS.Entities.Core.ServiceStatus status;
        public Collection<CatalogFeed> catalogFeed;
    }

    public class ItemInventoryStatusSearchOptions
    {
    }

    public class ItemInventoryStatusSearchResult
    {
        public Obvifen.MMS.Entities.Core.ServiceStatus status;
    }

    public class CatalogFeed
    {
        public Collection<ItemFeed> itemFeed;
    }

    public class ItemFeed
    {
        public string brand, brandDescription, brandTerms, categoryOne, categoryTwo, categoryThree, countryOfOrigin,
            customizationRequiredFlag, estimatedShippingDays, modelNumber, giftWrapAvailable, itemBulletedFeatures,
            itemDescription, itemLength, itemWidth, itemHeight, itemDimensions, itemFeatures, itemKeywords, itemNumber,
            itemNumberInv, itemType, itemWarranty, itemWeight, mandatoryShipMethod, priceProtectionLevel, rushDeliveryFlag,
            stockExpectedDate, subBrand, productDetailImage, thumbNailImage;
        public float? estimatedShipping, fairMarketValue, itemMSRP, realisticRetail, recommendedSell;
        public int? onHandQuantity;
        public Collection<ItemFeedAttribute> itemFeedAttribute;
    }

    public class ItemFeedAttribute
    {
        public string addedToCatalogDate, catalogCode, catalogItemNumber, catalogItemStatus, itemSKU, itemStatus,
            lastUpdatedDate, onhandStatus, salesTaxCostCategory, shippingCostCategory, stockExpectedDate;
        public float? deliveredSellAmount, itemSellAmount, redemptionFeeAmount, salesTaxAmount, shippingAmount;
        public int? expectedQuantity, dropShipLeadTime, nonShipLeadTime, onHandQuantity;
        public FeedBOMComp feedBOMComp;
        public Collection<ItemFeedAttributeAbbreviation> itemFeedAttributeAbbreviation;
        public Collection<ItemFeedFeeInformation> itemFeedFeeInformation;
    }

    public class FeedBOMComp
    {
        public string itemSKU, itemDescription, componentDetails, dateEffectivityTo;
        public int? itemSeq, quantity;
    }

    public class ItemFeedAttributeAbbreviation
    {
        public string abbreviation, attributeType, attributeTypeCode, attributeTypeDisplayText, description;
        public int? sequence;
    }

    public class ItemFeedFeeInformation
    {
        public string billableComponentCode, catalogCode, catalogItemNumber, componentTypeCode, costingCategory,
            defaultShipMethod, paxClientFlag, priceListCode, pricingCode;
        public int? fixedAmount;
        public bool refundableFlag, taxableFlag;
    }
}
