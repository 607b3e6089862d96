using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using CalmeTo.Data;
using CalmeTo.Models;
using CalmeTo.ViewModels;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CalmeTo.Tests
{
    /// <summary>
    /// EditAddress's save (EditCustomerViewModel) against a shop answering on loopback.
    /// </summary>
    public class AddressEditTests
    {
        readonly List<(string Method, string Path, string Body)> requests = new List<(string, string, string)>();

        /// <summary>Answers each request with answer(method, path), recording it.</summary>
        void StartShop(Func<string, string, string> answer)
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
                    var body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    lock (requests)
                        requests.Add((ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath, body));
                    var bytes = Encoding.UTF8.GetBytes(answer(ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath));
                    ctx.Response.ContentType = "application/json";
                    await ctx.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            });
        }

        static async Task<CustomerAddresss> StoredAddress()
        {
            var folder = Path.Combine(Path.GetTempPath(), "calmeto-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            var db = new AddressDatabase();
            await Task.Delay(500);
            var row = new CustomerAddresss
            {
                Address_id = 12, CustomerID = 7, FirstName = "Ann", LastName = "Lee", Email = "ann@example.com",
                Phone = "8801712345678", Street = "Old Road 1", City = "Chittagong", Country_id = "BD",
                Region = "Chittagong", Region_code = "BD-CHI", Region_id = 577, Postcode = "4000", Gender = "Female"
            };
            await db.SaveItemAsync(row);
            return row;
        }

        [Fact]
        public async Task EditedAddressUpdatesTheShopCustomerAndTheStoredRow()
        {
            StartShop((method, path) => method == "GET"
                ? "{\"items\":[{\"id\":7,\"group_id\":1,\"email\":\"ann@example.com\",\"firstname\":\"Ann\",\"gender\":2,\"store_id\":1,\"website_id\":1}]}"
                : "{\"id\":7,\"firstname\":\"Ann\",\"addresses\":[{\"id\":31,\"customer_id\":7,\"street\":[\"New Road 5\"]}]}");
            var row = await StoredAddress();
            var vm = new EditCustomerViewModel { customerAddresss = row };
            row.Street = "New Road 5";

            Assert.True(await vm.SaveAsync());

            var put = requests.Find(r => r.Method == "PUT");
            Assert.Equal("/rest/V1/customers/7", put.Path);
            var customer = JObject.Parse(put.Body)["customer"];
            Assert.Equal(7, (int)customer["id"]);
            Assert.Equal(12, (int)customer["addresses"][0]["id"]);
            Assert.Equal("New Road 5", (string)customer["addresses"][0]["street"][0]);
            var stored = await new AddressDatabase().GetItemAsync(row.ID);
            Assert.Equal("New Road 5", stored.Street);
            Assert.Equal(31, stored.Address_id);
        }

        [Fact]
        public async Task WithoutShopCustomerItIsCreatedAndARefusalKeepsTheRow()
        {
            var created = true;
            StartShop((method, path) => method == "GET" ? "{\"items\":[]}"
                : created ? "{\"id\":9,\"firstname\":\"Ann\",\"addresses\":[{\"id\":40,\"customer_id\":9}]}"
                : "{\"message\":\"refused\"}");
            var row = await StoredAddress();
            var vm = new EditCustomerViewModel { customerAddresss = row };

            Assert.True(await vm.SaveAsync());
            var post = requests.Find(r => r.Method == "POST");
            Assert.Equal("/rest/V1/customers", post.Path);
            Assert.Null(JObject.Parse(post.Body)["customer"]["id"]);
            Assert.Equal(9, (await new AddressDatabase().GetItemAsync(row.ID)).CustomerID);

            created = false;
            row.Street = "Refused Road";
            Assert.False(await vm.SaveAsync());
            Assert.Equal("Old Road 1", (await new AddressDatabase().GetItemAsync(row.ID)).Street);
        }
    }
}
