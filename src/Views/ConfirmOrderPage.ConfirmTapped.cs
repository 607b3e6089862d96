/*
 * Places an order when the confirm control is tapped. It first checks that a payment method is
 * chosen, that the terms box is ticked and that Application.Current.Properties marks the user as
 * authenticated. Users who are not authenticated go to a login page, and users with no stored
 * address go to an address page. Otherwise it reads the stored address and cart rows from local
 * databases, works out per-item and total tax from the stored Rate, builds a single-quoted JSON
 * order text and an HTML mail body, and posts the order through _apiCategory. The returned order
 * numbers feed an SMS request, a confirmation mail, new Properties entries and the final
 * navigation, and the cart table is emptied before that navigation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CalmeTo.Data;
using CalmeTo.Models;
using CalmeTo.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
    public partial class ConfirmOrderPage : ContentPage
    {
        //--------Strat Confirm Button Click-----------------
        async void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            //--Select the payment Methos and send it to Confimr Order Page----
            try
            {
                // SelectedIndex is -1 when no radio option is chosen, so only an actual choice
                // gets past this point. With no choice the user sees the payment-method alert and
                // nothing is stored.
                if (RbnPaymentMethod.SelectedIndex >= 0)
                {
                    // Both branches leave the key holding the selected item's text. Removing it
                    // first gives the same result as overwriting it, so an earlier choice is
                    // always replaced.
                    if (Application.Current.Properties.ContainsKey("SelectedPaymentMethod"))
                    {
                        Application.Current.Properties.Remove("SelectedPaymentMethod");
                        Application.Current.Properties["SelectedPaymentMethod"] = RbnPaymentMethod.SelectedItem.ToString();
                    }
                    else
                    {
                        Application.Current.Properties["SelectedPaymentMethod"] = RbnPaymentMethod.SelectedItem.ToString();
                    }
                    // The agreement is checked only after the payment method has been stored. A
                    // user who picked a method but did not tick the box still has the method saved
                    // in Properties.
                    if (chkAgreed.IsChecked == true)
                    {
                        // Stores true under ChkAgreed whether or not the key already exists. The
                        // entry is removed again after a successful order.
                        if (Application.Current.Properties.ContainsKey("ChkAgreed"))
                        {
                            Application.Current.Properties.Remove("ChkAgreed");
                            Application.Current.Properties["ChkAgreed"] = true;
                        }
                        else
                        {
                            Application.Current.Properties["ChkAgreed"] = true;
                        }
                        //--  Check USer is loggedIn or Not -----
                        if (Application.Current.Properties.ContainsKey("IsAuthenticate"))
                        {
                            // Convert.ToBoolean accepts a stored bool or the strings
                            // "True"/"False". Any other stored string throws a FormatException,
                            // which the outer catch reports as an error toast.
                            if (Convert.ToBoolean(Application.Current.Properties["IsAuthenticate"]))
                            {
                                //--- If user LoggedIn then check the AddressDatabase and place the USer's address. ---
                                try
                                {
                                    //------Check that the USer will insert an address or not ------//
                                    var _user = await _addressDatabase.GetItemsAsync();
                                    // An empty address table sends the user to the AddAddress page
                                    // in the else branch below. In that case no order is built.
                                    if (_user.Count > 0)
                                    {
                                        // The spinner is shown and the button disabled before the
                                        // slow database and network work starts, so a second tap
                                        // cannot start another order. The finally block below
                                        // turns both back.
                                        aiLayout.IsVisible = true; ai.IsRunning = true;btnPlaceOrder.IsEnabled=false;
                                        //----- Retrive Shipping Rate to add tax amount -----------
                                        string Rate = "";
                                        // Rate stays an empty string when the key is missing.
                                        // Further down, an empty Rate means every item gets zero
                                        // tax.
                                        if (Application.Current.Properties.ContainsKey("Rate"))
                                        {
                                            Rate = Application.Current.Properties["Rate"].ToString(); 
                                        }
                                        //---- Retreive User Address and Set it in property to pass it to Confirm Order Page ------
                                        List<CustomerAddresss> _cart = await _addressDatabase.GetItemsAsync();
                                        // The address rows are read again here and copied into the
                                        // page fields that the mail, the order text and the stored
                                        // Properties use below.
                                        if (_cart.Count > 0)
                                        {
                                            foreach (CustomerAddresss items in _cart)
                                            {
                                                
                                                // The loop overwrites the fields on every pass, so
                                                // with several stored addresses the last row's
                                                // values are the ones used.
                                                cusmoter_id = items.CustomerID;
                                                address_id = items.Address_id;
                                                city = items.City.ToString();
                                                // A null Postcode, Region or Region_code keeps the
                                                // field's current value, and a Region_id of 0 is
                                                // treated the same way as a missing one. For
                                                // example, a row with Region_id 0 leaves an earlier
                                                // region_id of 5 unchanged.
                                                postcode = (items.Postcode!=null)? items.Postcode.ToString(): postcode.ToString();
                                                region = (items.Region != null) ? items.Region : region;
                                                region_id = (items.Region_id != 0) ? items.Region_id : region_id;
                                                region_code = (items.Region_code != null) ? items.Region_code.ToString() : region_code.ToString();
                                                street = items.Street.ToString();
                                                phone = items.Phone.ToString();
                                                firstname = items.FirstName.ToString();
                                                lastname = items.LastName.ToString();
                                                email = items.Email.ToString();
                                            }
                                        }
                                        else
                                        {
                                            // Sets from_page to "ConfirmOrder" before the address
                                            // page opens modally. The entry is removed again after
                                            // a successful order.
                                            if (Application.Current.Properties.ContainsKey("from_page"))
                                            {
                                                Application.Current.Properties.Remove("from_page");
                                                Application.Current.Properties["from_page"] = "ConfirmOrder";
                                            }
                                            else
                                            {
                                                Application.Current.Properties["from_page"] = "ConfirmOrder";
                                            }
                                            // Execution continues after this modal push, so the
                                            // order steps below still run with whatever values the
                                            // page fields already hold.
                                            await Navigation.PushModalAsync(new NavigationPage(new AddAddress()));
                                        }
                                        //--- Assign Variable to property for Insert Session ------
                                        if (Application.Current.Properties.ContainsKey("street"))
                                        {
                                            // Each address field below is copied into Properties
                                            // under its own lowercase key. Remove followed by set
                                            // gives the same result as a plain set, so each key
                                            // ends up with the current field value.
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
                                        // The first and last names stored here are the same values
                                        // that go into the order text and the customer name of the
                                        // mail below.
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
                                        // region may be the value left in the field when the
                                        // stored row had a null Region, as set in the address loop
                                        // above.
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
                                        //-------- End Assigning --------

                                        //---- Mailing Address --------
                                        mailaddress = "<td class='address-details' style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif; vertical-align:top; padding: 10px 10px 10px 0; width: 50 %;'>" +
                                                "       <h3 style='font-weight:300;line-height:1.1;font-size:18px;margin-bottom:10px;margin-top:0'> Billing Info </h3>" +
                            	     "           <p style='margin-top:0;margin-bottom:10px' > " + firstname.ToString()+" "+ lastname.ToString() +"<br>" +
                              	    "               " + street.ToString() +"<br>" +
                              	    "               " + city.ToString() +", "+ city.ToString() +", " + postcode.ToString() +" <br>" +
                              	    "               Bangladesh <br>" +
                              	   "               T: <a href='tel:"+ phone.ToString() +"' style='color:#1979c3;text-decoration:none' rel='noreferrer' target='_blank'> "+ phone.ToString() +" </a>" +
                               "           </p>" + "</td>" +
                            "<td class='address-details' style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif; vertical-align:top; padding: 10px 10px 10px 0; width: 50 %;'>" +
                                "       <h3 style='font-weight:300;line-height:1.1;font-size:18px;margin-bottom:10px;margin-top:0'> Shipping Info </h3>" +
                            	     "           <p style='margin-top:0;margin-bottom:10px' > " + firstname.ToString() +" "+ lastname.ToString() +"<br>" +
                              	    "               " + street.ToString() +"<br>" +
                              	    "               " + city.ToString()+", "+ city.ToString() +", " + postcode.ToString() +" <br>" +
                              	    "               Bangladesh <br>" +
                              	   "               T: <a href='tel:"+ phone.ToString() +"' style='color:#1979c3;text-decoration:none' rel='noreferrer' target='_blank'> "+ phone.ToString() +" </a>" +
                               "           </p>" +  "</td>";
                                        
                                        //--------- End ---------//
                                        // ---- Add Cart Items to Variable ---
                                        string cartAPIstr = "";decimal TotalTaxAmount = 0;
                                        // tax_percent and TaxAmount are set again for every item.
                                        // TotalTaxAmount adds up across items and later goes into
                                        // the grand total and the order-level tax fields.
                                        string tax_percent ="0"; decimal TaxAmount = 0;
                                        // Cart rows come from the local cart database. When the
                                        // cart is empty, no items go into the order text or mail
                                        // and totalItems keeps its previous value.
                                        List<Cart> cart = await _cartDatabase.GetItemsAsync();
                                        if (cart.Count > 0)
                                        {
                                            // totalItems counts every cart row, including rows
                                            // whose quantity later keeps them out of the item
                                            // list. totalQty adds up all quantities, so a row with
                                            // quantity 0 adds nothing.
                                            totalItems = cart.Count;
                                            totalQty = 0;
                                            foreach (var items in cart)
                                            {
                                                totalQty += items.Quantity;
                                                // The Cart* fields hold one item's text at a time.
                                                // They are cleared at the end of each pass so that
                                                // values do not carry over to the next row.
                                                CartName = items.Name.ToString();
                                                CartPrice = (items.Quantity.ToString() == "0.5") ? items.CartPrice.ToString() : items.CartPrice.ToString();
                                                CartItemId = items.Item_ID.ToString();
                                                CartQty = items.Quantity.ToString();
                                                CartSku = items.Sku.ToString();
                                                // price_incl_tax starts as the item's CartPrice and
                                                // becomes price plus tax only when the tax computed
                                                // below is non-zero.
                                                price_incl_tax = (items.Quantity.ToString() == "0.5") ? items.CartPrice : items.CartPrice;
                                                // Any IsTaxClass other than the string "0" is taxed,
                                                // including null. With a non-empty Rate the tax is
                                                // Rate percent of CartPrice, not multiplied by
                                                // quantity.
                                                if (items.IsTaxClass!="0")
                                                {
                                                    if(Rate != "")
                                                    {
                                                        // Example: Rate "5" and CartPrice "200" give
                                                        // TaxAmount = 0.05 × 200 = 10. TotalTaxAmount then
                                                        // rises by 10, price_incl_tax becomes 210 and
                                                        // tax_percent becomes "5".
                                                        TaxAmount = ((Convert.ToDecimal(Rate) / 100) * Convert.ToDecimal(CartPrice));
                                                        base_tax_amount = ((Convert.ToDecimal(Rate) / 100) * Convert.ToDecimal(CartPrice));
                                                        TotalTaxAmount += base_tax_amount;
                                                        // A zero tax, for example with Rate "0", leaves
                                                        // price_incl_tax at the plain CartPrice.
                                                        if (base_tax_amount != 0)
                                                        {
                                                            price_incl_tax = base_tax_amount + items.CartPrice;
                                                        }
                                                        tax_percent = Rate;
                                                    }
                                                    else
                                                    {
                                                        // No Rate means no tax for a taxable item. The += 0
                                                        // steps leave the running values unchanged, and
                                                        // base_tax_amount stays 0 because it is reset after
                                                        // every item.
                                                        TaxAmount = 0;
                                                        TotalTaxAmount += 0; price_incl_tax+=0; tax_percent = "0"; base_tax_amount += 0;
                                                    }
                                                       
                                                }
                                                else
                                                {
                                                    // Items with IsTaxClass "0" get the same zero-tax
                                                    // values as taxable items when no Rate is set.
                                                    TaxAmount = 0;
                                                    TotalTaxAmount += 0; price_incl_tax += 0; tax_percent = "0"; base_tax_amount += 0;
                                                }
                                                // Only rows whose quantity text is neither empty nor
                                                // "0" become an order item and a mail row. Tax has
                                                // already been added to TotalTaxAmount above for
                                                // every row, even ones skipped here.
                                                if (items.Quantity.ToString() != "" && items.Quantity.ToString() != "0")
                                                {
                                                    // Each item becomes a single-quoted object followed
                                                    // by ",}," so the joined list ends with trailing
                                                    // commas. Json.NET's lenient parser, used on the
                                                    // whole text below, accepts both. Name and sku go
                                                    // through JsonConvert.ToString with a single-quote
                                                    // delimiter, which escapes any quote they contain.
                                                    // Numbers go in as raw text.
                                                    cartAPIstr += "{'base_original_price': " + CartPrice.ToString() +
                                                            ",'base_price': " + CartPrice.ToString() +
                                                            ",'base_price_incl_tax': " + CartPrice.ToString() +
                                                            ",'base_row_invoiced': " + CartPrice.ToString() +
                                                            ",'base_row_total': " + CartPrice.ToString() +
                                                            ",'base_tax_amount': " + TaxAmount.ToString() +
                                                            ",'base_tax_invoiced': " + TaxAmount.ToString() +
                                                            ",'base_row_total_incl_tax': " + price_incl_tax.ToString() +
                                                            ",'discount_amount': 0" +
                                                            ",'discount_percent': 0" +
                                                            ",'free_shipping': 0" +
                                                            ",'is_virtual': 0" +
                                                            ",'item_id': " + CartItemId.ToString() +
                                                            ",'name': " + JsonConvert.ToString(items.Name.ToString(), '\'') +
                                                            ",'original_price': " + CartPrice.ToString() +
                                                            ",'price': " + CartPrice.ToString() +
                                                            ",'price_incl_tax': " + CartPrice.ToString() +
                                                            ",'product_id': " + CartItemId.ToString() +
                                                            ",'product_type': 'simple'" +
                                                            ",'qty_ordered': " + items.Quantity.ToString() +
                                                            ",'row_total': " + CartPrice.ToString() +
                                                            ",'row_total_incl_tax': " + CartPrice.ToString() +
                                                            ",'sku': " + JsonConvert.ToString(items.Sku.ToString(), '\'') +
                                                            ",'store_id': " + store_id.ToString() +
                                                            ",'tax_amount': " + TaxAmount.ToString() +
                                                            ",'tax_invoiced': " + TaxAmount.ToString() +
                                                            ",'tax_percent': " + tax_percent.ToString() +
                                                            ",},";
                                                    //----- MAil Body cart Data ------
                                                    decimal finalprice = items.CartPrice;
                                                    // Appends one table row per item to the mailbody
                                                    // field, showing name, SKU, quantity and the untaxed
                                                    // CartPrice. The finished rows are passed to
                                                    // MailBody further down.
                                                    mailbody = mailbody + "<tbody><tr>" +
                               "   <td class='item-info' style='font-family:'Open Sans','Helvetica Neue',Helvetica,Arial,sans-serif; vertical-align:top; padding: 10px; border-top:1px solid #d1d1d1;'>"+
                                    "       <p class='product-name' style= 'margin-top:0;font-weight:700;margin-bottom:5px'> "+items.Name.ToString()+" </p>"+
                                    "       <p class='sku' style = 'margin-top:0;margin-bottom:0'> SKU: "+ items.Sku.ToString() + " </p>" +
                               "   </td>" +
                               "   <td class='item-qty' style='font-family:'Open Sans','Helvetica Neue',Helvetica,Arial,sans-serif;vertical-align:top;padding:10px;border-top:1px solid #d1d1d1;text-align:center'> " + items.Quantity.ToString() +" </td>" +
                               "   <td class='item-price' style='font-family:'Open Sans','Helvetica Neue',Helvetica,Arial,sans-serif;vertical-align:top;padding:10px;border-top:1px solid #d1d1d1;text-align:right'>" +
                                   "       <span class='price'>৳ " + finalprice.ToString()+" </span>" +
                               "   </td></tr></tbody>";
                                                    //---- End  -------
                                                }
                                                // Clears the per-item fields and base_tax_amount so
                                                // that the zero-tax branches of the next item start
                                                // from empty text and 0.
                                                CartName = "";CartPrice = "";CartItemId = "";CartQty = "";CartSku = ""; base_tax_amount=0;
                                                
                                            }
                                        }
                                        //--- End --------- --//
                                        //---- Retrieve Cart Subtotal , Tax ,Discount and Gradtotal and Pass to API ----
                                        if (Application.Current.Properties.ContainsKey("subprice"))
                                        {
                                            // subprice keeps its earlier field value when
                                            // Properties has no subprice entry. Convert.ToDecimal
                                            // throws on text that is not a number, and the inner
                                            // catch handles it.
                                            subprice = Convert.ToDecimal(Application.Current.Properties["subprice"].ToString());
                                        }
                                        if (Application.Current.Properties.ContainsKey("Discount_amount"))
                                        {
                                            // The discount is parsed with Convert.ToInt32, so text
                                            // such as "12.5" throws a FormatException instead of
                                            // being rounded.
                                            disamount = Convert.ToInt32(Application.Current.Properties["Discount_amount"].ToString());
                                            // Example: subprice 1000, disamount 100, deliveryChr
                                            // 50 and TotalTaxAmount 10 give grandTotal = (1000 −
                                            // 100) + 50 + 10 = 960. Without a Discount_amount key
                                            // the same values give 1060, and disamount keeps its
                                            // field value for the order text.
                                            grandTotal = ((subprice - disamount) + deliveryChr)+TotalTaxAmount;
                                        }
                                        else
                                        {
                                            grandTotal = (subprice + deliveryChr)+TotalTaxAmount;
                                        }
                                        //------ End ------

                                        //------ Check the Payment Method and Pass to API--------
                                        string paymentMethod = "";
                                        // The selected option's text is sent as the payment method
                                        // code. It is also compared with "cashondelivery" when the
                                        // mail label is chosen.
                                        paymentMethod = RbnPaymentMethod.SelectedItem.ToString();
                                        // Builds the whole order as one single-quoted JSON text.
                                        // It holds the totals, customer fields, the joined item
                                        // list, a billing address, the payment method and a
                                        // shipping assignment with the same address. Every
                                        // customer string goes through JsonConvert.ToString with a
                                        // single-quote delimiter so quotes inside names or streets
                                        // stay escaped.
                                        string orderdata = "{\r\n" +
                                        "                                    'entity': {'base_currency_code': 'BDT'" +
                                        ",'base_discount_amount': " + disamount.ToString() +
                                        ",'base_grand_total': " + grandTotal.ToString() +
                                        ",'base_shipping_amount': " + deliveryChr.ToString() + 
                                        ",'base_subtotal': " + subprice.ToString() +
                                        ",'base_tax_amount': " + TotalTaxAmount.ToString() +
                                        ",'base_tax_invoiced': " + TotalTaxAmount.ToString() +
                                        ",'customer_email': " + JsonConvert.ToString(email.ToString(), '\'') +
                                        ",'customer_firstname': " + JsonConvert.ToString(firstname.ToString(), '\'') +
                                        ",'customer_group_id': " + group_id.ToString() +
                                        ",'customer_is_guest': 0" +
                                        ",'customer_lastname': " + JsonConvert.ToString(lastname.ToString(), '\'') +
                                        ",'customer_note_notify': 0" +
                                        ",'discount_amount': " + disamount.ToString() +
                                        ",'email_sent': 1" +
                                        ",'grand_total': " + grandTotal.ToString() +
                                        ",'is_virtual': 0" +
                                        ",'order_currency_code': 'BDT'" +
                                        ",'shipping_amount': " + deliveryChr.ToString() +
                                        ",'shipping_description': 'Free Shipping - Free'" +
                                        ",'state': 'new'" +
                                        ",'status': 'pending'" +
                                        ",'store_currency_code': 'BDT'" +
                                        ",'store_id': " + store_id.ToString() +
                                        ",'store_name': 'Main Website Main Website Store'" +
                                        ",'subtotal': " + subprice.ToString() +
                                        ",'subtotal_incl_tax': 0" +
                                        ",'shipping_incl_tax': 0" +
                                        ",'base_shipping_incl_tax': 0" +
                                        ",'tax_amount': " + TotalTaxAmount.ToString() +
                                        ",'tax_invoiced': " + TotalTaxAmount.ToString() +
                                        ",'total_item_count': " + totalItems.ToString() +
                                        ",'total_qty_ordered': " + totalQty.ToString() +
                                        ",'weight': 0" +
                                       ",'items': [" + cartAPIstr.ToString() + "]" +
                                       ",'billing_address': {'address_type': 'billing'" +
                                        ",'city': " + JsonConvert.ToString(city.ToString(), '\'') +
                                        ",'country_id': 'BD'" +
                                        ",'email': " + JsonConvert.ToString(email.ToString(), '\'') +
                                        ",'firstname': " + JsonConvert.ToString(firstname.ToString(), '\'') +
                                        ",'lastname': " + JsonConvert.ToString(lastname.ToString(), '\'') +
                                        ",'postcode': " + JsonConvert.ToString(postcode.ToString(), '\'') +
                                        ",'region': " + JsonConvert.ToString(region.ToString(), '\'') +
                                        ",'region_code': " + JsonConvert.ToString(region_code.ToString(), '\'') +
                                        ",'region_id': " + region_id.ToString() +
                                        ",'street': [" + JsonConvert.ToString(street.ToString(), '\'') + "]" +
                                        ",'telephone': " + JsonConvert.ToString(phone.ToString(), '\'') + "}" +
                                        ",'payment': {'method': " + JsonConvert.ToString(paymentMethod.ToString(), '\'') + "}" +
                                        ",'extension_attributes': {'shipping_assignments': [{'shipping': {'address': {'address_type': 'shipping'" +
                                        ",'city': " + JsonConvert.ToString(city.ToString(), '\'') +
                                        ",'country_id': 'BD'" +
                                        ",'email': " + JsonConvert.ToString(email.ToString(), '\'') +
                                        ",'firstname': " + JsonConvert.ToString(firstname.ToString(), '\'') +
                                        ",'lastname': " + JsonConvert.ToString(lastname.ToString(), '\'') +
                                        ",'postcode': " + JsonConvert.ToString(postcode.ToString(), '\'') +
                                        ",'region': " + JsonConvert.ToString(region.ToString(), '\'') +
                                        ",'region_code': " + JsonConvert.ToString(region_code.ToString(), '\'') +
                                        ",'region_id': " + region_id.ToString() +
                                        ",'street': [" + JsonConvert.ToString(street.ToString(), '\'') + "]" +
                                        ",'telephone': " + JsonConvert.ToString(phone.ToString(), '\'') +
                                        "}" +
                                        ",'method': 'freeshipping_freeshipping'" +
                                        "}}]," +
                                        "}}}";

                                        // The button is disabled again right before the network
                                        // call.
                                        btnPlaceOrder.IsEnabled = false;
                                        // JObject.Parse accepts the single quotes and trailing
                                        // commas. It throws a JsonReaderException on malformed
                                        // text, and the inner catch then reports it before
                                        // anything is posted. obj.ToString() then gives standard
                                        // double-quoted JSON for the request.
                                        JObject obj = JObject.Parse(orderdata);
                                        Console.WriteLine(obj);
                                        //----- Call API for Insert Data ------
                                        OrderConfirm orderid = await _apiCategory.PostCustomersOrderAsync(obj.ToString());
                                        //------ End ----------

                                        //--------------- Send SMS Start-------------
                                            String numbers = "";
                                            // An 11-character SmsPhoneNumber gets "88" prepended.
                                            // Any other length is sent as it is.
                                            if (SmsPhoneNumber.Length == 11)
                                            {
                                                numbers = "88"+ SmsPhoneNumber.ToString();
                                            }
                                            else
                                            {
                                                numbers = (SmsPhoneNumber.ToString());
                                            }
                                            // The message includes the order's increment_id, so it
                                            // can only be built after the order call has returned.
                                            string str_Unicode_EncMsg = "Thank you placing an order with us." +
                                      "OrderID is:" + orderid.increment_id.ToString() + "." +
                                      "You will receive a phone call to verify the order verbally." +
                                      "We appreciate your co-operation" +
                                      "-Lumora Mart Team.";

                                            // HttpUtility.UrlEncode escapes the number and the
                                            // message so they can go into the query string; spaces
                                            // in the message become '+'.
                                            string encodedMsg = System.Web.HttpUtility.UrlEncode(numbers);
                                            string Encryptedmsg = System.Web.HttpUtility.UrlEncode(str_Unicode_EncMsg);
                                            string apiToken = "YOUR_SMS_API_TOKEN";
                                            string sid = "YOUR_SMS_SENDER_ID";
                                            // The request is a GET to SmsApiAddress followed by
                                            // "?" and the joined parameters. The token, sender id
                                            // and csms_id are fixed values in this method.
                                            string url = CalmeTo.Services.AppConfiguration.SmsApiAddress + "?";
                                            string data = "api_token=" + apiToken +
                                                "&sid=" + sid +
                                                "&sms=" + Encryptedmsg +
                                                "&msisdn=" + encodedMsg +
                                                "&csms_id=12345678";

                                            // The order is placed by now: a failed SMS is logged, as a failed mail is, and
                                            // the cart is still emptied and the confirmation shown.
                                            try
                                            {
                                                // GZip responses are decompressed automatically. The
                                                // body is read to the end and discarded, so only a
                                                // thrown exception counts as failure.
                                                var wRequest = (HttpWebRequest)WebRequest.Create(url + data);
                                                wRequest.AutomaticDecompression = DecompressionMethods.GZip;

                                                using (var wResponse = (HttpWebResponse)await wRequest.GetResponseAsync())
                                                using (var responseStream = wResponse.GetResponseStream())
                                                using (var rReader = new StreamReader(responseStream)) { await rReader.ReadToEndAsync(); }
                                            }
                                            catch (Exception ex)
                                            {
                                                // SMS failures are only logged. Execution goes on to
                                                // the mail, the Properties updates and the
                                                // navigation.
                                                Console.WriteLine("//------------ SMS Error ---: " + ex.Message.ToString());
                                            }



                                            // Builds the customer name shown in the mail from the
                                            // address fields.
                                            string _customer_name = firstname.ToString() +" "+ lastname.ToString();
                                            // MailBody receives the name, increment_id, address
                                            // cells, item rows and the totals as text, and returns
                                            // the HTML mail. The payment code "cashondelivery" is
                                            // shown as "Cash On Delivery"; any other code is shown
                                            // as it is.
                                            string getHtml = MailBody(_customer_name, orderid.increment_id.ToString(),
                                      mailaddress,mailbody, subprice.ToString(), disamount.ToString(), TotalTaxAmount.ToString(), grandTotal.ToString(), paymentMethod == "cashondelivery" ? "Cash On Delivery" : paymentMethod.ToString(), deliveryChr.ToString());

                                            // The mail is sent only when an email was read from
                                            // the stored address. A null or empty email skips it
                                            // without an error.
                                            if (!string.IsNullOrEmpty(email))
                                            {
                                                // The trimmed customer email is the first argument,
                                                // followed by the fixed sender and copy strings, the
                                                // subject and the HTML built above.
                                                await AllSendMail.SendMailUsingMailkit(email.ToString().Trim(), "invoice@lumoramart.example", "", "sales@lumoramart.example", "Your Lumora Mart order confirmation", getHtml);
                                            }


                                        //--------------- Send SMS Ent ----------

                                        //---------- Assing to Property ---------
                                        if (Application.Current.Properties.ContainsKey("order_entry_id"))
                                        {
                                            Application.Current.Properties.Remove("order_entry_id");
                                            // Stores the server's entity_id and increment_id as
                                            // text so they outlast this page. Removing the key
                                            // first gives the same result as overwriting it.
                                            Application.Current.Properties["order_entry_id"] = orderid.entity_id.ToString();
                                        }
                                        else
                                        {
                                            Application.Current.Properties["order_entry_id"] = orderid.entity_id.ToString();
                                        }
                                        if (Application.Current.Properties.ContainsKey("order_increment_id"))
                                        {
                                            Application.Current.Properties.Remove("order_increment_id");
                                            Application.Current.Properties["order_increment_id"] = orderid.increment_id.ToString();
                                        }
                                        else
                                        {
                                            Application.Current.Properties["order_increment_id"] = orderid.increment_id.ToString();
                                        }
                                        // Coupon, discount, agreement, payment choice and
                                        // from_page are cleared so the next checkout starts
                                        // without them. IDictionary.Remove returns false on a
                                        // missing key, so the calls without a ContainsKey test are
                                        // also harmless.
                                        if (Application.Current.Properties.ContainsKey("CouponCode"))
                                        {
                                            Application.Current.Properties.Remove("CouponCode");
                                        }
                                        Application.Current.Properties.Remove("Discount_amount");
                                        if (Application.Current.Properties.ContainsKey("ChkAgreed"))
                                        {
                                            Application.Current.Properties.Remove("ChkAgreed");
                                        }
                                        if (Application.Current.Properties.ContainsKey("SelectedPaymentMethod"))
                                        {
                                            Application.Current.Properties.Remove("SelectedPaymentMethod");
                                        }
                                        Application.Current.Properties.Remove("from_page");
                                        //-------------- End -------------

                                        //---- Truncate Cart Table after confirm Order ----
                                        await _cartDatabase.TruncateTableAsync();
                                        //--- End -------
                                        //---- Navigate to Order Confirmation Page ------
                                        await Navigation.PushAsync(new OrderConfirmation(orderid.increment_id.ToString(), paymentMethod));
                                        //------ End -------
                                    }
                                    else
                                    {
                                        if (Application.Current.Properties.ContainsKey("from_page"))
                                        {
                                            Application.Current.Properties.Remove("from_page");
                                            Application.Current.Properties["from_page"] = "ConfirmOrder";
                                        }
                                        else
                                        {
                                            Application.Current.Properties["from_page"] = "ConfirmOrder";
                                        }
                                        await Navigation.PushModalAsync(new NavigationPage(new AddAddress()));
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Any failure in the address, cart, order or notification
                                    // steps ends here. The spinner is hidden, the button is
                                    // enabled again, the message is shown as a short toast through
                                    // the IMessage dependency service and the exception is
                                    // reported to App Center.
                                    aiLayout.IsVisible = false; ai.IsRunning = false;btnPlaceOrder.IsEnabled=true;
                                    Console.WriteLine("//------------ Error ---: " + ex.Message.ToString());
                                    DependencyService.Get<IMessage>().ShortAlert("Error code:" + ex.Message.ToString());
                                    Crashes.TrackError(ex); //------ App Center Error Products Track --
                                }
                                finally
                                {
                                    // Runs after success as well as failure, so the spinner and
                                    // button are reset even after the confirmation page has been
                                    // pushed.
                                    aiLayout.IsVisible = false; ai.IsRunning = false;btnPlaceOrder.IsEnabled=true;
                                }
                            }
                            else
                            {
                                // IsAuthenticate is present but false. from_page is set to
                                // "ConfirmOrder" and the login page opens modally.
                                if (Application.Current.Properties.ContainsKey("from_page"))
                                {
                                    Application.Current.Properties.Remove("from_page");
                                    Application.Current.Properties["from_page"] = "ConfirmOrder";
                                }
                                else
                                {
                                    Application.Current.Properties["from_page"] = "ConfirmOrder";
                                }
                                await Navigation.PushModalAsync(new NavigationPage(new MobileLogin()));
                            }
                        }
                        else
                        {
                            // No IsAuthenticate key at all is treated the same as not
                            // authenticated.
                            if (Application.Current.Properties.ContainsKey("from_page"))
                            {
                                Application.Current.Properties.Remove("from_page");
                                Application.Current.Properties["from_page"] = "ConfirmOrder";
                            }
                            else
                            {
                                Application.Current.Properties["from_page"] = "ConfirmOrder";
                            }
                            await Navigation.PushModalAsync(new NavigationPage(new MobileLogin()));
                        }
                    }
                    else
                    {
                        // Shown when a payment method is chosen but the terms box is unticked. The
                        // method stays stored.
                        await DisplayAlert("Alert", "Please read Terms & Conditions and check the box.", "OK");
                    }
                }
                else
                {
                    // Shown when no payment method is selected. None of the checks after this one
                    // run.
                    await DisplayAlert("Alert", "Please choose your payment method.", "OK");
                    Console.WriteLine("Else");
                }
            }
            catch (Exception ex)
            {
                // Failures outside the inner try, such as the authentication conversion, hide the
                // spinner and report the error. This path does not touch the button's enabled
                // state.
                aiLayout.IsVisible = false; ai.IsRunning = false;
                Console.WriteLine("//------------ Error ---: " + ex.Message.ToString());
                DependencyService.Get<IMessage>().ShortAlert("Error code:" + ex.Message.ToString());
                Crashes.TrackError(ex); //------ App Center Error Products Track --
            }
            //------- End --------------
        }

        //------- End Confirm Button Click ------------

        private async void OnDismissButtonClicked(object sender, EventArgs args)
        {
            // Closes the page at the top of the modal stack.
            await Navigation.PopModalAsync();
        }
    }
}
