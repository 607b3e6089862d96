/*
 * A wish-list button for one product, found by its sku. A press reads the product from the API and
 * the sku's rows from the wish database. If a row already exists it only tells the user; otherwise
 * it saves a new Wish row and confirms. On Android the message is a snackbar whose Exit action
 * opens the WishList page through SnackbarAction, and on other platforms it is a long alert.
 */
using System;
using System.Collections.Generic;

using CalmeTo.Data;
using CalmeTo.Models;
using CalmeTo.Services;
using CalmeTo.Views;
using Xamarin.Forms;

namespace CalmeTo.CustomControls
{
    public class CustomWishListButton : StackLayout
    {
        ImageButton AddWishListBtn;

        /// <summary>
        /// Binds two-way by default; the getter calls ToString on the stored value.
        /// </summary>
        public static readonly BindableProperty skuProperty =
                                             BindableProperty.Create("sku", typeof(string), typeof(CustomStepper), string.Empty, BindingMode.TwoWay);

        public string sku
        {
            get { return (GetValue(skuProperty)).ToString(); }
            set { SetValue(skuProperty, value); }
        }

        readonly WishDatabase _wishListDatabase = new WishDatabase();
        readonly DataServiceAPI _apiCategory = new DataServiceAPI();

        public CustomWishListButton()
        {

            AddWishListBtn = new ImageButton { Source = "wishlist_1.png", WidthRequest = 20, HeightRequest = 20, BackgroundColor = Color.Transparent, Padding = 0, CommandParameter = this.sku };

            AddWishListBtn.Clicked += AddWishListBtn_Clicked;

            Children.Add(AddWishListBtn);
        }

        /// <summary>
        /// Any exception, such as a failed API or database call, is caught and written to the
        /// console, so the press ends with no message to the user.
        /// </summary>
        async void AddWishListBtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                string skustr = sku;
                ProductCart productCart = await _apiCategory.GetItemBySkuAsync(skustr);

                List<Wish> wishlistList = await _wishListDatabase.GetItemsSkuAsync(skustr);

                if (wishlistList.Count > 0)
                {
                    if (Device.RuntimePlatform == "Android")
                    {
                        DependencyService.Get<ISnackbar>().ShowSnackbar("Product has in your wish list.", 
                            5000, "Exit", (obj) => 
                            {
                                SnackbarAction();                            
                            });
                    }
                    else
                    {
                        DependencyService.Get<IMessage>().LongAlert("Product has in your wish list.");
                    }
                }
                else
                {
                    // The new row starts at quantity 1 with netPrice equal to the regular price.
                    // SpecialPrice is copied whenever HasSpecialPrice is anything other than an
                    // empty string, null included.
                    var objwshlst = new Wish
                    {
                        Name = productCart.name,
                        Sku = productCart.sku,
                        Price = Convert.ToDecimal(productCart.price),
                        SpecialPrice = (productCart.HasSpecialPrice != "") ? productCart.specialPrice : "",
                        netPrice = Convert.ToDecimal(productCart.price),
                        quantityandstockstatus = productCart.quantityandstockstatus,
                        Quantity = 1,
                        Imageurl = productCart.fullImage,
                        Done = true,
                    };

                    await _wishListDatabase.SaveItemAsync(objwshlst);

                    if (Device.RuntimePlatform == "Android")
                    {
                        DependencyService.Get<ISnackbar>().ShowSnackbar("Successfully added to your wish list.",
                            5000, "Exit", (obj) =>
                            {
                                SnackbarAction();
                            });
                    }
                    else
                    {
                        DependencyService.Get<IMessage>().LongAlert("Successfully added to your wish list.");
                    }

                }
            }
            catch (Exception exwish)
            {
                Console.WriteLine("//------------ Error ---: " + exwish.Message.ToString());
            }
        }

        /// <summary>
        /// Pushes the WishList page on this control's Navigation; the snackbars above use it as
        /// their action.
        /// </summary>
        private async void SnackbarAction()
        {
            await Navigation.PushAsync(new WishList());
        }

    }
}
