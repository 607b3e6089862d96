using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using CalmeTo.Services;
using Newtonsoft.Json.Linq;

namespace CalmeTo.NetworkResources
{
    /// <summary>
    /// Starts a payment at the SSLCommerz-style gateway. Which gateway (the sandbox by default) is
    /// AppConfiguration.PaymentApiAddress's choice, so the sandbox flag changes nothing here.
    /// </summary>
    public class SSLCommerzService
    {
        readonly string _storeId, _storePassword;

        public SSLCommerzService(string storeId, string storePassword, bool sandbox)
        {
            _storeId = storeId;
            _storePassword = storePassword;
        }

        /// <summary>
        /// Posts the transaction form with the store's credentials and gives the gateway page's URL
        /// (or, when getGatewayList is true, the gateway's whole answer). A refused transaction
        /// throws with the gateway's reason.
        /// </summary>
        public string InitiateTransaction(NameValueCollection postData, bool getGatewayList)
        {
            var form = new NameValueCollection(postData) { { "store_id", _storeId }, { "store_passwd", _storePassword } };
            string answer;
            using (var client = new WebClient())
                answer = Encoding.UTF8.GetString(client.UploadValues(new Uri(new Uri(AppConfiguration.PaymentApiAddress), "gwprocess/v4/api.php"), form));
            var reply = JObject.Parse(answer);
            if ((string)reply["status"] != "SUCCESS")
                throw new Exception("The payment gateway refused the transaction: " + (string)reply["failedreason"]);
            return getGatewayList ? answer : (string)reply["GatewayPageURL"];
        }
    }
}
