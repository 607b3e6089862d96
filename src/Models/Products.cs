/*
 * Maps the catalogue product JSON, with its nested custom attributes, gallery entries, tier prices
 * and stock data. The shop sends the fields that carry JsonProperty; DataServiceAPI.Fill derives
 * the plain fields after deserialization. Fill rewrites every derived field apart from quantity
 * and HasItemInStock, and ReadyToShow then sets HasItemInStock for list results only, so a
 * ProductCart read by sku keeps that flag false.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CalmeTo.Models
{
    /// <summary>
    /// A catalogue product as the shop sends it, plus the fields DataServiceAPI computes for the
    /// lists (image url, special price, tax class, stock, tier message).
    /// </summary>
    public class Products
    {
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("sku")]
        public string sku { get; set; }
        [JsonProperty("name")]
        public string name { get; set; }
        [JsonProperty("price")]
        public decimal price { get; set; }
        [JsonProperty("status")]
        public int status { get; set; }
        [JsonProperty("custom_attributes")]
        public List<CustomAttribute> custom_attributes { get; set; }
        [JsonProperty("media_gallery_entries")]
        public List<MediaGalleryEntry> media_gallery_entries { get; set; }
        [JsonProperty("tier_prices")]
        public List<TierPrice> tier_prices { get; set; }
        [JsonProperty("extension_attributes")]
        public ProductExtension extension_attributes { get; set; }

        /// <summary>
        /// Fill sets fullImage from the last gallery entry, or to "empty_item.png" when there is
        /// none or its file is empty, and copies it into ItemImage.
        /// </summary>
        public string fullImage { get; set; }
        public string ItemImage { get; set; }
        /// <summary>
        /// Trimmed by Fill, which drops the last five characters of the raw value; it stays "" when
        /// the attribute is absent.
        /// </summary>
        public string specialPrice { get; set; }
        public string specialfromdate { get; set; }
        public string specialtodate { get; set; }
        public string featured { get; set; }
        public string taxclassid { get; set; }
        /// <summary>
        /// When the attribute value is a JSON object, this holds that object's JSON text rather
        /// than a single word.
        /// </summary>
        public string quantityandstockstatus { get; set; }
        /// <summary>
        /// The special price while its dates hold now, else "".
        /// </summary>
        public string HasSpecialPrice { get; set; }
        /// <summary>
        /// Fill sets this from CommonFunctions.GetHideSpecialPrice, which uses the special price
        /// and its from and to dates.
        /// </summary>
        public bool HideItemPrice { get; set; }
        public bool HasItemInStock { get; set; }
        /// <summary>
        /// These four tier fields describe only the last entry of tier_prices and are all "" when
        /// the product has no tiers.
        /// </summary>
        public string tier_qty { get; set; }
        public string tier_value { get; set; }
        public string tier_percentage_value { get; set; }
        public string tier_message { get; set; }
        /// <summary>
        /// Neither Fill nor ReadyToShow sets this, so it stays 0 unless other code assigns it.
        /// </summary>
        public decimal quantity { get; set; }
    }

    /// <summary>
    /// One product read by sku, for the cart.
    /// </summary>
    public class ProductCart : Products
    {
    }

    public class ProductList
    {
        public List<Products> items { get; set; }
        /// <summary>
        /// GetCategoryItemAsync_Newedition stores this in
        /// Application.Current.Properties["Product_total_count"].
        /// </summary>
        public int total_count { get; set; }
    }

    /// <summary>
    /// value is a string or, for some codes (quantity_and_stock_status), an object.
    /// </summary>
    public class CustomAttribute
    {
        public string attribute_code { get; set; }
        public object value { get; set; }
    }

    public class MediaGalleryEntry
    {
        /// <summary>
        /// Appended directly after MediaAddress + "catalog/product", so a file of "/a/b/x.jpg"
        /// gives ".../catalog/product/a/b/x.jpg".
        /// </summary>
        public string file { get; set; }
    }

    public class TierPrice
    {
        public decimal qty { get; set; }
        public decimal value { get; set; }
        public TierPriceExtension extension_attributes { get; set; }
    }

    public class TierPriceExtension
    {
        /// <summary>
        /// When this is 0, Fill works out the saving from price and tier value instead.
        /// </summary>
        public decimal percentage_value { get; set; }
        public int website_id { get; set; }
    }

    public class ProductExtension
    {
        [JsonProperty("stock_item")]
        public StockItem stock_item { get; set; }
        [JsonProperty("category_links")]
        public List<CategoryLink> CategoryLinks { get; set; }
    }

    public class CategoryLink
    {
        [JsonProperty("category_id")]
        public string CategoryId { get; set; }
    }

    public class StockItem
    {
        [JsonProperty("is_in_stock")]
        public bool IsInStock { get; set; }
        [JsonProperty("min_sale_qty")]
        public double MinSaleQty { get; set; }
        [JsonProperty("max_sale_qty")]
        public double MaxSaleQty { get; set; }
    }
}
