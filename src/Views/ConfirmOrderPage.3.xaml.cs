using PanCardView;
using System;
using System.Linq;
using CalmeTo.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmOrderPage : ContentPage
    {
        public decimal price, qty;
        public string email;
        /// <summary>
        /// All amounts are preformatted strings, so any rounding or currency formatting has to
        /// happen before the call. The taka sign is added here.
        /// </summary>
        public string MailBody(string FullName, string Orderid, string address, string tablebody, string subtotal, string discount, string taxamount, string total, string paymentMethod,string shippingCharge)
        {
            string emaildiscount = "";
            // The check is on the exact text "0", so "0.00", "0.0" or an empty string still
            // produce a discount row. A null discount skips the row, because the comparison is
            // false, but it then throws at the ToString call in the return statement.
            if (discount != "0")
            {
                // This row reuses the subtotal cell styling, including the top border, and has no
                // space after the taka sign, unlike the other amount rows.
                emaildiscount = "<tr class='shipping'><th colspan='2' scope='row' style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif;vertical-align:top;background-color:#f2f2f2;border-top:1px solid #d1d1d1;font-weight:400;padding:10px;text-align:right'>Discount</th><td style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif;vertical-align:top;background-color:#f2f2f2;border-top:1px solid #d1d1d1;padding:10px;text-align:right'><span style='white-space:nowrap'>৳" + discount.ToString() + "</span></td></tr>";
            }
            // Every argument is spliced into the markup unescaped, so address and tablebody must
            // arrive as ready-made HTML: address fills a bare <tr>, so it must be one or more <td>
            // cells, and tablebody sits between </thead> and <tfoot>, so it must be a <tbody> of
            // three-column rows (item, qty, price) to line up with the header. Any null argument
            // throws a NullReferenceException at its ToString call, before anything is returned.
            return "<html><head><title>Greenleaf Market</title><link rel='stylesheet' type='text/css' href='https://static.webmail.mail.us-east-1.awsapps.com/3.1.250.0/app/customResources/rebrandingResources/css-extern/style.previewbody.css'></head><body><table class='wrapper' style='border-collapse:collapse;margin:0 auto' width='100%'><tbody><tr><td class='wrapper-inner' style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif;vertical-align:top;padding-bottom:30px;width:100%' align='center'><font color='#888888'></font><font color='#888888'></font><table class='main' style='border-collapse:collapse;margin:0 auto;max-width:600px;text-align:left' align='center'><tbody><tr><td class='header' style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif;vertical-align:top;padding:10px 10px 0'><a class='logo' href='https://greenleaf-market.example/' style='color:#1979c3;text-decoration:none' rel='noreferrer' target='_blank' data-saferedirecturl='https://www.google.com/url?q=https://greenleaf-market.example/&amp;source=gmail&amp;ust=1587279363913000&amp;usg=AFQjCNHmWqNuIL-xe6f_aG_02xe7fsBtgw'><img src='https://greenleaf-market.example/pub/media/email/logo/stores/6/Logo.png' alt='Greenleaf Market' style='border:0;height:auto;line-height:100%;outline:none;text-decoration:none' class='CToWUd' width='299' height='81' border='0'></a></td></tr><tr><td class='main-content' style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif;vertical-align:top;background-color:#ffffff;padding:10px'><table style='border-collapse:collapse'><tbody><tr class='email-intro'><td style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif;vertical-align:top'><p class='greeting' style='margin-top:0;margin-bottom:10px'>" + FullName.ToString() + ",</p><p style='margin-top:0;margin-bottom:10px'>Thank you for your order from Greenleaf Market.Once your package ships we will send you a tracking number.You can check the status of your order by <a href='https://greenleaf-market.example/customer/account/' style='color:#1979c3;text-decoration:none' rel='noreferrer' target='_blank' data-saferedirecturl='https://www.google.com/url?q=https://greenleaf-market.example/customer/account/&amp;source=gmail&amp;ust=1587279363913000&amp;usg=AFQjCNFla_NRutJgwsbuU_Dw_titCn3Oyg'>logging into your account</a>.</p><p style='margin-top:0;margin-bottom:10px'>If you have questions about your order, you can email us at <a href='mailto:sales@greenleaf-market.example' style='color:#1979c3;text-decoration:none' rel='noreferrer' target='_blank'> sales@greenleaf-market.example</a> or call us at <a href='tel:01700000000' style='color:#1979c3;text-decoration:none' rel='noreferrer' target='_blank'> 01700000000</a>.</p></td></tr><tr class='email-summary'><td style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif;vertical-align:top'><h1 style='font-weight:300;line-height:1.1;font-size:26px;margin-top:0;margin-bottom:5px'>Your Order <span class='no-link'> #" + Orderid.ToString() + "</span></h1><p style='margin-top:0;margin-bottom:10px'> Placed on <span class='no-link'> " + DateTime.Now.ToString("MMM dd yyyy, HH:mm:ss tt") + "</span></p></td></tr><tr class='email-information'><td style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif;vertical-align:top'><table class='order-details' style='border-collapse:collapse;width:100%'><tbody><tr>" + address.ToString() + "</tr><tr><td class='method-info' style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif;vertical-align:top;padding:10px 10px 10px 0;width:50%'><h3 style='font-weight:300;line-height:1.1;font-size:18px;margin-bottom:10px;margin-top:0'> Payment Method</h3><dl class='payment-method' style='margin-top:0;margin-bottom:10px'><dt class='title' style='margin-bottom:5px;margin-top:0;font-weight:400'>" + paymentMethod.ToString() + "</dt></dl></td><td class='method-info' style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif;vertical-align:top;padding:10px 10px 10px 0;width:50%'><h3 style='font-weight:300;line-height:1.1;font-size:18px;margin-bottom:10px;margin-top:0'> Shipping Method</h3><p style='margin-top:0;margin-bottom:10px'>Delivery Charge</p></td></tr></tbody></table><table class='email-items' style='width:100%;border-collapse:collapse;border-spacing:0;max-width:100%;border:1px solid #d1d1d1'><thead><tr><th class='item-info' style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif;text-align:left;vertical-align:bottom;background-color:#f2f2f2;padding:10px'>Items</th><th class='item-qty' style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif;vertical-align:bottom;background-color:#f2f2f2;padding:10px;text-align:center'>Qty</th><th class='item-price' style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif;vertical-align:bottom;background-color:#f2f2f2;padding:10px;text-align:right'>Price</th></tr></thead>" + tablebody.ToString() + "<tfoot class='order-totals'><tr class='subtotal'><th colspan='2' scope='row' style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif;vertical-align:top;background-color:#f2f2f2;border-top:1px solid #d1d1d1;font-weight:400;padding:10px;text-align:right'>Subtotal</th><td style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif;vertical-align:top;background-color:#f2f2f2;border-top:1px solid #d1d1d1;padding:10px;text-align:right'><span style='white-space:nowrap'>৳ " + subtotal.ToString() + "</span></td></tr>" + emaildiscount.ToString() + "<tr class='shipping'><th colspan='2' scope='row' style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif;vertical-align:top;background-color:#f2f2f2;border-top:0;font-weight:400;padding:10px;text-align:right;padding-top:0'>Shipping & Handling</th><td style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif;vertical-align:top;background-color:#f2f2f2;border-top:0;padding:10px;text-align:right;padding-top:0'><span style='white-space:nowrap'>৳ "+ shippingCharge.ToString() + "</span></td></tr><tr class='totals-tax'><th colspan='2' scope='row' style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif;vertical-align:top;background-color:#f2f2f2;border-top:0;font-weight:400;padding:10px;text-align:right;padding-top:0'>Vat</th><td style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif;vertical-align:top;background-color:#f2f2f2;border-top:0;padding:10px;text-align:right;padding-top:0'><span style='white-space:nowrap'>৳ " + taxamount.ToString() + "</span></td></tr><tr class='grand_total'><th colspan='2' scope='row' style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif;vertical-align:top;background-color:#f2f2f2;border-top:0;font-weight:400;padding:10px;text-align:right;padding-top:0'><strong style='font-weight:700'> Grand Total</strong></th><td style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif;vertical-align:top;background-color:#f2f2f2;border-top:0;padding:10px;text-align:right;padding-top:0'><strong style='font-weight:700'><span style='white-space:nowrap'>৳ " + total.ToString() + "</span></strong></td></tr></tfoot></table></td></tr></tbody></table></td></tr><tr><td class='footer' style='font-family:Open Sans,Helvetica Neue,Helvetica,Arial,sans-serif;vertical-align:top;padding:0 10px 10px'><p class='closing' style='margin-top:0;margin-bottom:10px'>Thank you, Greenleaf Market!</p><font color='#888888'></font></td></tr></tbody></table><font color='#888888'> Greenleaf App: " + VersionTracking.CurrentVersion + "</font></td></tr></tbody></table></body></html>";
        }
        public string _frompage;

        public string paymentMethod;

        private async void ImgBack_Clicked(object sender, EventArgs e)
        {
            // Only when the page was reached with _frompage "ConfirmOrder" is a fresh CartPage
            // inserted below this page before the pop, so going back lands on the cart. Otherwise
            // the pop returns to whatever was underneath.
            if(_frompage=="ConfirmOrder")
            {
                // The new CartPage is built from scratch, not taken from the stack, so any cart
                // state it shows has to be loaded when it is constructed.
                Navigation.InsertPageBefore(new CartPage(), this);
            }
            // PopModalAsync assumes this page was pushed modally, and it runs in both branches.
            await Navigation.PopModalAsync();    
        }
    }
}
