using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using CalmeTo.NetworkResources;
using Xunit;

namespace CalmeTo.Tests
{
    /// <summary>
    /// PaymentGateWayView's start of a payment (SSLCommerzService) against a gateway answering on
    /// loopback at CALMETO_PAYMENT.
    /// </summary>
    public class SSLCommerzServiceTests
    {
        string posted, path;

        /// <summary>Answers the transaction form with answer, recording the form and its path.</summary>
        void StartGateway(string answer)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Environment.SetEnvironmentVariable("CALMETO_PAYMENT", "http://127.0.0.1:" + port + "/sslcommerz/");
            Task.Run(async () =>
            {
                var ctx = await listener.GetContextAsync();
                path = ctx.Request.Url.AbsolutePath;
                posted = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                var bytes = Encoding.UTF8.GetBytes(answer);
                ctx.Response.ContentType = "application/json";
                await ctx.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                ctx.Response.Close();
            });
        }

        static NameValueCollection Order() => new NameValueCollection
        {
            { "total_amount", "636.00" }, { "tran_id", "000000007" }, { "success_url", "https://shop.example/SSLRedirectLink/Success.php" }
        };

        [Fact]
        public void InitiateTransaction_posts_the_form_with_the_store_and_gives_the_gateway_page()
        {
            StartGateway("{\"status\": \"SUCCESS\", \"failedreason\": \"\", \"sessionkey\": \"abc\", \"GatewayPageURL\": \"http://gw/EasyCheckOut/abc\"}");

            var url = new SSLCommerzService("store1", "secret", true).InitiateTransaction(Order(), false);

            Assert.Equal("http://gw/EasyCheckOut/abc", url);
            Assert.Equal("/sslcommerz/gwprocess/v4/api.php", path);
            var form = HttpUtility.ParseQueryString(posted);
            Assert.Equal("store1", form["store_id"]);
            Assert.Equal("secret", form["store_passwd"]);
            Assert.Equal("636.00", form["total_amount"]);
            Assert.Equal("000000007", form["tran_id"]);
        }

        [Fact]
        public void InitiateTransaction_refused_throws_with_the_gateways_reason()
        {
            StartGateway("{\"status\": \"FAILED\", \"failedreason\": \"Store Credential Error Or Store is De-active\"}");

            var e = Assert.Throws<Exception>(() => new SSLCommerzService("store1", "wrong", true).InitiateTransaction(Order(), false));

            Assert.Contains("Store Credential Error", e.Message);
        }
    }
}
