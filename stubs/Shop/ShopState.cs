// Stands in for the shop behind the app: its Magento-style REST data (catalogue, cart settings,
// customers, orders) kept in memory and seeded from shop.json, and what the SMS gateway, the SMTP
// receiver and the payment gateway record. Every method takes one lock and answers JSON text.
using System.Globalization;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Shop
{
    /// <summary>
    /// An answer: HTTP status and JSON text.
    /// </summary>
    public record Reply(int Status, string Body);

    public class ShopState
    {
        const string NoEntity = "The entity that was requested doesn't exist. Verify the entity and try again.";
        static readonly Comparer<string> ValueOrder = Comparer<string>.Create((a, b) =>
            decimal.TryParse(a, NumberStyles.Number, CultureInfo.InvariantCulture, out var x) && decimal.TryParse(b, NumberStyles.Number, CultureInfo.InvariantCulture, out var y)
                ? x.CompareTo(y) : string.CompareOrdinal(a, b));

        readonly object gate = new object();
        readonly string seedPath;
        JObject data;
        Dictionary<string, int> customerTokens;
        bool succeedNextPayment;

        public ShopState(string seedPath)
        {
            this.seedPath = seedPath;
            Reset();
        }

        /// <summary>
        /// Back to shop.json: its lists, no orders, tokens, SMS, mails or payments.
        /// </summary>
        public void Reset()
        {
            lock (gate)
            {
                data = JObject.Parse(File.ReadAllText(seedPath));
                foreach (var name in new[] { "orders", "sms", "mails", "payments" })
                {
                    data[name] = new JArray();
                }
                foreach (var category in List("categories").Where(c => !c.ContainsKey("children")))
                {
                    category["children"] = string.Join(",", List("categories").Where(c => (string)c["parent_id"] == (string)category["id"]).Select(c => (string)c["id"]));
                }
                customerTokens = new Dictionary<string, int>();
                succeedNextPayment = false;
            }
        }

        IEnumerable<JObject> List(string name) => ((JArray)data[name]).Children<JObject>();

        JObject Find(string list, string field, string value) =>
            List(list).FirstOrDefault(o => !string.IsNullOrEmpty(value) && string.Equals(o[field]?.ToString(), value, StringComparison.OrdinalIgnoreCase));

        static string Now() => DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

        static Reply Ok(JToken body) => new Reply(200, body.ToString(Formatting.None));

        static Reply Fail(int status, string message) => Ok(new JObject { ["message"] = message }) with { Status = status };

        #region REST

        /// <summary>
        /// Bearer checks: the token call is open, customers/me takes a customer token, the password
        /// change either token, everything else the integration token.
        /// </summary>
        public bool Allowed(string path, string bearer)
        {
            lock (gate)
            {
                var customer = bearer != null && customerTokens.ContainsKey(bearer);
                if (path == "/rest/V1/integration/customer/token")
                    return true;
                if (path == "/rest/V1/customers/me")
                    return customer;
                return bearer == (string)data["integration_token"] || (path == "/rest/V1/customers/me/password" && customer);
            }
        }

        public int? CustomerOf(string bearer)
        {
            lock (gate)
            {
                return bearer != null && customerTokens.TryGetValue(bearer, out var id) ? id : null;
            }
        }

        /// <summary>
        /// A Magento search: searchCriteria filter groups (all must hold, any filter of a group;
        /// eq or like; a field is a property, a custom attribute,
        /// or category_id through the category links), sort orders, currentPage and pageSize
        /// (snake_case names too). Answers items and total_count.
        /// </summary>
        public Reply Search(string list, IEnumerable<KeyValuePair<string, string>> query)
        {
            var filters = new Dictionary<string, Dictionary<string, string>>();
            var sorts = new SortedDictionary<int, Dictionary<string, string>>();
            int page = 1, size = 0;
            foreach (var (key, value) in query.Where(q => q.Key.StartsWith("searchCriteria")))
            {
                var parts = Regex.Matches(key, @"\[([^\]]*)\]").Select(m => m.Groups[1].Value.Replace("_", "").ToLowerInvariant()).ToArray();
                if (parts.Length == 5 && parts[0] == "filtergroups")
                    Entry(filters, parts[1] + "/" + parts[3])[parts[4]] = value;
                else if (parts.Length == 3 && parts[0] == "sortorders")
                    Entry(sorts, int.Parse(parts[1]))[parts[2]] = value;
                else if (parts.Length == 1 && parts[0] == "pagesize")
                    size = int.Parse(value);
                else if (parts.Length == 1 && parts[0] == "currentpage")
                    page = Math.Max(1, int.Parse(value));
            }

            lock (gate)
            {
                var groups = filters.GroupBy(f => f.Key.Split('/')[0]).ToList();
                var items = List(list).Where(item => groups.All(g => g.Any(f => Matches(item, f.Value)))).ToList();
                foreach (var sort in sorts.Values.Reverse())
                {
                    var field = sort.GetValueOrDefault("field");
                    items = (string.Equals(sort.GetValueOrDefault("direction"), "DESC", StringComparison.OrdinalIgnoreCase)
                        ? items.OrderByDescending(i => Field(i, field), ValueOrder)
                        : items.OrderBy(i => Field(i, field), ValueOrder)).ToList();
                }
                var shown = size > 0 ? items.Skip((page - 1) * size).Take(size) : items;
                return Ok(new JObject { ["items"] = new JArray(shown), ["total_count"] = items.Count });
            }
        }

        static Dictionary<string, string> Entry<TKey>(IDictionary<TKey, Dictionary<string, string>> entries, TKey key) =>
            entries.TryGetValue(key, out var entry) ? entry : entries[key] = new Dictionary<string, string>();

        static string Field(JObject item, string field) =>
            item[field]?.ToString() ?? item["custom_attributes"]?.FirstOrDefault(a => (string)a["attribute_code"] == field)?["value"]?.ToString();

        static bool Matches(JObject item, Dictionary<string, string> filter)
        {
            var field = filter.GetValueOrDefault("field");
            var values = field == "category_id"
                ? item.SelectTokens("extension_attributes.category_links[*].category_id").Select(t => (string)t)
                : new[] { Field(item, field) };
            return values.Any(v => v != null && Compare(v, filter.GetValueOrDefault("value") ?? "", filter.GetValueOrDefault("conditiontype") ?? "eq"));
        }

        static bool Compare(string actual, string wanted, string condition)
        {
            switch (condition)
            {
                case "like": return Regex.IsMatch(actual, "^" + Regex.Escape(wanted).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                default: return actual.Equals(wanted, StringComparison.OrdinalIgnoreCase);
            }
        }

        public Reply Get(string list, string field, string value, string missing = NoEntity)
        {
            lock (gate)
            {
                var found = Find(list, field, value);
                return found != null ? Ok(found) : Fail(404, missing);
            }
        }

        /// <summary>
        /// A cms block by id or identifier.
        /// </summary>
        public Reply Block(string id)
        {
            lock (gate)
            {
                var block = Find("cmsBlocks", "id", id) ?? Find("cmsBlocks", "identifier", id);
                return block != null ? Ok(block) : Fail(404, "The CMS block with the \"" + id + "\" ID doesn't exist. Verify the ID and try again.");
            }
        }

        /// <summary>
        /// A page of the shop's web site (a cms page by its identifier; the site's root is "home"), as HTML.
        /// </summary>
        public string Page(string path)
        {
            lock (gate)
            {
                var page = Find("cmsPages", "identifier", string.IsNullOrEmpty(path?.Trim('/')) ? "home" : path.Trim('/'));
                return page == null ? null : "<html><head><title>" + page["title"] + "</title></head><body><h1>" + page["title"] + "</h1>" + page["content"] + "</body></html>";
            }
        }

        /// <summary>
        /// A setting list of shop.json as it stands (free shipping, flat rate, minimum order).
        /// </summary>
        public Reply Setting(string name)
        {
            lock (gate)
            {
                return Ok(data[name]);
            }
        }

        /// <summary>
        /// The sku's stock item, or (asStatus) its stock status with stock_status 1 or 0.
        /// </summary>
        public Reply Stock(string sku, bool asStatus)
        {
            lock (gate)
            {
                var product = Find("products", "sku", sku);
                if (product == null)
                    return Fail(404, "The product that was requested doesn't exist. Verify the product and try again.");
                var item = product.SelectToken("extension_attributes.stock_item");
                return Ok(!asStatus ? item : new JObject
                {
                    ["product_id"] = product["id"], ["stock_id"] = 1, ["qty"] = item["qty"],
                    ["stock_status"] = (bool)item["is_in_stock"] ? 1 : 0, ["stock_item"] = item
                });
            }
        }

        /// <summary>
        /// Saves {"entity": {...}}: a new order gets entity_id, increment_id, dates and, unless
        /// given, state "new" and status "pending"; update merges the fields into the order named
        /// by entity_id (a new one when there is none).
        /// </summary>
        public Reply SaveOrder(JToken body, bool update)
        {
            lock (gate)
            {
                if (body?["entity"] is not JObject entity)
                    return Fail(400, "\"entity\" is required. Enter and try again.");
                var order = update ? Find("orders", "entity_id", (string)entity["entity_id"]) : null;
                if (order != null)
                {
                    order.Merge(entity, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                }
                else
                {
                    order = entity;
                    var id = ((JArray)data["orders"]).Count + 1;
                    order["entity_id"] = id;
                    order["increment_id"] = id.ToString("D9");
                    order["created_at"] = Now();
                    order["state"] ??= "new";
                    order["status"] ??= "pending";
                    ((JArray)data["orders"]).Add(order);
                }
                order["updated_at"] = Now();
                return Ok(order);
            }
        }

        /// <summary>
        /// true when the order was cancelled; false when it was already cancelled, complete or
        /// closed.
        /// </summary>
        public Reply CancelOrder(string id)
        {
            lock (gate)
            {
                var order = Find("orders", "entity_id", id);
                if (order == null)
                    return Fail(404, NoEntity);
                if (new[] { "canceled", "complete", "closed" }.Contains((string)order["status"]))
                    return Ok(false);
                order["state"] = "canceled";
                order["status"] = "canceled";
                order["updated_at"] = Now();
                return Ok(true);
            }
        }

        /// <summary>
        /// {"username", "password"} of a customer gives a new customer token.
        /// </summary>
        public Reply Token(JToken body)
        {
            lock (gate)
            {
                var customer = Find("customers", "email", (string)body?["username"]);
                var password = customer != null ? (string)data["passwords"][(string)customer["id"]] : null;
                if (string.IsNullOrEmpty(password) || password != (string)body["password"])
                    return Fail(401, "The account sign-in was incorrect or your account is disabled temporarily. Please wait and try again later.");
                var token = Guid.NewGuid().ToString("N");
                customerTokens[token] = (int)customer["id"];
                return Ok(token);
            }
        }

        /// <summary>
        /// Creates {"customer": {...}, "password": ...}; the e-mail must be new.
        /// </summary>
        public Reply CreateCustomer(JToken body)
        {
            lock (gate)
            {
                if (body?["customer"] is not JObject customer || string.IsNullOrEmpty((string)customer["email"]))
                    return Fail(400, "\"customer\" is required. Enter and try again.");
                if (Find("customers", "email", (string)customer["email"]) != null)
                    return Fail(400, "A customer with the same email address already exists in an associated website.");
                var id = List("customers").Select(c => (int)c["id"]).DefaultIfEmpty().Max() + 1;
                customer["id"] = id;
                customer["group_id"] ??= 1;
                customer["created_at"] = Now();
                customer["updated_at"] = Now();
                SetAddresses(customer, id);
                data["passwords"][id.ToString()] = (string)body["password"];
                ((JArray)data["customers"]).Add(customer);
                return Ok(customer);
            }
        }

        /// <summary>
        /// Merges {"customer": {...}} into the customer (addresses replaced as given).
        /// </summary>
        public Reply UpdateCustomer(string id, JToken body)
        {
            lock (gate)
            {
                var customer = Find("customers", "id", id);
                if (customer == null)
                    return Fail(404, "No such entity with customerId = " + id);
                if (body?["customer"] is not JObject changes)
                    return Fail(400, "\"customer\" is required. Enter and try again.");
                customer.Merge(changes, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                customer["id"] = int.Parse(id);
                customer["updated_at"] = Now();
                SetAddresses(customer, int.Parse(id));
                return Ok(customer);
            }
        }

        /// <summary>
        /// New addresses get an id; each gets the customer's id and, as the shop answers it, a
        /// region object. The default ones become the customer's default_shipping/billing.
        /// </summary>
        void SetAddresses(JObject customer, int id)
        {
            var nextId = data.SelectTokens("customers[*].addresses[*].id").Select(t => (int)t).DefaultIfEmpty().Max() + 1;
            foreach (var address in customer["addresses"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
            {
                address["id"] ??= nextId++;
                address["customer_id"] = id;
                address["region"] ??= new JObject { ["region_code"] = null, ["region"] = null, ["region_id"] = address["region_id"] ?? 0 };
                if ((bool?)address["default_shipping"] == true)
                    customer["default_shipping"] = address["id"].ToString();
                if ((bool?)address["default_billing"] == true)
                    customer["default_billing"] = address["id"].ToString();
            }
        }

        /// <summary>
        /// {"currentPassword", "newPassword"}: the current one must match.
        /// </summary>
        public Reply ChangePassword(int id, JToken body)
        {
            lock (gate)
            {
                var key = id.ToString();
                if (Find("customers", "id", key) == null)
                    return Fail(404, "No such entity with customerId = " + key);
                if ((string)data["passwords"][key] != (string)body?["currentPassword"])
                    return Fail(401, "The password doesn't match this account. Verify the password and try again.");
                data["passwords"][key] = (string)body["newPassword"];
                return Ok(true);
            }
        }

        #endregion

        #region SMS gateway, SMTP, payment gateway

        /// <summary>
        /// Records an SMS (msisdn, sms, sid, csms_id) when api_token, sid, msisdn and sms are all
        /// given.
        /// </summary>
        public Reply SendSms(Func<string, string> query)
        {
            lock (gate)
            {
                if (new[] { "api_token", "sid", "msisdn", "sms" }.Any(k => string.IsNullOrEmpty(query(k))))
                    return Ok(new JObject { ["status"] = "FAILED", ["status_code"] = 4001, ["error_message"] = "api_token, sid, msisdn and sms are required" });
                var sms = new JObject { ["msisdn"] = query("msisdn"), ["sms"] = query("sms"), ["sid"] = query("sid"), ["csms_id"] = query("csms_id"), ["time"] = Now() };
                ((JArray)data["sms"]).Add(sms);
                var info = new JObject { ["sms_status"] = "SUCCESS", ["status_message"] = "Success", ["msisdn"] = query("msisdn"), ["sms_type"] = "EN", ["sms_body"] = query("sms"), ["csms_id"] = query("csms_id"), ["reference_id"] = Guid.NewGuid().ToString("N") };
                return Ok(new JObject { ["status"] = "SUCCESS", ["status_code"] = 200, ["error_message"] = "", ["smsinfo"] = new JArray(info) });
            }
        }

        public void RecordMail(JObject mail)
        {
            lock (gate)
            {
                ((JArray)data["mails"]).Add(mail);
            }
        }

        /// <summary>
        /// A transaction form: with the store's id and password, an amount above 0, tran_id and
        /// the three return URLs, it opens a session whose gateway page is gatewayBase +
        /// "EasyCheckOut/" + session key.
        /// </summary>
        public Reply StartPayment(Func<string, string> form, string gatewayBase)
        {
            lock (gate)
            {
                if (form("store_id") != (string)data["payment"]["store_id"] || form("store_passwd") != (string)data["payment"]["store_passwd"])
                    return Ok(new JObject { ["status"] = "FAILED", ["failedreason"] = "Store Credential Error Or Store is De-active" });
                var missing = new[] { "total_amount", "tran_id", "success_url", "fail_url", "cancel_url" }.FirstOrDefault(k => string.IsNullOrEmpty(form(k)));
                if (missing != null || !decimal.TryParse(form("total_amount"), NumberStyles.Number, CultureInfo.InvariantCulture, out var amount) || amount <= 0)
                    return Ok(new JObject { ["status"] = "FAILED", ["failedreason"] = "Invalid Information: " + (missing ?? "total_amount") });
                var session = Guid.NewGuid().ToString("N");
                ((JArray)data["payments"]).Add(new JObject
                {
                    ["sessionkey"] = session, ["tran_id"] = form("tran_id"), ["amount"] = amount,
                    ["currency"] = string.IsNullOrEmpty(form("currency")) ? "BDT" : form("currency"),
                    ["success_url"] = form("success_url"), ["fail_url"] = form("fail_url"), ["cancel_url"] = form("cancel_url"), ["status"] = "PENDING"
                });
                return Ok(new JObject { ["status"] = "SUCCESS", ["failedreason"] = "", ["sessionkey"] = session, ["GatewayPageURL"] = gatewayBase + "EasyCheckOut/" + session });
            }
        }

        /// <summary>
        /// The gateway page decides the session once: unpaid (FAILED, on to fail_url) unless a
        /// test asked that the next payment succeed (VALID with a val_id, on to success_url).
        /// Gives the URL to send the browser to, null for an unknown session.
        /// </summary>
        public string Pay(string session)
        {
            lock (gate)
            {
                var payment = Find("payments", "sessionkey", session);
                if (payment == null)
                    return null;
                if ((string)payment["status"] == "PENDING")
                {
                    payment["status"] = succeedNextPayment ? "VALID" : "FAILED";
                    payment["val_id"] = succeedNextPayment ? Guid.NewGuid().ToString("N") : null;
                    succeedNextPayment = false;
                }
                var paid = (string)payment["status"] == "VALID";
                var url = (string)payment[paid ? "success_url" : "fail_url"];
                return url + (url.Contains('?') ? "&" : "?") + "tran_id=" + Uri.EscapeDataString((string)payment["tran_id"]) + "&status=" + payment["status"]
                    + (paid ? "&val_id=" + payment["val_id"] + "&amount=" + payment["amount"] + "&currency=" + payment["currency"] : "");
            }
        }

        public void SucceedNextPayment()
        {
            lock (gate)
            {
                succeedNextPayment = true;
            }
        }

        /// <summary>
        /// What was recorded: "sms", "mails" or "orders".
        /// </summary>
        public Reply Recorded(string what)
        {
            lock (gate)
            {
                return Ok(data[what]);
            }
        }

        #endregion
    }
}
