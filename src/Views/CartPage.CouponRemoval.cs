/*
 * Undoes an applied coupon on the cart page by restoring the coupon entry controls, clearing the
 * stored code and discount, showing a zero discount and recomputing the subtotal.
 */
using System;
using System.Collections.Generic;
using CalmeTo.Models;
using CalmeTo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
    public partial class CartPage : ContentPage
    {
        private void btnCouponsRemove_Clicked(object sender, EventArgs e)
        {
            btnCouponsRemove.IsVisible = false;
            CouponCode.IsEnabled = true;
            btnCoupons.IsEnabled = true;
            btnCoupons.IsVisible = true;
            CouponCode.Text = "";
            // The stored discount and the shown discount are reset only when a coupon code was
            // stored.
            if (Application.Current.Properties.ContainsKey("CouponCode"))
            {
                Application.Current.Properties.Remove("CouponCode");
                if (Application.Current.Properties.ContainsKey("Discount_amount"))
                {
                    Application.Current.Properties.Remove("Discount_amount");
                }
                Discount.Text = "৳ " + 0.ToString();
            }
            // Runs even when no coupon was stored.
            GetSubTotal();
        }
    }
}
