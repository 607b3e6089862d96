// Stands in for the servers the app talks to: the shop's Magento-style REST API, the SMS gateway,
// the mail (SMTP) server and the payment gateway. State is in memory, seeded from shop.json.
//
// Start:  dotnet Shop.dll --port <http port> --smtp-port <smtp port>     (0 = a free port)
// It listens on 127.0.0.1 only. Once listening it prints these lines on stdout, then "SHOP READY":
//   CALMETO_API=http://127.0.0.1:<port>/rest/              REST base (AppConfiguration.BaseApiAddress)
//   CALMETO_SMS=http://127.0.0.1:<port>/sms/api/v3/send-sms  SMS gateway send URL
//   CALMETO_SMTP=127.0.0.1:<smtp port>                     plain SMTP (no TLS, no login)
//   CALMETO_PAYMENT=http://127.0.0.1:<port>/sslcommerz/     payment gateway API base
//   CALMETO_SITE=http://127.0.0.1:<port>/                   the shop's web site (its cms pages)
//   CALMETO_INVOICE=http://127.0.0.1:<port>/sslcommerz/     the payment gateway's invoice site
//
// REST (under /rest/V1/, Bearer token: the integration token of shop.json; customers/me: a customer
// token from integration/customer/token; customers/me/password: either). A search takes Magento's
// searchCriteria (filter_groups/filters field, value, condition_type; sortOrders; currentPage,
// pageSize) and answers {"items": [...], "total_count": n}; errors answer {"message": ...}.
//   GET  products (search; category_id filters by category link)   GET products/{sku}
//   GET  stockItems/{sku}   GET stockStatuses/{sku}   GET categories/list (search)   GET cmsBlock/{id or identifier}
//   GET  coupons/search   GET salesRules/{id}   GET taxRules/search   GET taxRates/{id}
//   GET  shipping/freeshipping   GET shipping/flatrate   GET minimumorder   (lists of settings)
//   POST orders {"entity": {...}} (new order: entity_id, increment_id)   PUT orders/create (update by entity_id)
//   POST orders/{id}/cancel (true/false)   GET orders (search)   GET orders/{id}
//   POST integration/customer/token {"username", "password"} (a customer token)   GET customers/me
//   PUT  customers/me/password[?customerId=] {"currentPassword", "newPassword"} (true)
//   GET  customers/search   POST customers {"customer", "password"}   PUT customers/{id} {"customer"}
//
// SMS gateway: GET /sms/api/v3/send-sms?api_token=&sid=&sms=<url-encoded text>&msisdn=<number>&csms_id=
//   records {msisdn, sms, sid, csms_id, time}; answers {"status": "SUCCESS", "smsinfo": [...]}.
// Payment gateway (SSLCommerz-style):
//   POST /sslcommerz/gwprocess/v4/api.php  form: store_id, store_passwd (shop.json "payment"),
//     total_amount, tran_id, success_url, fail_url, cancel_url, currency, cus_*...
//     -> {"status": "SUCCESS", "sessionkey", "GatewayPageURL"} or {"status": "FAILED", "failedreason"}
//   GET  GatewayPageURL -> 302 to fail_url?tran_id=&status=FAILED (unpaid), or, when a test made the
//     next payment succeed, to success_url?tran_id=&status=VALID&val_id=&amount=&currency=
//   GET  /sslcommerz/invoice-form?refer=   the invoice payment page for that reference (HTML)
// Web site: GET /<cms page identifier> (shop.json "cmsPages"; / is "home") -> the page as HTML, else 404.
//
// Test-only:
//   GET  /_test/sms      the SMS sent, oldest first
//   GET  /_test/mails    the mails received: {from, to: [envelope recipients], subject, body}
//   GET  /_test/orders   the orders as stored
//   POST /_test/payment/succeed-next   the next gateway page answers paid
//   POST /_test/reset    back to shop.json; recordings, orders, tokens and payments cleared
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shop;

int httpPort = 0, smtpPort = 0;
for (var i = 0; i + 1 < args.Length; i++)
{
    if (args[i] == "--port")
        httpPort = int.Parse(args[i + 1]);
    else if (args[i] == "--smtp-port")
        smtpPort = int.Parse(args[i + 1]);
}

var shop = new ShopState(Path.Combine(AppContext.BaseDirectory, "shop.json"));
var smtp = new SmtpReceiver(smtpPort, shop.RecordMail);

var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
builder.Logging.ClearProviders();
builder.WebHost.UseUrls("http://127.0.0.1:" + httpPort);
var app = builder.Build();

static IResult Json(Reply reply) => Results.Text(reply.Body, "application/json", Encoding.UTF8, reply.Status);

static string Bearer(HttpContext context)
{
    var header = context.Request.Headers.Authorization.ToString();
    return header.StartsWith("Bearer ") ? header.Substring(7).Trim() : null;
}

static async Task<JToken> Body(HttpRequest request)
{
    try
    {
        return JToken.Parse(await new StreamReader(request.Body).ReadToEndAsync());
    }
    catch (JsonException)
    {
        return null;
    }
}

static IEnumerable<KeyValuePair<string, string>> Query(HttpRequest request) =>
    request.Query.Select(q => KeyValuePair.Create(q.Key, q.Value.ToString()));

app.Use(async (context, next) =>
{
    var path = context.Request.Path.Value ?? "";
    if (path.StartsWith("/rest/V1/") && !shop.Allowed(path, Bearer(context)))
    {
        await Json(new Reply(401, "{\"message\":\"The consumer isn't authorized to access %resources.\",\"parameters\":{\"resources\":\"" + path + "\"}}")).ExecuteAsync(context);
        return;
    }
    await next();
});

var rest = app.MapGroup("/rest/V1");
rest.MapGet("/products", (HttpRequest r) => Json(shop.Search("products", Query(r))));
rest.MapGet("/products/{sku}", (string sku) => Json(shop.Get("products", "sku", sku, "The product that was requested doesn't exist. Verify the product and try again.")));
rest.MapGet("/stockItems/{sku}", (string sku) => Json(shop.Stock(sku, false)));
rest.MapGet("/stockStatuses/{sku}", (string sku) => Json(shop.Stock(sku, true)));
rest.MapGet("/categories/list", (HttpRequest r) => Json(shop.Search("categories", Query(r))));
rest.MapGet("/cmsBlock/{id}", (string id) => Json(shop.Block(id)));
rest.MapGet("/coupons/search", (HttpRequest r) => Json(shop.Search("coupons", Query(r))));
rest.MapGet("/salesRules/{id}", (string id) => Json(shop.Get("salesRules", "rule_id", id)));
rest.MapGet("/taxRules/search", (HttpRequest r) => Json(shop.Search("taxRules", Query(r))));
rest.MapGet("/taxRates/{id}", (string id) => Json(shop.Get("taxRates", "id", id)));
rest.MapGet("/shipping/freeshipping", () => Json(shop.Setting("freeshipping")));
rest.MapGet("/shipping/flatrate", () => Json(shop.Setting("flatrate")));
rest.MapGet("/minimumorder", () => Json(shop.Setting("minimumorder")));
rest.MapPost("/orders", async (HttpRequest r) => Json(shop.SaveOrder(await Body(r), false)));
rest.MapPut("/orders/create", async (HttpRequest r) => Json(shop.SaveOrder(await Body(r), true)));
rest.MapPost("/orders/{id}/cancel", (string id) => Json(shop.CancelOrder(id)));
rest.MapGet("/orders", (HttpRequest r) => Json(shop.Search("orders", Query(r))));
rest.MapGet("/orders/{id}", (string id) => Json(shop.Get("orders", "entity_id", id)));
rest.MapPost("/integration/customer/token", async (HttpRequest r) => Json(shop.Token(await Body(r))));
rest.MapGet("/customers/me", (HttpContext c) => Json(shop.Get("customers", "id", shop.CustomerOf(Bearer(c)).ToString())));
rest.MapPut("/customers/me/password", async (HttpContext c, int? customerId) => Json(shop.ChangePassword(shop.CustomerOf(Bearer(c)) ?? customerId ?? 0, await Body(c.Request))));
rest.MapGet("/customers/search", (HttpRequest r) => Json(shop.Search("customers", Query(r))));
rest.MapPost("/customers", async (HttpRequest r) => Json(shop.CreateCustomer(await Body(r))));
rest.MapPut("/customers/{id}", async (string id, HttpRequest r) => Json(shop.UpdateCustomer(id, await Body(r))));

app.MapGet("/sms/api/v3/send-sms", (HttpRequest r) => Json(shop.SendSms(k => r.Query[k].ToString())));

app.MapPost("/sslcommerz/gwprocess/v4/api.php", async (HttpRequest r) =>
{
    var form = r.HasFormContentType ? await r.ReadFormAsync() : FormCollection.Empty;
    return Json(shop.StartPayment(k => form[k].ToString(), r.Scheme + "://" + r.Host + "/sslcommerz/"));
});
app.MapGet("/sslcommerz/EasyCheckOut/{session}", (string session) => shop.Pay(session) is string url ? Results.Redirect(url) : Results.NotFound());
app.MapGet("/sslcommerz/invoice-form", (string refer) => Results.Content("<html><body><h1>Invoice " + System.Net.WebUtility.HtmlEncode(refer) + "</h1></body></html>", "text/html"));
app.MapGet("/{**page}", (string page) => shop.Page(page) is string html ? Results.Content(html, "text/html") : Results.NotFound());

app.MapGet("/_test/{what}", (string what) => what is "sms" or "mails" or "orders" ? Json(shop.Recorded(what)) : Results.NotFound());
app.MapPost("/_test/payment/succeed-next", () =>
{
    shop.SucceedNextPayment();
    return Results.Ok();
});
app.MapPost("/_test/reset", () =>
{
    shop.Reset();
    return Results.Ok();
});

await app.StartAsync();
var url = app.Urls.First().TrimEnd('/');
Console.WriteLine("CALMETO_API=" + url + "/rest/");
Console.WriteLine("CALMETO_SMS=" + url + "/sms/api/v3/send-sms");
Console.WriteLine("CALMETO_SMTP=127.0.0.1:" + smtp.Port);
Console.WriteLine("CALMETO_PAYMENT=" + url + "/sslcommerz/");
Console.WriteLine("CALMETO_SITE=" + url + "/");
Console.WriteLine("CALMETO_INVOICE=" + url + "/sslcommerz/");
Console.WriteLine("SHOP READY");
await app.WaitForShutdownAsync();
