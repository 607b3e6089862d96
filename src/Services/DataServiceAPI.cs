using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using CalmeTo.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace CalmeTo.Services
{
    /// <summary>
    /// The shop's web API. Each call builds a new HttpClient and sends the configured access token
    /// (customers/me: the customer's token). A non-success status does not throw here; the body is
    /// read as-is. Nothing here touches the UI, so callers may run it on pool threads, and list
    /// methods give an empty list rather than null.
    /// </summary>
    public class DataServiceAPI
    {
        const string ByPosition = "searchCriteria[sortOrders][0][field]=position&searchCriteria[sortOrders][0][direction]=ASC";

        async Task<string> SendAsync(HttpMethod method, string path, string json = null, string token = null)
        {
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(AppConfiguration.AccessName, token ?? AppConfiguration.AccessToken);
            var request = new HttpRequestMessage(method, AppConfiguration.BaseApiAddress + path);
            if (json != null)
            {
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            }
            var response = await client.SendAsync(request).ConfigureAwait(false);
            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        async Task<T> GetAsync<T>(string path)
        {
            return JsonConvert.DeserializeObject<T>(await SendAsync(HttpMethod.Get, path).ConfigureAwait(false));
        }

        static string Filter(string field, string value, string condition = "eq")
        {
            var f = "searchCriteria[filter_groups][0][filters][0]";
            return f + "[field]=" + field + "&" + f + "[value]=" + Uri.EscapeDataString(value) + "&" + f + "[condition_type]=" + condition;
        }

        static string Page(int page, int size)
        {
            return "&searchCriteria[currentPage]=" + page + "&searchCriteria[pageSize]=" + size;
        }

        #region Catalogue

        /// <summary>
        /// The home banner block; its content holds the slides as url="..." media paths.
        /// </summary>
        public Task<Banner> GetBannerAsync()
        {
            return GetAsync<Banner>("V1/cmsBlock/app-banner");
        }

        public async Task<List<ChildrenData>> GetCategoryJSON()
        {
            return (await GetAsync<CategoryList>("V1/categories/list?" + ByPosition).ConfigureAwait(false))?.items ?? new List<ChildrenData>();
        }

        public async Task<List<ChildrenData>> GetCategoryByParentIDJSON(string parentId)
        {
            return (await GetAsync<CategoryList>("V1/categories/list?" + Filter("parent_id", parentId) + "&" + ByPosition).ConfigureAwait(false))?.items ?? new List<ChildrenData>();
        }

        /// <summary>
        /// The subcategories of a category.
        /// </summary>
        public Task<List<ChildrenData>> GetCategoryByIdJSON(string categoryId)
        {
            return GetCategoryByParentIDJSON(categoryId);
        }

        async Task<ProductList> GetProductListAsync(string query)
        {
            return await GetAsync<ProductList>("V1/products?" + query).ConfigureAwait(false) ?? new ProductList();
        }

        /// <summary>
        /// One page of a category's products as the shop sends them.
        /// </summary>
        public async Task<List<Products>> GetCategoryItemAsync(string cat, int page, int size)
        {
            return (await GetProductListAsync(Filter("category_id", cat) + Page(page, size)).ConfigureAwait(false)).items ?? new List<Products>();
        }

        /// <summary>
        /// One page of a category's products ready to show. The category's product count goes to
        /// the "Product_total_count" property, which the lists page by.
        /// </summary>
        public async Task<List<Products>> GetCategoryItemAsync_Newedition(string cat, int page, int size)
        {
            var list = await GetProductListAsync(Filter("category_id", cat) + Page(page, size)).ConfigureAwait(false);
            Application.Current.Properties["Product_total_count"] = list.total_count;
            return ReadyToShow(list.items);
        }

        /// <summary>
        /// Products whose name (or sku) contains the text, ready to show.
        /// </summary>
        public async Task<List<Products>> GetSearchItemAsync(string text, int page, int size, bool bySku)
        {
            var list = await GetProductListAsync(Filter(bySku ? "sku" : "name", "%" + text + "%", "like") + Page(page, size)).ConfigureAwait(false);
            return ReadyToShow(list.items);
        }

        public async Task<ProductCart> GetItemBySkuAsync(string sku)
        {
            var product = await GetAsync<ProductCart>("V1/products/" + Uri.EscapeDataString(sku)).ConfigureAwait(false);
            Fill(product);
            return product;
        }

        public Task<StockItem> GetItemStockAsync(string sku)
        {
            return GetAsync<StockItem>("V1/stockItems/" + Uri.EscapeDataString(sku));
        }

        /// <summary>
        /// The sku's stock status as the shop gives it ("1" in stock, "0" not).
        /// </summary>
        public async Task<string> GetItemStockBySkuAsync(string sku)
        {
            var status = await GetAsync<JObject>("V1/stockStatuses/" + Uri.EscapeDataString(sku)).ConfigureAwait(false);
            return status["stock_status"]?.ToString() ?? "";
        }

        /// <summary>
        /// Fills each product's shown fields, and asks its stock (one blocking call per product).
        /// </summary>
        static List<Products> ReadyToShow(List<Products> items)
        {
            items = items ?? new List<Products>();
            foreach (var product in items)
            {
                Fill(product);
                product.HasItemInStock = CommonFunctions.GetItemsStock(product.sku);
            }
            return items;
        }

        /// <summary>
        /// Copies the custom attributes the views show (the special price without its last five
        /// characters, "12.500000" giving "12.5"; a missing one stays ""), takes the last gallery
        /// image, and the last tier price with its message. HasSpecialPrice is the special price
        /// while its dates hold now, else "".
        /// </summary>
        static void Fill(Products p)
        {
            p.specialPrice = p.specialfromdate = p.specialtodate = p.featured = p.taxclassid = p.quantityandstockstatus = "";
            foreach (var attribute in p.custom_attributes)
            {
                var value = attribute.value?.ToString() ?? "";
                switch (attribute.attribute_code)
                {
                    case "special_price": p.specialPrice = value != "" ? value.Substring(0, value.Length - 5) : ""; break;
                    case "special_from_date": p.specialfromdate = value; break;
                    case "special_to_date": p.specialtodate = value; break;
                    case "featured": p.featured = value; break;
                    case "tax_class_id": p.taxclassid = value; break;
                    case "quantity_and_stock_status": p.quantityandstockstatus = value; break;
                }
            }

            p.fullImage = "empty_item.png";
            foreach (var entry in p.media_gallery_entries)
            {
                p.fullImage = entry.file != "" ? AppConfiguration.MediaAddress + "catalog/product" + entry.file : "empty_item.png";
            }
            p.ItemImage = p.fullImage;

            p.HideItemPrice = CommonFunctions.GetHideSpecialPrice(p.specialfromdate, p.specialtodate, p.specialPrice);
            p.HasSpecialPrice = p.HideItemPrice ? "" : p.specialPrice;

            // A stored percentage of "0" means the saving comes from price and tier value: price
            // 200, tier 150 gives 25%.
            p.tier_qty = p.tier_value = p.tier_percentage_value = p.tier_message = "";
            foreach (var tier in p.tier_prices)
            {
                p.tier_qty = tier.qty.ToString();
                p.tier_value = tier.value.ToString();
                p.tier_percentage_value = tier.extension_attributes.percentage_value.ToString();
                var saving = p.tier_percentage_value != "0" ? tier.extension_attributes.percentage_value : Math.Round((p.price - tier.value) / p.price * 100);
                p.tier_message = "Buy " + p.tier_qty + " for ৳" + p.tier_value + " each and save " + saving + "%";
            }
        }

        #endregion

        #region Cart

        public async Task<List<CouponCode>> GetCouponCodeAsync(string code)
        {
            return (await GetAsync<CouponCodeList>("V1/coupons/search?" + Filter("code", code)).ConfigureAwait(false))?.items ?? new List<CouponCode>();
        }

        public Task<SalesRules> GetSalesRulesAsync(string ruleId)
        {
            return GetAsync<SalesRules>("V1/salesRules/" + ruleId);
        }

        public async Task<List<TaxRule>> GetTaxRulestemAsync()
        {
            return (await GetAsync<TaxRuleList>("V1/taxRules/search?searchCriteria[currentPage]=1").ConfigureAwait(false))?.items ?? new List<TaxRule>();
        }

        public Task<TaxRate> GetTaxRatesAsync(string id)
        {
            return GetAsync<TaxRate>("V1/taxRates/" + id);
        }

        /// <summary>
        /// Free delivery from its "minimum order amount" on.
        /// </summary>
        public async Task<List<MinimumOrderAmt>> GetFreeShippingAsync()
        {
            return await GetAsync<List<MinimumOrderAmt>>("V1/shipping/freeshipping").ConfigureAwait(false) ?? new List<MinimumOrderAmt>();
        }

        public async Task<List<FlatRateAmt>> GetFlatRateAsync()
        {
            return await GetAsync<List<FlatRateAmt>>("V1/shipping/flatrate").ConfigureAwait(false) ?? new List<FlatRateAmt>();
        }

        public async Task<List<MinimumOrderAmt>> GetMinimumOrderAsync()
        {
            return await GetAsync<List<MinimumOrderAmt>>("V1/minimumorder").ConfigureAwait(false) ?? new List<MinimumOrderAmt>();
        }

        #endregion

        #region Orders

        /// <summary>
        /// Saves a new order ({"entity": {...}}); the shop gives its entity_id and increment_id.
        /// </summary>
        public async Task<OrderConfirm> PostCustomersOrderAsync(string orderJson)
        {
            return JsonConvert.DeserializeObject<OrderConfirm>(await SendAsync(HttpMethod.Post, "V1/orders", orderJson).ConfigureAwait(false));
        }

        /// <summary>
        /// Updates the order named by the entity's entity_id with the fields given.
        /// </summary>
        public async Task<OrderConfirm> PutCustomersOrderAsync(string orderJson)
        {
            return JsonConvert.DeserializeObject<OrderConfirm>(await SendAsync(HttpMethod.Put, "V1/orders/create", orderJson).ConfigureAwait(false));
        }

        public async Task<bool> PostCancelOrderAsync(string entityId)
        {
            return (await SendAsync(HttpMethod.Post, "V1/orders/" + entityId + "/cancel").ConfigureAwait(false)).Trim() == "true";
        }

        /// <summary>
        /// One page of the orders placed with this e-mail, newest first.
        /// </summary>
        public async Task<List<MyOrders>> GetCustomersOrderAsync(string email, int page, int size)
        {
            var query = Filter("customer_email", email) + "&searchCriteria[sortOrders][0][field]=entity_id&searchCriteria[sortOrders][0][direction]=DESC" + Page(page, size);
            return (await GetAsync<MyOrdersList>("V1/orders?" + query).ConfigureAwait(false))?.items ?? new List<MyOrders>();
        }

        public Task<OrderDetails> GetCustomersOrderDetailsAsync(string entityId)
        {
            return GetAsync<OrderDetails>("V1/orders/" + entityId);
        }

        #endregion

        #region Customers

        /// <summary>
        /// The customer's token. Wrong credentials throw with the shop's message.
        /// </summary>
        public async Task<string> LoginAsync(string user, string password)
        {
            var login = JsonConvert.SerializeObject(new Login { username = user, password = password });
            var answer = JToken.Parse(await SendAsync(HttpMethod.Post, "V1/integration/customer/token", login).ConfigureAwait(false));
            if (answer.Type != JTokenType.String)
            {
                throw new Exception((string)answer["message"]);
            }
            return (string)answer;
        }

        /// <summary>
        /// The customer the token belongs to; a refused token gives a Customers with nothing set.
        /// </summary>
        public async Task<Customers> GetCustomersAsync(string customerToken)
        {
            return JsonConvert.DeserializeObject<Customers>(await SendAsync(HttpMethod.Get, "V1/customers/me", null, customerToken).ConfigureAwait(false));
        }

        public async Task<List<Customers>> GetCustomerByEmailAsync(string email)
        {
            return (await GetAsync<AllCustomerList>("V1/customers/search?" + Filter("email", email)).ConfigureAwait(false))?.items ?? new List<Customers>();
        }

        /// <summary>
        /// json is {"customer": {...}} (with "password" for a new customer).
        /// </summary>
        public async Task<Customers> PutCustomersAsync(string json, int id)
        {
            return JsonConvert.DeserializeObject<Customers>(await SendAsync(HttpMethod.Put, "V1/customers/" + id, json).ConfigureAwait(false));
        }

        public async Task<Customers> PostCustomersObAsync(JObject json)
        {
            return JsonConvert.DeserializeObject<Customers>(await SendAsync(HttpMethod.Post, "V1/customers", json.ToString()).ConfigureAwait(false));
        }

        /// <summary>
        /// json is {"currentPassword": ..., "newPassword": ...}. A refusal throws with the shop's message.
        /// </summary>
        public async Task PutCustomersPasswordAsync(string json, int id)
        {
            var answer = JToken.Parse(await SendAsync(HttpMethod.Put, "V1/customers/me/password?customerId=" + id, json).ConfigureAwait(false));
            if (answer.Type != JTokenType.Boolean)
            {
                throw new Exception((string)answer["message"]);
            }
        }

        /// <summary>
        /// Sends one SMS through the gateway; to and message come URL-encoded. Gives the gateway's
        /// answer.
        /// </summary>
        public async Task<string> SendSMSAsync(string to, string message)
        {
            using var client = new HttpClient();
            var url = AppConfiguration.SmsApiAddress + "?api_token=YOUR_SMS_API_TOKEN&sid=YOUR_SMS_SID&sms=" + message + "&msisdn=" + to + "&csms_id=" + Guid.NewGuid().ToString("N").Substring(0, 20);
            var response = await client.GetAsync(url).ConfigureAwait(false);
            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        #endregion
    }
}
