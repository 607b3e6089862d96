/*
 * Handles the place-order button: it checks that a payment method is chosen and the terms box is
 * ticked, sends users who are not signed in to the mobile login page, and for a signed-in user
 * with a saved address builds and posts an order. The saved address and cart rows come from local
 * databases, and tax is added per item from a stored rate. Totals, items and addresses are
 * assembled into a single-quoted JSON string that Json.NET parses before it is posted. Once the
 * server returns the order, it sends an SMS and, when an email is known, a confirmation mail, then
 * stores the order ids, clears the checkout keys, empties the cart and opens the confirmation
 * page. State moves through Application.Current.Properties and through page fields such as the
 * address and total fields.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using CalmeTo.CustomControls;
using CalmeTo.Data;
using CalmeTo.Models;
using CalmeTo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
    public partial class ConfirmOrderPage : ContentPage
    {
        /// <summary>
        /// The checks run in a fixed order: payment method, then agreement, then sign-in, then
        /// saved address. Only the last branch talks to the server. This is an async void event
        /// handler, so no caller can await it or see its exceptions, and the outer catch takes
        /// anything thrown outside the inner try.
        /// </summary>
        private async void btnPlaceOrder_Clicked(object sender, EventArgs e)
        {
            // Covers the validation and redirect steps. The order work itself has its own try
            // below, which also restores the button.
            try
            {
                // SelectedIndex is -1 while no radio option is chosen, so any value of 0 or more
                // means the user picked a payment method.
                if (RbnPaymentMethod.SelectedIndex >= 0)
                {
                    #region Payment Method  
                    ////Add Selected Payment Method
                    if (Application.Current.Properties.ContainsKey("SelectedPaymentMethod"))
                    {
                        // Removing the key and then assigning it leaves the same result as a plain
                        // assignment: the key holds the newly selected method. The value is stored
                        // in the app-wide Properties dictionary before any redirect, so it
                        // outlives this page; a successful order removes it again further down.
                        Application.Current.Properties.Remove("SelectedPaymentMethod");
                        Application.Current.Properties["SelectedPaymentMethod"] = RbnPaymentMethod.SelectedItem.ToString();
                    }
                    else
                    {
                        Application.Current.Properties["SelectedPaymentMethod"] = RbnPaymentMethod.SelectedItem.ToString();
                    }
                    #endregion
                    // Without the ticked box nothing is stored or posted, and the alert near the
                    // end of the method is shown instead.
                    if (chkAgreed.IsChecked)
                    {
                        #region Add Checked Agreed option and bool value
                        //Add Checked Agreed option and bool value
                        if (Application.Current.Properties.ContainsKey("ChkAgreed"))
                        {
                            // Records the agreement in Properties alongside the payment method, so
                            // both survive a detour through login or the address page. The success
                            // path removes this key.
                            Application.Current.Properties.Remove("ChkAgreed");
                            Application.Current.Properties["ChkAgreed"] = true;
                        }
                        else
                        {
                            Application.Current.Properties["ChkAgreed"] = true;
                        }
                        #endregion
                        #region Check IsAuthenticate
                        ////Check IsAuthenticate
                        if (Application.Current.Properties.ContainsKey("IsAuthenticate"))
                        {
                            //True or false
                            if (Convert.ToBoolean(Application.Current.Properties["IsAuthenticate"]) == false)
                            {
                                #region False-- Redirect to Mobile Login
                                ////Save login page state for redirecting after login
                                if (Application.Current.Properties.ContainsKey("from_page"))
                                {
                                    // Saves "ConfirmOrder" as the return marker before the login
                                    // page opens. A successful order later removes the from_page
                                    // key.
                                    Application.Current.Properties.Remove("from_page");
                                    Application.Current.Properties["from_page"] = "ConfirmOrder";
                                }
                                else
                                {
                                    Application.Current.Properties["from_page"] = "ConfirmOrder";
                                }

                                // Opens login as a modal page wrapped in its own NavigationPage.
                                // Nothing else in this handler runs afterwards, so the user has to
                                // press the button again.
                                await Navigation.PushModalAsync(new NavigationPage(new MobileLogin()));
                                #endregion
                            }
                            else
                            {
                                // Everything that touches the network sits in this try. Its
                                // finally always hides the activity indicator and enables the
                                // button again, whether the order succeeded, failed or redirected.
                                try
                                {

                                    // This first read only decides between placing the order and
                                    // sending the user to add an address. The rows are read again
                                    // just below to fill the fields.
                                    if ((await _addressDatabase.GetItemsAsync()).Count > 0)
                                    {
                                        //Add Activity
                                        aiLayout.IsVisible = true;
                                        // Shows the activity indicator and disables the button, so
                                        // the user cannot trigger a second order while the
                                        // database, order, SMS and mail calls are in flight.
                                        ai.IsRunning = true;
                                        btnPlaceOrder.IsEnabled = false;

                                        #region Get The Tax rate from preferences 
                                        // An empty Rate means no tax rate is known. The tax
                                        // section below checks for the empty string and then adds
                                        // no tax to any item.
                                        string Rate = "";
                                        if (Application.Current.Properties.ContainsKey("Rate"))
                                        {
                                            Rate = Application.Current.Properties["Rate"].ToString();
                                        }
                                        #endregion

                                        #region Get Selected Address
                                        // The second read of the address table. The else branch of
                                        // the next check is reached only if the table has become
                                        // empty since the count check above.
                                        var customerAddresss = await _addressDatabase.GetItemsAsync();
                                        if (customerAddresss.Count > 0)
                                        {
                                            // Each row overwrites the same fields, so with several
                                            // saved addresses the last row returned is the one
                                            // used for the order. With one row, that row is used.
                                            foreach (var customerAddress in customerAddresss)
                                            {
                                                #region Show Selected Address
                                                // These assignments fill page fields, not locals.
                                                // The mail HTML, the order JSON and the Properties
                                                // entries below all read them.
                                                cusmoter_id = customerAddress.CustomerID;
                                                address_id = customerAddress.Address_id;
                                                city = customerAddress.City.ToString();
                                                // Postcode, region, region id and region code keep
                                                // the field's previous value when the row has none.
                                                // Region id treats 0 as "none", so a stored 0 leaves
                                                // the old id in place.
                                                postcode = customerAddress.Postcode != null ? customerAddress.Postcode.ToString() : postcode.ToString();
                                                region = customerAddress.Region != null ? customerAddress.Region.ToString() : region;
                                                region_id = customerAddress.Region_id != 0 ? customerAddress.Region_id : region_id;
                                                region_code = customerAddress.Region_code != null ? customerAddress.Region_code.ToString() : region_code.ToString();
                                                street = customerAddress.Street.ToString();
                                                phone = customerAddress.Phone.ToString();
                                                firstname = customerAddress.FirstName.ToString();
                                                lastname = customerAddress.LastName.ToString();
                                                email = customerAddress.Email.ToString();
                                                #endregion
                                            }

                                        }
                                        else
                                        {
                                            #region Redirect to Add Address
                                            ////Save add address state for redirecting afterwards
                                            if (Application.Current.Properties.ContainsKey("from_page"))
                                            {
                                                // Same return marker as the login redirect. After
                                                // this modal push the code still goes on to build
                                                // and post an order from the fields as they stand.
                                                Application.Current.Properties.Remove("from_page");
                                                Application.Current.Properties["from_page"] = "ConfirmOrder";
                                            }
                                            else
                                            {
                                                Application.Current.Properties["from_page"] = "ConfirmOrder";
                                            }

                                            // AddAddress opens modally here, but this handler
                                            // keeps running, unlike the login redirect.
                                            await Navigation.PushModalAsync(new NavigationPage(new AddAddress()));
                                            #endregion
                                        }
                                        #endregion

                                        //delivery charge
                                        if (Application.Current.Properties.ContainsKey("DeliveryChr"))
                                        {
                                            // The stored delivery charge becomes an int. Without
                                            // the key, the deliveryChr field keeps whatever it
                                            // held, and the conversion on the next branch leaves
                                            // it unchanged.
                                            deliveryChr =
                                                Convert.ToInt32(Application.Current.Properties["DeliveryChr"]);
                                        }
                                        else
                                        {
                                            deliveryChr = Convert.ToInt32(deliveryChr);
                                        }
                                        #region set to preference as address
                                        // Copies the chosen address back into Properties under
                                        // plain keys such as street, phone and city, each
                                        // overwritten on every order.
                                        if (Application.Current.Properties.ContainsKey("street"))
                                        {
                                            Application.Current.Properties.Remove("street");
                                            Application.Current.Properties["street"] = street;
                                        }
                                        else
                                        {
                                            Application.Current.Properties["street"] = street;
                                        }

                                        if (Application.Current.Properties.ContainsKey("phone"))
                                        {
                                            Application.Current.Properties.Remove("phone");
                                            Application.Current.Properties["phone"] = phone;
                                        }
                                        else
                                        {
                                            Application.Current.Properties["phone"] = phone;
                                        }

                                        if (Application.Current.Properties.ContainsKey("firstname"))
                                        {
                                            Application.Current.Properties.Remove("firstname");
                                            Application.Current.Properties["firstname"] = firstname;
                                        }
                                        else
                                        {
                                            Application.Current.Properties["firstname"] = firstname;
                                        }

                                        if (Application.Current.Properties.ContainsKey("lastname"))
                                        {
                                            Application.Current.Properties.Remove("lastname");
                                            Application.Current.Properties["lastname"] = lastname;
                                        }
                                        else
                                        {
                                            Application.Current.Properties["lastname"] = lastname;
                                        }

                                        if (Application.Current.Properties.ContainsKey("city"))
                                        {
                                            Application.Current.Properties.Remove("city");
                                            Application.Current.Properties["city"] = city;
                                        }
                                        else
                                        {
                                            Application.Current.Properties["city"] = city;
                                        }
                                        if (Application.Current.Properties.ContainsKey("region"))
                                        {
                                            Application.Current.Properties.Remove("region");
                                            Application.Current.Properties["region"] = region;
                                        }
                                        else
                                        {
                                            Application.Current.Properties["region"] = region;
                                        }
                                        if (Application.Current.Properties.ContainsKey("email"))
                                        {
                                            Application.Current.Properties.Remove("email");
                                            Application.Current.Properties["email"] = email;
                                        }
                                        else
                                        {
                                            Application.Current.Properties["email"] = email;
                                        }
                                        #endregion
                                        #region BillShipping Mailing address
                                        // Builds the billing and shipping HTML cells for the
                                        // confirmation mail. Both are filled from the same single
                                        // address, and the name, street, city, postcode and phone
                                        // are inserted into the markup as they are, without HTML
                                        // encoding.
                                        mailaddress = "<td class='address-details' style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif; vertical-align:top; padding: 10px 10px 10px 0; width: 50 %;'>" +
                                                   "       <h3 style='font-weight:300;line-height:1.1;font-size:18px;margin-bottom:10px;margin-top:0'> Billing Info </h3>" +
                                        "           <p style='margin-top:0;margin-bottom:10px' > " + firstname.ToString() + " " + lastname.ToString() + "<br>" +
                                               "               " + street.ToString() + "<br>" +
                                               "               " + city.ToString() + ", " + city.ToString() + ", " + postcode.ToString() + " <br>" +
                                               "               Bangladesh <br>" +
                                               "               T: <a href='tel:" + phone.ToString() + "' style='color:#1979c3;text-decoration:none' rel='noreferrer' target='_blank'> " + phone.ToString() + " </a>" +
                                           "           </p>" +
                                       "</td>" +
                                       "<td class='address-details' style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif; vertical-align:top; padding: 10px 10px 10px 0; width: 50 %;'>" +
                                       "       <h3 style='font-weight:300;line-height:1.1;font-size:18px;margin-bottom:10px;margin-top:0'> Shipping Info </h3>" +
                                       "           <p style='margin-top:0;margin-bottom:10px' > " + firstname.ToString() + " " + lastname.ToString() + "<br>" +
                                       "               " + street.ToString() + "<br>" +
                                       "               " + city.ToString() + ", " + city.ToString() + ", " + postcode.ToString() + " <br>" +
                                       "               Bangladesh <br>" +
                                       "               T: <a href='tel:" + phone.ToString() + "' style='color:#1979c3;text-decoration:none' rel='noreferrer' target='_blank'> " + phone.ToString() + " </a>" +
                                   "           </p>" +
                               "</td>";
                                        #endregion
                                        #region  Get Selected Products From db

                                        // cartAPIstr collects one JSON object per priced cart
                                        // item. It is inserted between the square brackets of the
                                        // order's items array further down.
                                        string cartAPIstr = "";

                                        // TotalTaxAmount starts at zero on every button press and
                                        // sums the tax of all taxed items. The grand total and the
                                        // order's tax fields use it.
                                        decimal TotalTaxAmount = new decimal();
                                        TotalTaxAmount = 0;
                                        // taxPercent and taxPrice are set again for each item, and
                                        // each item's JSON reads them straight away.
                                        string taxPercent = "0";
                                        decimal taxPrice = 0;
                                        // Reads every row of the local cart table. An empty cart
                                        // leaves the item list, the mail rows and the tax total
                                        // empty, and the order is still posted with whatever
                                        // subtotal Properties holds.
                                        var items = await _cartDatabase.GetItemsAsync();
                                        if (items.Count > 0)
                                        {
                                            // totalItems counts every cart row, and totalQty sums
                                            // every row's Quantity. Rows whose price is "0", which
                                            // are left out of the item list below, still count in
                                            // both.
                                            totalItems = items.Count;
                                            totalQty = 0;
                                            foreach (var item in items)
                                            {
                                                totalQty += item.Quantity;
                                                #region 
                                                // These page fields hold the current item as text.
                                                // Their values are cleared at the end of each pass.
                                                CartName = item.Name.ToString();
                                                // CartPrice is the item's CartPrice converted to
                                                // text, whatever the quantity. The later parsing and
                                                // the JSON both use this text.
                                                CartPrice = (item.Quantity.ToString() == "0.5"
                                                    ? item.CartPrice.ToString()
                                                    : item.CartPrice.ToString());
                                                CartItemId = item.Item_ID.ToString();
                                                CartQty = item.Quantity.ToString();
                                                CartSku = item.Sku.ToString();
                                                // price_incl_tax starts each item at the plain cart
                                                // price. Only a non-zero tax below raises it.
                                                price_incl_tax = item.CartPrice;
                                                #endregion
                                                #region TaxClass Management

                                                // An IsTaxClass of "0" marks an untaxed item. Any
                                                // other value is taxed, but only when a Rate was
                                                // found.
                                                if (item.IsTaxClass != "0")
                                                {
                                                    if (Rate != "")
                                                    {
                                                        // Tax equals the rate as a percentage of the price.
                                                        // For example, Rate "5" and CartPrice "200" give 5 /
                                                        // 100 × 200 = 10, so taxPrice and base_tax_amount
                                                        // are both 10.
                                                        taxPrice = decimal.Divide(Convert.ToDecimal(Rate), 100) *
                                                                       Convert.ToDecimal(CartPrice);
                                                        base_tax_amount = decimal.Divide(Convert.ToDecimal(Rate), 100) *
                                                                          Convert.ToDecimal(CartPrice);
                                                        // The running total gains this item's tax. In the
                                                        // example it grows by 10.
                                                        TotalTaxAmount += base_tax_amount;
                                                        // With a non-zero tax, the price including tax
                                                        // becomes tax plus cart price. In the example that
                                                        // is 10 + 200 = 210, which is sent as
                                                        // base_row_total_incl_tax.
                                                        if (base_tax_amount != 0)
                                                        {
                                                            price_incl_tax = base_tax_amount + item.CartPrice;
                                                        }

                                                        // The percentage is sent as text. It is copied from
                                                        // Rate only on this taxed path; the other paths
                                                        // reset it to "0".
                                                        taxPercent = Rate;
                                                    }
                                                    else
                                                    {
                                                        // No rate is known, so the item carries zero tax.
                                                        // The += 0 lines leave the totals and price_incl_tax
                                                        // exactly as they were.
                                                        taxPrice = 0;
                                                        TotalTaxAmount += 0;
                                                        price_incl_tax += 0;
                                                        taxPercent = "0";
                                                        base_tax_amount += 0;
                                                    }
                                                }
                                                else
                                                {
                                                    // Untaxed item: the same zeroing as the no-rate
                                                    // case, so the item's JSON shows zero tax and a 0
                                                    // percent rate.
                                                    taxPrice = 0;
                                                    TotalTaxAmount += 0;
                                                    price_incl_tax += 0;
                                                    taxPercent = "0";
                                                    base_tax_amount += 0;
                                                }
                                                #endregion
                                                #region item list
                                                // Items priced "0" are left out of both the JSON
                                                // item list and the mail table.
                                                if (CartPrice != "0")
                                                {
                                                    // Appends one item object. Numbers are concatenated
                                                    // as .NET formats them, while name and sku go
                                                    // through JsonConvert.ToString with a single-quote
                                                    // delimiter so that quotes inside them are escaped.
                                                    // item_id and product_id both carry the cart's
                                                    // Item_ID. Each object and its last property end
                                                    // with a comma, which the Json.NET parser below
                                                    // accepts.
                                                    cartAPIstr = cartAPIstr + "{" +
                                                                 "'base_original_price': " + CartPrice + "," +
                                                                 "'base_price': " + CartPrice + "," +
                                                                 "'base_price_incl_tax': " + CartPrice + "," +
                                                                 "'base_row_invoiced': " + CartPrice + "," +
                                                                 "'base_row_total': " + CartPrice + "," +
                                                                 "'base_tax_amount': " + taxPrice + "," +
                                                                 "'base_tax_invoiced': " + taxPrice + "," +
                                                                 "'base_row_total_incl_tax': " +
                                                                 price_incl_tax + "," +
                                                                 "'discount_amount': 0," +
                                                                 "'discount_percent': 0," +
                                                                 "'free_shipping': 0,"+
                                                                 "'is_virtual': 0," +
                                                                 "'item_id': " + CartItemId + "," +
                                                                 "'name': " + JsonConvert.ToString(item.Name.ToString(), '\'') + "," +
                                                                 "'original_price': " + CartPrice + "," +
                                                                 "'price': " + CartPrice + "," +
                                                                 "'price_incl_tax': " + CartPrice + "," +
                                                                 "'product_id': " + CartItemId + "," +
                                                                 "'product_type': 'simple'," +
                                                                 "'qty_ordered': " + item.Quantity + "," +
                                                                 "'row_total': " + CartPrice + "," +
                                                                 "'row_total_incl_tax': " + CartPrice + "," +
                                                                 "'sku': " + JsonConvert.ToString(item.Sku.ToString(), '\'') + "," +
                                                                 "'store_id': " + store_id + "," +
                                                                 "'tax_amount': " + taxPrice + "," +
                                                                 "'tax_invoiced': " + taxPrice + "," +
                                                                 "'tax_percent': " + taxPercent + "," +
                                                                 "},";

                                                    // The mail row shows the cart price without tax,
                                                    // taken straight from the item rather than from the
                                                    // text field.
                                                    var prc = item.CartPrice;
                                                    #region Product List
                                                    // Appends one table row per priced item to the
                                                    // mailbody field. The name, SKU and quantity go into
                                                    // the HTML unencoded.
                                                    mailbody += "<tbody>" +
                                                                "<tr>" +
                                                                "   <td class='item-info' style='font-family:'Open Sans','Helvetica Neue',Helvetica,Arial,sans-serif; vertical-align:top; padding: 10px; border-top:1px solid #d1d1d1;'>" +
                                                                "       <p class='product-name' style= 'margin-top:0;font-weight:700;margin-bottom:5px'> " + item.Name.ToString() + " </p>" +
                                                                "       <p class='sku' style = 'margin-top:0;margin-bottom:0'> SKU: " + item.Sku.ToString() + " </p>" +
                                                                "   </td>" +
                                                                "   <td class='item-qty' style='font-family:'Open Sans','Helvetica Neue',Helvetica,Arial,sans-serif;vertical-align:top;padding:10px;border-top:1px solid #d1d1d1;text-align:center'> " + item.Quantity.ToString() + " </td>" +
                                                                "   <td class='item-price' style='font-family:'Open Sans','Helvetica Neue',Helvetica,Arial,sans-serif;vertical-align:top;padding:10px;border-top:1px solid #d1d1d1;text-align:right'>" +
                                                                "       <span class='price'>৳ " + prc + " </span>" +
                                                                "   </td>" +
                                                                "</tr></tbody>";
                                                    #endregion
                                                }
                                                #endregion
                                                #region reset prpoerty
                                                // Clears the per-item fields, so that values from
                                                // one item cannot leak into the next.
                                                // base_tax_amount is reset here, while
                                                // price_incl_tax is reset at the start of the next
                                                // pass instead.
                                                CartName = "";
                                                CartPrice = "";
                                                CartItemId = "";
                                                CartQty = "";
                                                CartSku = "";
                                                base_tax_amount = 0;

                                                #endregion
                                            }
                                        }
                                        // The subtotal comes from Properties when present.
                                        // Otherwise the subprice field keeps its current value.
                                        if (Application.Current.Properties.ContainsKey("subprice"))
                                        {
                                            subprice =
                                                Convert.ToDecimal(Application.Current.Properties["subprice"]
                                                    .ToString());

                                        }
                                        //IF Check Discount amount
                                        if (Application.Current.Properties.ContainsKey("Discount_amount"))
                                        {
                                            // The discount is read as an int. When a discount is
                                            // present, the grand total is subtotal minus discount
                                            // plus delivery plus tax: 500 − 50 + 60 + 10 = 520.
                                            disamount = Convert.ToInt32(Application.Current.Properties["Discount_amount"]
                                                .ToString());
                                            grandTotal = subprice - disamount + deliveryChr + TotalTaxAmount;
                                        }
                                        else
                                        {
                                            // Without the Discount_amount key, grandTotal is
                                            // subtotal plus delivery plus tax, with no discount
                                            // subtracted. The disamount field is still written
                                            // into the JSON discount fields as it stands.
                                            grandTotal = subprice + deliveryChr + TotalTaxAmount;
                                        }

                                        #endregion
                                        #region Place Order
                                        // The selected item's text is used as the payment method
                                        // code. It is sent to the server and compared with
                                        // "cashondelivery" for the mail.
                                        string paymentMethod = RbnPaymentMethod.SelectedItem.ToString();
                                        // Builds the whole order as one single-quoted JSON text.
                                        // It holds an entity with the totals, the items array, a
                                        // billing address, the payment method, and one shipping
                                        // assignment whose address repeats the billing one.
                                        // Currency is fixed to BDT, the country to BD and the
                                        // shipping method to freeshipping_freeshipping.
                                        var jsonPostOrder =
                                            "{\r\n" +
                                            "   'entity': {" +
                                            "'base_currency_code': 'BDT'," +
                                            "'base_discount_amount': " + disamount + "," +
                                            "'base_grand_total': " + grandTotal + "," +
                                            "'base_shipping_amount': " + deliveryChr + "," +
                                            "'base_subtotal': " + subprice + "," +
                                            "'base_tax_amount': " + TotalTaxAmount + "," +
                                            "'base_tax_invoiced': " + TotalTaxAmount + "," +
                                            "'customer_email': " + JsonConvert.ToString(email.ToString(), '\'') + "," +
                                            "'customer_firstname': " + JsonConvert.ToString(firstname.ToString(), '\'') + "," +
                                            "'customer_group_id': " + group_id + "," +
                                            "'customer_is_guest': 0," +
                                            "'customer_lastname': " + JsonConvert.ToString(lastname.ToString(), '\'') + "," +
                                            "'customer_note_notify': 0," +
                                            "'discount_amount': " + disamount + "," +
                                            "'email_sent': 1," +
                                            "'grand_total': " + grandTotal + "," +
                                            "'is_virtual': 0," +
                                            "'order_currency_code': 'BDT'," +
                                            "'shipping_amount': " + deliveryChr + "," +
                                            "'shipping_description': 'Free Shipping - Free'," +
                                            "'state': 'new'," +
                                            "'status': 'pending'," +
                                            "'store_currency_code': 'BDT'," +
                                            "'store_id': " + store_id + "," +
                                            "'store_name': 'Main Website Main Website Store'," +
                                            "'subtotal': " + subprice + "," +
                                            "'subtotal_incl_tax': 0," +
                                            "'shipping_incl_tax': 0," +
                                            "'base_shipping_incl_tax': 0," +
                                            "'tax_amount': " + TotalTaxAmount + "," +
                                            "'tax_invoiced': " + TotalTaxAmount + "," +
                                            "'total_item_count': " + totalItems + "," +
                                            "'total_qty_ordered': " + totalQty + "," +
                                            "'weight': 0," +
                                            "'items': [" + cartAPIstr + "]," +
                                            "'billing_address': {" +
                                            "'address_type': 'billing'," +
                                            "'city': " + JsonConvert.ToString(city.ToString(), '\'') + "," +
                                            "'country_id': 'BD'," +
                                            "'email': " + JsonConvert.ToString(email.ToString(), '\'') + "," +
                                            "'firstname': " + JsonConvert.ToString(firstname.ToString(), '\'') + "," +
                                            "'lastname': " + JsonConvert.ToString(lastname.ToString(), '\'') + "," +
                                            "'postcode': " + JsonConvert.ToString(postcode.ToString(), '\'') + "," +
                                            "'region': " + JsonConvert.ToString(region.ToString(), '\'') + "," +
                                            "'region_code': " + JsonConvert.ToString(region_code.ToString(), '\'') + "," +
                                            "'region_id': " + region_id + "," +
                                            "'street': [" + JsonConvert.ToString(street.ToString(), '\'') + "]," +
                                            "'telephone': " + JsonConvert.ToString(phone.ToString(), '\'') + "},"+
                                            "'payment': {" +
                                            "'method': " + JsonConvert.ToString(paymentMethod, '\'') + "}," +
                                            "'extension_attributes': {" +
                                            "'shipping_assignments': [{" +
                                            "'shipping': {" +
                                            "'address': {" +
                                            "'address_type': 'shipping'," +
                                            "'city': " + JsonConvert.ToString(city.ToString(), '\'') + "," +
                                            "'country_id': 'BD'," +
                                            "'email': " + JsonConvert.ToString(email.ToString(), '\'') + "," +
                                            "'firstname': " + JsonConvert.ToString(firstname.ToString(), '\'') + "," +
                                            "'lastname': " + JsonConvert.ToString(lastname.ToString(), '\'') + "," +
                                            "'postcode': " + JsonConvert.ToString(postcode.ToString(), '\'') + "," +
                                            "'region': " + JsonConvert.ToString(region.ToString(), '\'') + "," +
                                            "'region_code': " + JsonConvert.ToString(region_code.ToString(), '\'') + "," +
                                            "'region_id': " + region_id + "," +
                                            "'street': [" + JsonConvert.ToString(street.ToString(), '\'') + "]," +
                                            "'telephone': " + JsonConvert.ToString(phone.ToString(), '\'') + "}," +
                                            "'method': 'freeshipping_freeshipping'          "+
                                            "}"+
                                            "}]," +
                                            "}}}";

                                        // The button is already disabled at this point from the
                                        // start of this branch; this keeps it off while the post
                                        // is made.
                                        btnPlaceOrder.IsEnabled = false;

                                        // Json.NET's parser reads the single-quoted,
                                        // comma-trailing text. A malformed string throws here,
                                        // before anything is posted, and lands in the catch below.
                                        // ToString then writes the object back out as standard
                                        // double-quoted JSON.
                                        JObject joe = JObject.Parse(jsonPostOrder);

                                        // The returned object supplies increment_id, which the
                                        // customer sees in the SMS, the mail and the confirmation
                                        // page, and entity_id, which is stored in Properties. From
                                        // this call on, the order exists on the server.
                                        var orderid = await _apiCategory.PostCustomersOrderAsync(joe.ToString());

                                        #endregion
                                        #region Send SMS
                                        //Send SMS
                                        string smsPhoneNumber = "";
                                        // An 11-character number gets 88 put in front, making 13
                                        // characters. Numbers of any other length are sent
                                        // unchanged.
                                        if (SmsPhoneNumber.Length == 11)
                                        {
                                            smsPhoneNumber = "88" + SmsPhoneNumber;
                                        }
                                        else
                                        {
                                            smsPhoneNumber = SmsPhoneNumber;
                                        }

                                        // The text includes the order's increment_id and is
                                        // URL-encoded on the next lines before it goes into the
                                        // query string.
                                        string msgSender = "Thank you placing an order with us." +
                                                           "OrderID is:" + orderid.increment_id + "." +
                                                           "You will receive a phone call to verify the order verbally." +
                                                           "We appreciate your co-operation-Harbor Grocer Team.";
                                        // Only the recipient and the message are URL-encoded.
                                        // Every other parameter is joined into the query string as
                                        // written.
                                        string to = HttpUtility.UrlEncode(smsPhoneNumber);
                                        string message = HttpUtility.UrlEncode(msgSender);
                                        // Both values are concatenated into the query string
                                        // unencoded, so they must not contain characters that need
                                        // URL escaping.
                                        string api_token = "YOUR_SMS_API_TOKEN";
                                        string sID = "YOUR_SMS_SID";
                                        // The SMS is sent as a GET request, with every parameter
                                        // in the URL built from the configured address plus "?".
                                        string url = AppConfiguration.SmsApiAddress + "?";
                                        string parameters = "api_token=" + api_token + "&sid=" + sID + "&sms=" + message +
                                                            "&msisdn=" + to + "&csms_id=12345678";

                                        // The order is placed by now: a failed SMS is logged, as a failed mail is, and
                                        // the cart is still emptied and the confirmation shown.
                                        try
                                        {
                                            // The request is created from the full URL. GZip
                                            // decompression is turned on so that a compressed
                                            // response body can be read.
                                            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url + parameters);
                                            request.AutomaticDecompression = DecompressionMethods.GZip;
                                            using (HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync())
                                            {
                                                using (Stream stream = response.GetResponseStream())
                                                using (StreamReader reader = new StreamReader(stream))
                                                {
                                                    // The response text is read to the end and then
                                                    // discarded. Only a thrown exception changes what
                                                    // happens next.
                                                    string responseText = await reader.ReadToEndAsync();
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Logs only the message to the console; the order flow
                                            // continues with the mail.
                                            Console.WriteLine("//------------ SMS Error ---: " + ex.Message);
                                        }

                                        #endregion
                                        #region EmailSend
                                        // The recipient name shown in the mail is the first and
                                        // last name joined by a space.
                                        string sendmailRec = firstname.ToString() + " " + lastname.ToString();
                                        // Passes the order number, the address and item HTML built
                                        // above, and the totals as text to MailBody. The payment
                                        // code "cashondelivery" is shown as "Cash On Delivery";
                                        // any other code is passed unchanged.
                                        var mailMessage = MailBody(sendmailRec, orderid.increment_id.ToString(),
                                            mailaddress, mailbody,
                                            subprice.ToString(), disamount.ToString(), TotalTaxAmount.ToString(),
                                            grandTotal.ToString(), paymentMethod == "cashondelivery" ? "Cash On Delivery" : paymentMethod,
                                            deliveryChr.ToString());
                                        // No mail is sent when the address's email is null or
                                        // empty. The rest of the success path still runs.
                                        if (!string.IsNullOrEmpty(email))
                                        {
                                            // This call is not wrapped in its own try. If it
                                            // throws, control jumps to the catch below after the
                                            // order already exists on the server, and the steps
                                            // after it are skipped: storing ids, clearing keys,
                                            // emptying the cart and navigating.
                                            await AllSendMail.SendMailUsingMailkit(email.ToString().Trim(),
                                                "invoice@shop.example", "",
                                                "sales@shop.example",
                                                "Your Harbor Grocer order confirmation", mailMessage);
                                        }
                                        #endregion

                                        ////SET Property
                                        #region SET Property
                                        if (Application.Current.Properties.ContainsKey("order_entry_id"))
                                        {
                                            // Stores the server's entity id and increment id in
                                            // Properties, replacing those of any earlier order.
                                            Application.Current.Properties.Remove("order_entry_id");
                                            Application.Current.Properties["order_entry_id"] = orderid.entity_id.ToString();
                                        }
                                        else
                                        {
                                            Application.Current.Properties["order_entry_id"] = orderid.entity_id.ToString();
                                        }

                                        if (Application.Current.Properties.ContainsKey("order_increment_id"))
                                        {
                                            Application.Current.Properties.Remove("order_increment_id");
                                            Application.Current.Properties["order_increment_id"] =
                                                orderid.increment_id.ToString();
                                        }
                                        else
                                        {
                                            Application.Current.Properties["order_increment_id"] = orderid.increment_id.ToString();
                                        }


                                        //Remove Coupon Code and its discount
                                        if (Application.Current.Properties.ContainsKey("CouponCode"))
                                        {
                                            // Clears the coupon and its discount, so the next
                                            // order starts with no discount. Dictionary Remove on
                                            // a key that is absent just returns false, which is
                                            // why Discount_amount needs no ContainsKey check.
                                            Application.Current.Properties.Remove("CouponCode");
                                        }
                                        Application.Current.Properties.Remove("Discount_amount");


                                        //Remove ChkAgreed  option and bool value
                                        if (Application.Current.Properties.ContainsKey("ChkAgreed"))
                                        {
                                            // Removes the stored agreement and payment method, so
                                            // the next checkout asks for both again.
                                            Application.Current.Properties.Remove("ChkAgreed");
                                        }

                                        //Remove SelectedPayment Method
                                        if (Application.Current.Properties.ContainsKey("SelectedPaymentMethod"))
                                        {
                                            // Together with the from_page removal below, this
                                            // leaves none of the checkout-return keys behind after
                                            // a successful order.
                                            Application.Current.Properties.Remove("SelectedPaymentMethod");
                                        }

                                        //Remove the page a guest was sent to sign in from
                                        Application.Current.Properties.Remove("from_page");
                                        #endregion
                                        ////Now EMpty Cart table
                                        #region Empty Cart Database
                                        await _cartDatabase.TruncateTableAsync();
                                        #endregion
                                        #region Redirect  from  Place Order Page to Order Confirmation Page
                                        // The cart is emptied before this push, so the
                                        // confirmation page opens with an empty local cart. It is
                                        // pushed onto the current navigation stack rather than
                                        // shown modally.
                                        await Navigation.PushAsync(new OrderConfirmation(orderid.increment_id.ToString(), paymentMethod));
                                        #endregion
                                    }
                                    else
                                    {
                                        #region Redirect  to  Add Address  Page
                                        ////Save add address to state for redirecting after login
                                        if (Application.Current.Properties.ContainsKey("from_page"))
                                        {
                                            // Same return marker as the other redirects. Here
                                            // nothing is posted, because this branch runs only
                                            // when the first address read found no rows.
                                            Application.Current.Properties.Remove("from_page");
                                            Application.Current.Properties["from_page"] = "ConfirmOrder";
                                        }
                                        else
                                        {
                                            Application.Current.Properties["from_page"] = "ConfirmOrder";
                                        }

                                        // Opens the address form modally. The finally below still
                                        // restores the indicator and the button.
                                        await Navigation.PushModalAsync(new NavigationPage(new AddAddress()));
                                        #endregion
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Restores the UI for another attempt. The finally repeats the
                                    // same three assignments, and both run.
                                    aiLayout.IsVisible = false;
                                    ai.IsRunning = false;
                                    btnPlaceOrder.IsEnabled = true;
                                    Console.WriteLine("//------------ Error ---: " + ex.Message);
                                    // Shows the exception message to the user through the platform
                                    // IMessage service, then reports the exception to App Center
                                    // as a handled error.
                                    DependencyService.Get<IMessage>().ShortAlert("Error code:" + ex.Message);
                                    Crashes.TrackError(ex);
                                }
                                finally
                                {
                                    // Runs after success, redirect or failure alike, so the button
                                    // is usable again even after navigating to the confirmation
                                    // page.
                                    aiLayout.IsVisible = false;
                                    ai.IsRunning = false;
                                    btnPlaceOrder.IsEnabled = true;
                                }
                            }
                        }
                        else
                        {
                            #region Redirect to Mobile Login
                            ////Save login page state for redirecting after login
                            if (Application.Current.Properties.ContainsKey("from_page"))
                            {
                                // A missing IsAuthenticate key is treated the same as false: the
                                // return marker is saved and the login page opens.
                                Application.Current.Properties.Remove("from_page");
                                Application.Current.Properties["from_page"] = "ConfirmOrder";
                            }
                            else
                            {
                                Application.Current.Properties["from_page"] = "ConfirmOrder";
                            }

                            // Same modal login page as the false branch. The handler then ends
                            // without posting.
                            await Navigation.PushModalAsync(new NavigationPage(new MobileLogin()));
                            #endregion
                        }
                        #endregion
                    }
                    else
                    {
                        // Shown when the payment method is chosen but the box is not ticked. The
                        // payment choice has already been saved to Properties.
                        await DisplayAlert("Alert", "Please read Terms & Conditions and check the box.", "OK");
                    }
                }
                else
                {
                    // No payment method selected: nothing is saved and the handler ends after the
                    // alert and a console line.
                    await DisplayAlert("Alert", "Please choose your payment method.", "OK");
                    Console.WriteLine("Else");
                }
            }
            catch (Exception ex)
            {
                // Catches failures from the validation, Properties and redirect steps outside the
                // inner try. It hides the indicator but leaves the button's enabled state as it
                // was.
                aiLayout.IsVisible = false;
                ai.IsRunning = false;
                Console.WriteLine("//------------ Error ---: " + ex.Message);
                // Same reporting as the inner catch: a short alert with the message, then an App
                // Center error report.
                DependencyService.Get<IMessage>().ShortAlert("Error code:" + ex.Message);
                Crashes.TrackError(ex);
            }
        }
    }
}
