/*
 * Builds the checkout summary of subtotal, VAT, delivery fee, discount and total, each as a
 * ৳-prefixed string bound through change notifications. The constructor starts GetSubTotal without
 * awaiting it. GetSubTotal reads tax rules and rates and shipping settings from DataServiceAPI,
 * reads cart rows from the local CartDatabase, and writes Rate, DeliveryChr and subprice into
 * Application.Current.Properties. GetTaxOfProduct repeats only the tax lookup and returns the rate
 * as a fraction. Public fields hold intermediate results that each run overwrites.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CalmeTo.Data;
using CalmeTo.Models;
using CalmeTo.Services;
using Xamarin.Forms;
using static Xamarin.Essentials.Permissions;

namespace CalmeTo.ViewModels
{
    public class CartTotalViewModel : BaseViewModel
    {
        /// <summary>
        /// These are public fields, not properties, so writing them raises no PropertyChanged.
        /// GetSubTotal fills subprice, netprice, totalItems, totalQty, deliveryChr, disamount and
        /// base_tax_amount.
        /// </summary>
        public decimal price = decimal.Zero;
        public decimal netprice = decimal.Zero;
        public decimal subprice = decimal.Zero;
        public string sku = null;
        public decimal qty = decimal.Zero;
        public int newid = 0;
        public int totalItems = 0;
        public decimal totalQty = decimal.Zero;
        public decimal disamount = decimal.Zero;
        public decimal grandTotal = decimal.Zero;
        public int deliveryChr = 0;
        public string CartPrice = null;
        public string CartName = null;
        public string CartSku = null;
        public string CartItemId = null;
        public string CartQty = null;
        public string SmsPhoneNumber = null;
        public decimal price_incl_tax = decimal.Zero;
        public decimal base_tax_amount = decimal.Zero;
        /// <summary>
        /// Each of these string properties raises PropertyChanged on every set, even for an
        /// unchanged value, unlike SetProperty in the base class.
        /// </summary>
        public string Discount
        {
            get
            {
                return _discount;
            }
            set
            {
                _discount = value;
                OnPropertyChanged("Discount");
            }
        }

        public string SubTotal
        {
            get
            {
                return _subTotal;
            }
            set
            {
                _subTotal = value;
                OnPropertyChanged("SubTotal");
            }
        }

        public string DeliveryFee
        {
            get
            {
                return _deliveryFee;
            }
            set
            {
                _deliveryFee = value;
                OnPropertyChanged("DeliveryFee");
            }
        }

        public string Vat
        {
            get
            {
                return _vat;
            }
            set
            {
                _vat = value;
                OnPropertyChanged("Vat");
            }
        }

        public string TotalFee
        {
            get
            {
                return _totalFee;
            }
            set
            {
                _totalFee = value;
                OnPropertyChanged("TotalFee");
            }
        }

        public string BottomTotal
        {
            get
            {
                return _bottomText;
            }
            set
            {
                _bottomText = value;
                OnPropertyChanged("BottomTotal");
            }
        }

        string _discount;
        string _subTotal;
        string _deliveryFee;
        string _vat;
        string _totalFee;
        string _bottomText;

        CartDatabase _cartDatabase = new CartDatabase();
        DataServiceAPI _apiCategory = new DataServiceAPI();
        public CartTotalViewModel()
        {
            // GetSubTotal is async void, so the constructor returns before any totals exist. The
            // bound labels update as each awaited step finishes.
            GetSubTotal();
        }

        public async void GetSubTotal()
        {
            try
            {
                string customer_tax_class_ids = "";
                var taxrules = await _apiCategory.GetTaxRulestemAsync();
                if (taxrules.Count > 0)
                {
                    foreach (var item in taxrules)
                    {
                        // Every iteration overwrites the id, so only the last id of the last rule
                        // survives. For example, rules with ids [3] and [3,5] leave "5".
                        foreach (var titem in item.CustomerTaxClassIds)
                        {
                            customer_tax_class_ids = titem;
                        }
                    }
                }

                string rateValue = "";
                // With no rule id, no rate is fetched and base_tax_amount keeps its current value,
                // which is zero on a new instance.
                if (customer_tax_class_ids != "")
                {
                    var taxRate = await _apiCategory.GetTaxRatesAsync(customer_tax_class_ids);
                    var taxId = taxRate.Code;
                    rateValue = taxRate.Rate;
                }

                #region Vat Tax Calculation

                if (rateValue != "")
                {
                    // A rate of "15" becomes 0.15, the multiplier applied to taxable cart prices.
                    base_tax_amount = decimal.Divide(Convert.ToDecimal(rateValue), 100);

                    if (Application.Current.Properties.ContainsKey("Rate"))
                    {
                        Application.Current.Properties.Remove("Rate");
                        Application.Current.Properties["Rate"] = rateValue;
                    }
                    else
                    {
                        Application.Current.Properties["Rate"] = rateValue;
                    }
                }

                #endregion

                decimal tprice = decimal.Zero;
                decimal taxprice = decimal.Zero;
                decimal carttprice = decimal.Zero;

                var carts = await _cartDatabase.GetItemsAsync();
                if (carts.Count > 0)
                {
                    // totalItems counts cart rows, not units, while totalQty sums each row's
                    // Quantity.
                    totalItems = carts.Count;
                    foreach (var cart in carts)
                    {
                        carttprice = cart.CartPrice;
                        // CartPrice is summed as stored, without multiplying by Quantity.
                        tprice = tprice + cart.CartPrice;
                        totalQty = totalQty + cart.Quantity;

                        // Only rows whose IsTaxClass is the string "2" are taxed. A 200 line at
                        // rate 0.15 adds 30 to VAT, and other rows add nothing.
                        if (cart.IsTaxClass == "2")
                        {
                            taxprice = taxprice + (carttprice * base_tax_amount);
                        }
                        else
                        {
                            taxprice = taxprice + decimal.Zero;
                        }
                    }
                }

                if (Application.Current.Properties.ContainsKey("Discount_amount"))
                {
                    // The stored discount is read as a decimal, so a value like "12.5" keeps its
                    // fraction.
                    disamount = Convert.ToDecimal(Application.Current.Properties["Discount_amount"].ToString());
                    Discount = "৳ " + disamount.ToString();
                }
                else
                {
                    // Only the label is set here, and disamount keeps the value it already holds,
                    // which is zero on a new instance.
                    Discount = "৳ " + 0;
                }


                var shippingfrees = await _apiCategory.GetFreeShippingAsync();
                string IsEnableShipping = "";
                int MinimumOrderAmt = 0;
                if (shippingfrees.Count > 0)
                {
                    // As with the tax rules, the last returned entry decides both the enabled flag
                    // and the minimum order amount.
                    foreach (var freeShipping in shippingfrees)
                    {
                        IsEnableShipping = freeShipping.IsEnabled;
                        MinimumOrderAmt = Convert.ToInt32(freeShipping.MinimumOrderAmount);
                    }
                }

                var shippingflats = await _apiCategory.GetFlatRateAsync();
                string IsEnableflat = "";
                int FlatRate = 0;
                if (shippingflats.Count > 0)
                {
                    foreach (var flatRate in shippingflats)
                    {
                        IsEnableflat = flatRate.IsEnabled;
                        var FlatRateType = flatRate.FlatRateType;
                        FlatRate = Convert.ToInt32(flatRate.FlatRate);
                        var HandlingFeeType = flatRate.HandlingFeeType;
                    }
                }

                if (IsEnableShipping == "Yes")
                {
                    // Free shipping is checked against the pre-tax, pre-discount subtotal. With a
                    // minimum of 500 and an enabled flat rate of 60, a 450 subtotal pays 60 and a
                    // 500 subtotal pays 0.
                    deliveryChr = tprice >= Convert.ToDecimal(MinimumOrderAmt) ? 0 : (IsEnableflat == "Yes" ? Convert.ToInt32(FlatRate) : 0);
                }
                else
                {
                    // Without free shipping, the fee is the flat rate when it is enabled, and 0
                    // otherwise.
                    deliveryChr = IsEnableflat == "Yes" ? Convert.ToInt32(FlatRate) : 0;
                }

                if (Application.Current.Properties.ContainsKey("DeliveryChr"))
                {
                    Application.Current.Properties.Remove("DeliveryChr");
                    Application.Current.Properties["DeliveryChr"] = deliveryChr;
                }
                else
                {
                    Application.Current.Properties["DeliveryChr"] = deliveryChr;
                }

                // Amounts use decimal.ToString under the current culture, with no fixed number of
                // decimal places.
                SubTotal = "৳ " + tprice.ToString();
                DeliveryFee = "৳ " + deliveryChr.ToString();
                Vat = "৳ " + taxprice.ToString();
                // Total is subtotal + delivery + VAT - discount, e.g. 450 + 60 + 30 - 20 = 520; a
                // discount larger than that gives 0.
                decimal total = Math.Max(0, (tprice + deliveryChr + taxprice) - disamount);
                TotalFee = "৳ " + total.ToString();
                BottomTotal = "৳ " + total.ToString();
                // subprice is the plain sum of cart prices, while netprice is the clamped total
                // that includes delivery, VAT and discount.
                subprice = tprice;
                netprice = total;

                if (Application.Current.Properties.ContainsKey("subprice"))
                {
                    Application.Current.Properties.Remove("subprice");
                    Application.Current.Properties["subprice"] = subprice;
                }
                else
                {
                    Application.Current.Properties["subprice"] = subprice;
                }

            }
            catch (Exception ex)
            {
                // Any failing fetch, conversion or database read lands here. Properties set before
                // the failure keep their new values, and the rest keep their old ones.
                Console.WriteLine("---------- Confirm Order Error: --------" + ex.Message.ToString());
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Returns the rate as a fraction, e.g. 0.15 for "15", and also stores Rate in
        /// Application.Current.Properties. When no rate is found, it returns the field's current
        /// value, which an earlier GetSubTotal run may have set. There is no try/catch, so API and
        /// conversion errors reach the awaiting caller.
        /// </summary>
        public async Task<decimal> GetTaxOfProduct()
        {
            string customer_tax_class_ids = "";
            var taxrules = await _apiCategory.GetTaxRulestemAsync();
            if (taxrules.Count > 0)
            {
                foreach (var item in taxrules)
                {
                    foreach (var titem in item.CustomerTaxClassIds)
                    {
                        customer_tax_class_ids = titem;
                    }
                }
            }

            string rateValue = "";
            if (customer_tax_class_ids != "")
            {
                var taxRate = await _apiCategory.GetTaxRatesAsync(customer_tax_class_ids);
                var taxId = taxRate.Code;
                rateValue = taxRate.Rate;
            }

            #region Vat Tax Calculation

            if (rateValue != "")
            {
                base_tax_amount = decimal.Divide(Convert.ToDecimal(rateValue), 100);

                if (Application.Current.Properties.ContainsKey("Rate"))
                {
                    Application.Current.Properties.Remove("Rate");
                    Application.Current.Properties["Rate"] = rateValue;
                }
                else
                {
                    Application.Current.Properties["Rate"] = rateValue;
                }
            }

            #endregion

            return base_tax_amount;
        }
    }
}
