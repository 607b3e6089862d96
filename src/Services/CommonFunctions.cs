/*
 * Static helpers decide, from a product's special-price date window, whether the special price
 * applies now, and whether a SKU is in stock. The two price checks parse both dates with the en-US
 * culture and compare them, inclusive at both ends, with the local clock. For the same input they
 * give opposite answers: one as the string "true" or "false", the other as a bool that is true
 * while the regular price should stay shown. The stock check blocks on the shared static
 * DataServiceAPI instance.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using CalmeTo.Helpers;
using CalmeTo.Models;
using Xamarin.Forms;

namespace CalmeTo.Services
{
    public class CommonFunctions
    {
        private readonly DataServiceAPI _dataServiceAPI = new DataServiceAPI();
        /// <summary>
        /// The static methods below can only reach this instance, not the instance field above.
        /// </summary>
        private static readonly DataServiceAPI _dataServiceAPI_static = new DataServiceAPI();

        public static string GetHasSpecialPrice(string specialfromdate, string specialtodate, string specialPrice)
        {
            CultureInfo provider = new CultureInfo("en-US");
            // Stays "false" when either date is null or empty, or when parsing throws, so a
            // partial or malformed window never counts as active.
            string hasSpecial = "false";
            try
            {
                string endDate = specialtodate;
                string startDate = specialfromdate;

                if (string.IsNullOrEmpty(endDate) == false && string.IsNullOrEmpty(startDate) == false)
                {
                    var convertStartDate = Convert.ToDateTime(startDate.ToString(), provider);
                    var convertEndDate = Convert.ToDateTime(endDate.ToString(), provider);

                    // Both ends are inclusive: a window that starts or ends at this very moment
                    // still counts as active.
                    if (convertStartDate <= DateTime.Now && convertEndDate >= DateTime.Now)
                    {
                        hasSpecial = "true";
                        return hasSpecial;
                    }
                    return hasSpecial;
                }
            }
            catch(Exception e)
            {
                System.Console.WriteLine("//------------ Error ---: " + e.Message.ToString());
            }

            return hasSpecial;
        }

        public static bool GetItemsStock(string sku)
        {
            bool IsInStock = false;
            try
            {
                string skustr = sku;

                // Task.Run with .Result blocks the calling thread until the stock request answers;
                // a failure arrives wrapped in an exception, is caught below, and leaves the
                // answer false.
                var data = Task.Run(() => { return _dataServiceAPI_static.GetItemStockAsync(skustr); }).Result;

                IsInStock = data.IsInStock;
            }
            catch(Exception e)
            {
                System.Console.WriteLine("//------------ Cart add Error: ---: " + e.Message.ToString());
             }



            return IsInStock;
        }
        public static bool GetHideSpecialPrice(string specialfromdate, string specialtodate, string specialPrice)
        {
            CultureInfo provider = new CultureInfo("en-US");
            // True means the special price is not in effect; it turns false only inside a fully
            // given, parseable window that contains now, so it is always the opposite of
            // GetHasSpecialPrice.
            bool OriginalStatus = true;
            try
            {
                string endDate = specialtodate;
                string startDate = specialfromdate;

                if (string.IsNullOrEmpty(endDate) == false && string.IsNullOrEmpty(startDate) == false)
                {
                    var convertStartDate = Convert.ToDateTime(startDate.ToString(), provider);
                    var convertEndDate = Convert.ToDateTime(endDate.ToString(), provider);

                    if (convertStartDate <= DateTime.Now && convertEndDate >= DateTime.Now)
                    {
                        OriginalStatus = false;
                        return OriginalStatus;
                    }
                    return OriginalStatus;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("//------------ Error ---: " + e.Message.ToString());
            }

            return OriginalStatus;
        }
    }
}
