using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using CalmeTo.CustomControls;
using CalmeTo.Services;
using CalmeTo.ViewModels;
using Xunit;

namespace CalmeTo.Tests
{
    /// <summary>
    /// The home page's view model against a shop answering on loopback, and the catalogue's stock
    /// and category converters.
    /// </summary>
    public class CatalogueTests
    {
        /// <summary>Answers the banner block with bannerJson and any other request with an empty list.</summary>
        static void StartShop(string bannerJson)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Environment.SetEnvironmentVariable("CALMETO_API", "http://127.0.0.1:" + port + "/rest/");
            Task.Run(async () =>
            {
                while (true)
                {
                    var ctx = await listener.GetContextAsync();
                    var answer = ctx.Request.Url.AbsolutePath == "/rest/V1/cmsBlock/app-banner" ? bannerJson : "{\"items\":[],\"total_count\":0}";
                    var bytes = Encoding.UTF8.GetBytes(answer);
                    ctx.Response.ContentType = "application/json";
                    await ctx.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            });
        }

        [Fact]
        public async Task HomeViewModelLoadsTheBannerSlidesFromTheShopsBannerBlock()
        {
            StartShop("{\"id\":1,\"identifier\":\"app-banner\",\"content\":\"<p>{{media url=\\\"wysiwyg/rice.jpg\\\"}}</p><p>{{media url=\\\"wysiwyg/oil.jpg\\\"}}</p>\",\"active\":true}");

            var vm = new MainPageViewModel();
            for (int i = 0; i < 100 && vm.ImageNodeInfo.Count < 2; i++)
                await Task.Delay(100);

            Assert.Equal(2, vm.ImageNodeInfo.Count);
            Assert.Equal(AppConfiguration.MediaAddress + "wysiwyg/rice.jpg", vm.ImageNodeInfo[0].Source);
            Assert.Equal(AppConfiguration.MediaAddress + "wysiwyg/oil.jpg", vm.ImageNodeInfo[1].Source);
            Assert.Equal(new[] { 1, 2 }, new[] { vm.ImageNodeInfo[0].CurrentIndex, vm.ImageNodeInfo[1].CurrentIndex });
        }

        [Fact]
        public void OutOfStockShowsForProductsNotInStockAndCategoryTilesForActiveCategories()
        {
            var culture = CultureInfo.InvariantCulture;
            var notStock = new TextToBoolConverterIsNotStock();
            Assert.Equal(true, notStock.Convert(false, typeof(bool), null, culture));
            Assert.Equal(false, notStock.Convert(true, typeof(bool), null, culture));
            Assert.Equal(true, new TextToBoolConverterIsStock().Convert(true, typeof(bool), null, culture));

            // The shop's is_active arrives as text ("True" from a JSON true, or "1").
            var active = new TextToBoolConverterFrame();
            Assert.Equal(true, active.Convert("True", typeof(bool), null, culture));
            Assert.Equal(true, active.Convert("1", typeof(bool), null, culture));
            Assert.Equal(false, active.Convert("false", typeof(bool), null, culture));
            Assert.Equal(false, active.Convert(null, typeof(bool), null, culture));
        }
    }
}
