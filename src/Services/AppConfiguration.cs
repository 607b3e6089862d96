using System;
using SQLite;
using System.IO;

namespace CalmeTo.Services
{
    public class AppConfiguration
    {
        /// <summary>
        /// Used as the Authorization scheme, with AccessToken as its parameter.
        /// </summary>
        public static string AccessName = "Bearer";

        public static string AccessToken = "YOUR_ACCESS_TOKEN"; 


        /// <summary>
        /// Each outside address is read from its environment variable at every use (so a test can
        /// point it at its own server), else it is the address named here.
        /// </summary>
        public static string BaseApiAddress { get => Environment.GetEnvironmentVariable("CALMETO_API") ?? "https://shop.example/index.php/rest/"; }

        /// <summary>
        /// Media files (product and banner images) sit under pub/media of the shop's host.
        /// </summary>
        public static string MediaAddress => new Uri(new Uri(BaseApiAddress), "/pub/media/").ToString();

        /// <summary>
        /// The SMS gateway's send URL; its parameters follow a '?'.
        /// </summary>
        public static string SmsApiAddress => Environment.GetEnvironmentVariable("CALMETO_SMS") ?? "https://smsplus.sslwireless.com/api/v3/send-sms";

        /// <summary>
        /// host:port of the mail server. When CALMETO_SMTP sets it, it is plain SMTP without login.
        /// </summary>
        public static string SmtpAddress => Environment.GetEnvironmentVariable("CALMETO_SMTP") ?? "email-smtp.us-east-1.amazonaws.com:465";

        public static bool SmtpIsPlain => Environment.GetEnvironmentVariable("CALMETO_SMTP") != null;

        /// <summary>
        /// The payment gateway's API base (sandbox), for SSLCommerzService.
        /// </summary>
        public static string PaymentApiAddress => Environment.GetEnvironmentVariable("CALMETO_PAYMENT") ?? "https://sandbox.sslcommerz.com/";

        /// <summary>
        /// The shop's web site, whose pages (delivery, terms, policies, about, contact) the menu opens.
        /// </summary>
        public static string SiteAddress => Environment.GetEnvironmentVariable("CALMETO_SITE") ?? "https://www.shop.example/";

        /// <summary>
        /// The payment gateway's invoice site, which the menu's Pay online opens.
        /// </summary>
        public static string InvoiceAddress => Environment.GetEnvironmentVariable("CALMETO_INVOICE") ?? "https://invoice.sslcommerz.com/";

        public const string DatabaseFilename = "CalmeTo.db3";

        /// <summary>
        /// Create makes the file on first open. SharedCache lets connections in the same process
        /// share one cache.
        /// </summary>
        public const SQLiteOpenFlags Flags =
            SQLiteOpenFlags.ReadWrite |
            SQLiteOpenFlags.Create |
            SQLiteOpenFlags.SharedCache;

        /// <summary>
        /// The database file lives in the app's LocalApplicationData folder.
        /// </summary>
        public static string DatabasePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseFilename);

    }
}
