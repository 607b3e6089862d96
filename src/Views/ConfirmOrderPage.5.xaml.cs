using System;
using System.Collections.Generic;
using System.Linq;
using MPR.Interfaces.Models;
using Newtonsoft.Json;
using Plugin.Connectivity;
using CalmeTo.Helpers;
using CalmeTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.InputKit.Shared;
using Plugin.InputKit.Shared.Controls;

namespace CalmeTo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConfirmOrderPage : ContentPage
	{
        private ImageButton ImgBack;
        private new Label Title;
        private StackLayout FormLayout;
        private Label Subtotal;
        private Label Deliveryfee;
        private Label Discount;
        private Label Vat;
        private Label Totalfee;
        private RadioButtonGroupView RbnPaymentMethod;
        private Label AddressLabel;
        private Button btnChangeAddress;
        private Xamarin.Forms.CheckBox chkAgreed;
        private Button btnPlaceOrder;
        private Label BottomName;
        private Label BottomTotal;
        private StackLayout aiLayout;
        private ActivityIndicator ai;

        public List<CartList> cartForCheckingStock = new List<CartList>();

        public ConfirmOrderPage()
		{
			InitializeComponent ();

        }

        private void InitializeComponent()
        {
            var labelStyle = new Style(typeof(Label));
            labelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#666666") });
            labelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 18d });

            var mediumStyle = new Style(typeof(Label));
            mediumStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#666666") });
            mediumStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 16d });

            var frameStyle = new Style(typeof(Frame));
            frameStyle.Setters.Add(new Setter { Property = Frame.HasShadowProperty, Value = false });
            frameStyle.Setters.Add(new Setter { Property = Layout.PaddingProperty, Value = new Thickness(0) });
            frameStyle.Setters.Add(new Setter { Property = Frame.CornerRadiusProperty, Value = 5f });

            var entryStyle = new Style(typeof(Entry));
            entryStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 60d });
            entryStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(5, 0, 0, 0) });
            entryStyle.Setters.Add(new Setter { Property = Entry.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });

            Resources = new ResourceDictionary
            {
                { "LightGreenColor", Color.FromHex("#2FA999") },
                { "BorderColor", Color.FromHex("#D8D8D8") },
                { "LableStyle", labelStyle },
                { "MediumStyle", mediumStyle },
                { "FrameStyle", frameStyle },
                { "EntryStyle", entryStyle }
            };

            base.Title = "Confirm Order";
            BackgroundColor = Color.White;
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetHasNavigationBar(this, true);

            ImgBack = new ImageButton
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start,
                Source = "left_96.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 30
            };
            ImgBack.Clicked += ImgBack_Clicked;

            Title = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Payment Confirmation",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            NavigationPage.SetTitleView(this, new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { ImgBack, Title }
            });

            // Totals
            Label NewTotalsLabel(LayoutOptions verticalOptions, bool gray)
            {
                var label = new Label
                {
                    Margin = new Thickness(0, 20),
                    FontFamily = "PTSans-R",
                    Style = mediumStyle,
                    VerticalOptions = verticalOptions
                };
                if (gray)
                    label.TextColor = Color.Gray;
                return label;
            }

            var totalsGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(20) },
                    new RowDefinition { Height = new GridLength(20) },
                    new RowDefinition { Height = new GridLength(20) },
                    new RowDefinition { Height = new GridLength(20) },
                    new RowDefinition { Height = new GridLength(20) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) }
                }
            };

            void AddTotalsCell(View view, int row, int column)
            {
                var cell = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    Orientation = StackOrientation.Vertical,
                    Children = { view }
                };
                Grid.SetRow(cell, row);
                Grid.SetColumn(cell, column);
                totalsGrid.Children.Add(cell);
            }

            var subtotalCaption = NewTotalsLabel(LayoutOptions.Start, true);
            subtotalCaption.Text = "Subtotal";
            Subtotal = NewTotalsLabel(LayoutOptions.End, true);
            Subtotal.HorizontalOptions = LayoutOptions.Start;
            Subtotal.SetBinding(Label.TextProperty, "SubTotal");
            AddTotalsCell(subtotalCaption, 0, 0);
            AddTotalsCell(Subtotal, 0, 1);

            var deliveryCaption = NewTotalsLabel(LayoutOptions.Start, true);
            deliveryCaption.Text = "Delivery Fee";
            Deliveryfee = NewTotalsLabel(LayoutOptions.End, true);
            Deliveryfee.SetBinding(Label.TextProperty, "DeliveryFee");
            AddTotalsCell(deliveryCaption, 1, 0);
            AddTotalsCell(Deliveryfee, 1, 1);

            var discountCaption = NewTotalsLabel(LayoutOptions.Start, false);
            discountCaption.Text = "Discount";
            Discount = NewTotalsLabel(LayoutOptions.End, false);
            Discount.SetBinding(Label.TextProperty, "Discount");
            AddTotalsCell(discountCaption, 2, 0);
            AddTotalsCell(Discount, 2, 1);

            var vatCaption = NewTotalsLabel(LayoutOptions.Start, false);
            vatCaption.Text = "Vat";
            Vat = NewTotalsLabel(LayoutOptions.End, false);
            Vat.SetBinding(Label.TextProperty, "Vat");
            AddTotalsCell(vatCaption, 3, 0);
            AddTotalsCell(Vat, 3, 1);

            var totalCaption = NewTotalsLabel(LayoutOptions.Start, true);
            totalCaption.Text = "Total";
            Totalfee = NewTotalsLabel(LayoutOptions.End, true);
            Totalfee.SetBinding(Label.TextProperty, "TotalFee");
            AddTotalsCell(totalCaption, 4, 0);
            AddTotalsCell(Totalfee, 4, 1);

            FormLayout = new StackLayout
            {
                HeightRequest = 110,
                Children = { totalsGrid }
            };

            // Payment mode
            RbnPaymentMethod = new RadioButtonGroupView
            {
                Children =
                {
                    new Plugin.InputKit.Shared.Controls.RadioButton
                    {
                        FontFamily = "PTSans-R",
                        Text = "SSLCommerz Payment Gateway",
                        TextFontSize = 16,
                        Value = "Pay via SSLCommerz"
                    },
                    new Plugin.InputKit.Shared.Controls.RadioButton
                    {
                        FontFamily = "PTSans-R",
                        Text = "Cash On Delivery",
                        TextFontSize = 16,
                        Value = "cashondelivery"
                    }
                }
            };

            var paymentSection = new StackLayout
            {
                IsVisible = true,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    new Label
                    {
                        FontFamily = "PTSans-R",
                        HorizontalTextAlignment = TextAlignment.Center,
                        Style = mediumStyle,
                        Text = "Payment Mode",
                        TextColor = Color.Black,
                        VerticalTextAlignment = TextAlignment.Center
                    },
                    new Label
                    {
                        FontFamily = "PTSans-R",
                        HorizontalTextAlignment = TextAlignment.Center,
                        IsVisible = false,
                        Style = mediumStyle,
                        Text = "Cash on Delivery",
                        TextColor = Color.Gray,
                        VerticalTextAlignment = TextAlignment.Center
                    },
                    new StackLayout { Children = { RbnPaymentMethod } }
                }
            };

            // Shipment
            AddressLabel = new Label
            {
                FontFamily = "PTSans-R",
                HorizontalTextAlignment = TextAlignment.Center,
                Style = labelStyle,
                TextColor = Color.Gray,
                VerticalTextAlignment = TextAlignment.Center
            };

            btnChangeAddress = new Button
            {
                BackgroundColor = Color.OrangeRed,
                FontAttributes = FontAttributes.Bold,
                FontFamily = "PTSans-R",
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.Fill,
                Style = mediumStyle,
                Text = "Change",
                TextColor = Color.White,
                WidthRequest = 100
            };
            btnChangeAddress.Clicked += btnChangeAddress_Clicked;

            var shipmentSection = new StackLayout
            {
                Children =
                {
                    new StackLayout
                    {
                        Children =
                        {
                            new Label
                            {
                                FontFamily = "PTSans-R",
                                HorizontalTextAlignment = TextAlignment.Center,
                                Style = mediumStyle,
                                Text = "Shipment(s)",
                                TextColor = Color.Black,
                                VerticalTextAlignment = TextAlignment.Center
                            },
                            AddressLabel,
                            new BoxView { HeightRequest = 25 },
                            btnChangeAddress
                        }
                    }
                }
            };

            var scrollView = new ScrollView
            {
                Content = new StackLayout
                {
                    Padding = new Thickness(20, 20, 20, 10),
                    Orientation = StackOrientation.Vertical,
                    Children =
                    {
                        new Label
                        {
                            FontAttributes = FontAttributes.Bold,
                            FontFamily = "PTSans-B",
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            Style = labelStyle,
                            Text = "Totals",
                            VerticalOptions = LayoutOptions.Center
                        },
                        FormLayout,
                        new BoxView { HeightRequest = 20 },
                        paymentSection,
                        new BoxView { HeightRequest = 20 },
                        shipmentSection
                    }
                }
            };
            AbsoluteLayout.SetLayoutBounds(scrollView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(scrollView, AbsoluteLayoutFlags.All);

            // Terms agreement
            chkAgreed = new Xamarin.Forms.CheckBox();
            Grid.SetColumn(chkAgreed, 0);
            var checkStates = new VisualStateGroup { Name = "CommonStates" };
            var checkNormal = new VisualState { Name = "Normal" };
            checkNormal.Setters.Add(new Setter { Property = Xamarin.Forms.CheckBox.ColorProperty, Value = Color.Red });
            var checkChecked = new VisualState { Name = "IsChecked" };
            checkChecked.Setters.Add(new Setter { Property = Xamarin.Forms.CheckBox.ColorProperty, Value = Color.Green });
            checkStates.States.Add(checkNormal);
            checkStates.States.Add(checkChecked);
            VisualStateManager.GetVisualStateGroups(chkAgreed).Add(checkStates);

            var termsLink = new Span
            {
                Text = "Terms & Conditions",
                TextColor = Color.Red,
                TextDecorations = TextDecorations.Underline
            };
            var termsTap = new TapGestureRecognizer
            {
                CommandParameter = "https://larkspur-market.example/terms-and-conditions"
            };
            termsTap.SetBinding(TapGestureRecognizer.CommandProperty, "TapCommand");
            termsLink.GestureRecognizers.Add(termsTap);

            var termsLabel = new Label
            {
                Margin = new Thickness(5, 5, 10, 0),
                FontFamily = "PTSans-R",
                Style = mediumStyle,
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span { Text = "I agree to the " },
                        termsLink,
                        new Span { Text = " of Larkspur Market." }
                    }
                }
            };
            Grid.SetColumn(termsLabel, 1);

            var agreementLayout = new StackLayout
            {
                Padding = new Thickness(10, 0),
                Children =
                {
                    new Grid
                    {
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(25) },
                            new ColumnDefinition { Width = GridLength.Star }
                        },
                        Children = { chkAgreed, termsLabel }
                    }
                }
            };

            btnPlaceOrder = new Button
            {
                BackgroundColor = Color.OrangeRed,
                FontAttributes = FontAttributes.Bold,
                FontFamily = "PTSans-B",
                HeightRequest = 60,
                HorizontalOptions = LayoutOptions.Fill,
                IsVisible = false,
                Style = mediumStyle,
                Text = "Place Order",
                TextColor = Color.White
            };
            btnPlaceOrder.Clicked += btnPlaceOrder_Clicked;

            // Bottom bar
            BottomName = new Label
            {
                Margin = new Thickness(10, 10),
                FontAttributes = FontAttributes.Bold,
                FontFamily = "PTSans-B",
                FontSize = 22,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Place Order",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            BottomTotal = new Label
            {
                Margin = new Thickness(5, 10),
                FontAttributes = FontAttributes.Bold,
                FontFamily = "PTSans-B",
                FontSize = 22,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            BottomTotal.SetBinding(Label.TextProperty, "BottomTotal");

            var nameCell = new StackLayout { Children = { BottomName } };
            Grid.SetRow(nameCell, 0);
            Grid.SetColumn(nameCell, 0);

            var totalCell = new StackLayout
            {
                BackgroundColor = Color.FromHex("#CC0000"),
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
                Children = { BottomTotal }
            };
            Grid.SetRow(totalCell, 0);
            Grid.SetColumn(totalCell, 1);

            var bottomBar = new StackLayout
            {
                BackgroundColor = Color.FromHex("#FF4D4D"),
                HorizontalOptions = LayoutOptions.End,
                IsVisible = true,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.End,
                Children =
                {
                    new Grid
                    {
                        RowDefinitions = { new RowDefinition { Height = new GridLength(65) } },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(0.38, GridUnitType.Star) }
                        },
                        Children = { nameCell, totalCell }
                    }
                }
            };
            var bottomTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            bottomTap.Tapped += TapGestureRecognizer_Tapped;
            bottomBar.GestureRecognizers.Add(bottomTap);

            var barStates = new VisualStateGroup { Name = "CommonStates" };
            var barNormal = new VisualState { Name = "Normal" };
            barNormal.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#FF4D4D") });
            var barFocused = new VisualState { Name = "Focused" };
            barFocused.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White });
            var barDisabled = new VisualState { Name = "Disabled" };
            barDisabled.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Pink });
            barStates.States.Add(barNormal);
            barStates.States.Add(barFocused);
            barStates.States.Add(barDisabled);
            VisualStateManager.GetVisualStateGroups(bottomBar).Add(barStates);

            var footer = new StackLayout
            {
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.End,
                Children = { agreementLayout, btnPlaceOrder, bottomBar }
            };
            AbsoluteLayout.SetLayoutBounds(footer, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(footer, AbsoluteLayoutFlags.All);

            // Loading overlay
            ai = new ActivityIndicator
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsRunning = false,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Green
            };

            aiLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                IsVisible = false,
                Opacity = 0.5,
                Children = { ai }
            };
            AbsoluteLayout.SetLayoutBounds(aiLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(aiLayout, AbsoluteLayoutFlags.All);

            var root = new AbsoluteLayout();
            root.Children.Add(scrollView);
            root.Children.Add(footer);
            root.Children.Add(aiLayout);
            Content = root;
        }

        protected override bool OnBackButtonPressed()
        {
            // The hardware back button goes through the same path as the title-bar image.
            // Returning true stops the default navigation, so the page is not popped twice.
            ImgBack_Clicked(null, null);
            return true;
        }
        private void GoBack()
        {
            Navigation.PopAsync(true);
        }

        public void GoProductList()
        {
            Navigation.PopAsync(true);
        }


        private async void ImgBack_Clicked(object sender, EventArgs e)
        {
            this.GoBack();
        }


        private async void btnPlaceOrder_Clicked(object sender, EventArgs e)
        {
            // The button stays hidden while the order is being processed, so it can't be tapped a
            // second time. Each failure path below that lets the user retry makes it visible
            // again.
            btnPlaceOrder.IsVisible = false;
            ai.IsRunning = true;
            // The zero checks compare the bound label text, so they catch only a zero shown
            // exactly as "0.00". Any other formatting of zero gets past them.
            if (Subtotal.Text == "0.00")
            {
                await DisplayAlert("Alert", "Subtotal can not be zero.", "OK");
                ai.IsRunning = false;
                return;
            }
            if (Deliveryfee.Text == "0.00")
            {
                await DisplayAlert("Alert", "Delivery fee can not be zero.", "OK");
                ai.IsRunning = false;
                return;
            }
            if (Totalfee.Text == "0.00")
            {
                await DisplayAlert("Alert", "Total fee can not be zero.", "OK");
                ai.IsRunning = false;
                return;
            }

            // Checking if I agreed to terms and conditions
            if (!chkAgreed.IsChecked)
            {
                // Whichever button is chosen, no order is sent. The button is restored so the user
                // can tick the box and try again.
                var aC = await DisplayAlert("Confirm", "You must agree to the terms and conditions before placing your order.", "Open T&C", "Cancel");
                if (aC)
                {
                    await Xamarin.Essentials.Launcher.OpenAsync(new Uri("https://larkspur-market.example/terms-and-conditions"));
                    btnPlaceOrder.IsVisible = true;
                    ai.IsRunning = false;
                    return;
                }
                else
                {
                    btnPlaceOrder.IsVisible = true;
                    ai.IsRunning = false;
                    return;
                }
                
            }

            // Any return from inside this try still runs the finally block, which pops this page.
            // The returns above this point leave the page open.
            try
            {
                if (iSALL)
                {
                    // The commercial fields are filled only when no name is set yet. The phone
                    // number is used for both the tax id and the mobile.
                    if (app.commercialCustomer.CommercialAcName == null)
                    {
                        if (address.BAddress == null)
                        {
                            await DisplayAlert("Alert", "Customer Shipping Address Not Found.", "OK");
                            btnPlaceOrder.IsVisible = true;
                            ai.IsRunning = false;
                            return;
                        }
                        app.commercialCustomer.CommercialAcName = app.customer.FirstName2 + " " + app.customer.LastName2;
                        app.commercialCustomer.CommercialAdd = address.BAddress;
                        app.commercialCustomer.CommercialTaxId = app.telephone;
                        app.commercialCustomer.CommercialMob = app.telephone;
                        app.commercialCustomer.CommercialEmail = address.HEmail;
                    }
                }

                var deviceType = app.DeviceType();

                // Builds a comma-separated mode string. For example, a deviceType of "X" gives
                // "X,,devuser,0,".
                app.iPayGetWay.PaymentMode = deviceType + ",," + "devuser" + ",0,";

                // When address is null, the shipment address id falls back to 0 and the phone and
                // recipient fall back to empty strings. This keeps serialization from failing on a
                // missing address.
                var obj = new
                {
                    userId = app.customer != null ? app.customer.UserID : 0,
                    deliveryCharge = app.DeliveryFee,
                    isPaid = false,
                    orderShipment = new List<OrderShipment>()
                    {
                        new OrderShipment()
                        {
                            subTotal = app.SubTotal,
                            orderVAT = app.Vat,
                            grandTotal = app.TotalFee,
                            sl_ShipmentAddressId = address != null ? address.Sl_Address : 0,
                            paymentMode = app.iPayGetWay.PaymentMode,
                            frequencyType = "Ordernow",
                            phone = address != null ? address.SContactNo : "",
                            recipientName = address != null ? address.SFullName : "",
                            deliveryCharge = app.DeliveryFee,
                            isCommertial = 0,
                            
                                orderShipmentDetails = SetOrderShipmentDetails().ToArray(),
                              

                        }
                    },
                    deviceType = deviceType,
                    isCommertial = 0,

                };

                var rForIOS = JsonConvert.SerializeObject(obj);

                if (CrossConnectivity.Current.IsConnected)
                {

                    try
                    {
                        bool isSucessh = false;
                        string onlinePaymentMsg = "";


                        // Orders are refused before the opening time. The gap is treated as
                        // seconds and rounded up, so 1500 gives "26 mins" and 7200 gives "3
                        // hours".
                        if (DateUtility.CurrentTime() < CommonData.GetCurrentTime(false) )
                        {
                            var diff = Convert.ToInt32(CommonData.GetCurrentTime(false) - DateUtility.CurrentTime());
                            string reset = diff < 3600 ? (diff / 60 + 1) + " mins" : (diff / 3600 + 1) + " hours";
                            await DisplayAlert("Alert", "Order will be accepted at " + CommonData.GetCurrentTimeInString(false) + ".Please Place Your order in here after " + reset +".", "OK");
                            btnPlaceOrder.IsVisible = true;
                            ai.IsRunning = false;
                            return;
                        }
                        // This call runs synchronously on the calling thread, and the spinner
                        // stays up until it returns.
                        var placeOrderResponsesJson = JaldaLin.Helpers.Post.PostJson(CommonData.JaldaLinAPIUrl + "/Ecommerce/PlaceNewOrder", rForIOS);
                        // A null or empty response list leaves isSucessh false, so it is reported
                        // as a save error with no extra message.
                        var placeOrderResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<List<PlaceOrderResponse>>(placeOrderResponsesJson);
                        if (placeOrderResponse != null)
                        {
                            if (placeOrderResponse.Count > 0)
                            {
                                // A null Message throws here. The catch below then shows the
                                // exception text and restores the button.
                                if (placeOrderResponse[0].Message.ToLower() == "success")
                                {
                                    isSucessh = true;
                                    onlinePaymentMsg = placeOrderResponse[0]?.OnlinePaymentValidationMessage;
                                }
                                else
                                {
                                    isSucessh = false;
                                    onlinePaymentMsg = placeOrderResponse[0]?.OnlinePaymentValidationMessage;
                                }
                            }
                        }
                        if ( !isSucessh)
                        {
                            if (string.IsNullOrEmpty(onlinePaymentMsg))
                            {
                                await DisplayAlert("Alert", "Error To Save Your Order.", "OK");
                                btnPlaceOrder.IsVisible = true;
                                ai.IsRunning = false;
                                return;
                            }

                            await DisplayAlert("Alert", "Error To Save Your Order." + "\n" + onlinePaymentMsg, "OK");
                            btnPlaceOrder.IsVisible = true;
                            ai.IsRunning = false;
                            return;
                        }



                    }
                    catch (Exception ex)
                    {
                        await DisplayAlert("Alert", ex.Message, "OK");
                        btnPlaceOrder.IsVisible = true;
                        ai.IsRunning = false;
                        return;
                    }

                }
                else
                {
                    await DisplayAlert("Alert", "No Internet Connection!", "OK");
                    btnPlaceOrder.IsVisible = true;
                    ai.IsRunning = false;
                    return;
                }


                // This point is reached only after the server reports success.
                ai.IsRunning = false;
                // Online payment opens the payment page and returns. The cart is not cleared on
                // this path.
                if (app.iPayGetWay.PaymentMethod.ToLower() == "sslcommerce")
                {
                    app.linkToBkashPaymentPage = app.iPayGetWay.merchantLinks;
                    app.isOnlinePayment = true;
                    var cPage=new BkashPayment();
                    cPage.GroupCart = new List<CartList>();
                    Navigation.PushAsync(cPage);
                    return;
                }

                // The in-memory list, the count shown to the user and the local database are all
                // emptied before the main page is replaced. This means the new tab page starts
                // with an empty cart.
                app.CartList = new List<GlobalVariable.CartList>();
                app.cartListCount = app.CartList.Count.ToString();
                db.clearCart();
                Application.Current.MainPage = new TabPage();

                btnPlaceOrder.IsVisible = true;


            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.Message, "OK");
                System.Diagnostics.Debug.WriteLine(ex.InnerException?.Message);
                btnPlaceOrder.IsVisible = true;


            }
            finally
            {
                // This runs after every path inside the try, including success and validation
                // returns, and pops this page. It runs even after the main page has been replaced.
                this.Navigation.PopAsync(true);
            }
        }


        /// <summary>
        /// Builds one shipment detail per cart entry. An empty cart yields an empty array in the
        /// request.
        /// </summary>
        public List<OrderShipmentDetail> SetOrderShipmentDetails() {

            var cart = new List<GlobalVariable.CartProductUpdate>();
            // Commercial orders copy the full pricing and commission data from
            // app.cartForCheckingStock. Other orders send only the id, category, quantity, price
            // and basket flag from app.CartList.
            if (commertialStatus)
            {
                

               foreach (var item in app.cartForCheckingStock)
                {
                    var detail = new GlobalVariable.CartProductUpdate();
                    detail.ProductID = item.ProductID;
                    detail.SubCategoryID = item.SubCategoryID;
                    detail.Quantity = item.Quantity;
                    detail.SellingPrice = item.Price;
                    detail.UnitCost = item.UnitCost;
                    detail.DirectCost = item.UnitCost;
                    detail.ParentByBasket = item.ParentByBasket;
                    detail.Discount = item.Discount;
                    detail.Wtax = item.Wtax;
                    detail.ServiceCharge = item.ServiceCharge;
                    detail.IsPreOrder = item.IsPreOrder;
                    detail.VatAmount = item.VatAmount;
                    detail.Vat = item.Vat;
                    detail.DiscountAmmount = item.DiscountAmmount;
                    detail.UnitCost = item.UnitCost;
                    detail.CommissionRate = item.CommissionRate;
                    detail.MarketAreaID = item.MarketAreaID;
                    detail.TransportCommissionRate = item.TransportCommissionRate;
                    detail.CommissionType = item.CommissionType;
                    detail.CommissionAmount = item.CommissionAmount;
                    detail.IsTVat = item.IsTVat;
                    detail.ByBaksket = item.ByBaksket;
                    detail.CityID = item.CityID;
                    detail.StateID = item.StateID;


                    cart.Add(detail);


                }

            }
            else
            {
                foreach (var item in app.CartList)
                {
                    var detail = new GlobalVariable.CartProductUpdate();
                    detail.ProductID = item.ProductID;
                    detail.SubCategoryID = item.InventorySubCategoryID;
                    detail.Quantity = item.Quantity;
                    detail.SellingPrice =item.Price;
                    detail.ByBaksket = item.ByBaksket;
                    cart.Add(detail);
                }
            }
            var tempShipment = new List<OrderShipmentDetail>();

            // Price and sellingPrice both take the same value. In the non-commercial branch,
            // discount, cost and parent basket keep their defaults.
            foreach (var item in cart)
            {
                tempShipment.Add(new OrderShipmentDetail()
                {
                    productId = item.ProductID,                  
                    price = item.SellingPrice,                  
                    sellingPrice = item.SellingPrice,
                    quantity = item.Quantity,
                    subCategoryID =Convert.ToInt32( item.SubCategoryID),
                    discount = item.Discount,
                    dCost =Convert.ToDecimal( item.UnitCost),
                    parentByBasket = item.ParentByBasket

            });
            }

            return tempShipment;
        }

        private async void btnChangeAddress_Clicked(object sender, EventArgs e)
        {
            // Changing the address goes through the cart page rather than an address editor on
            // this screen.
            await Navigation.PushAsync(new CartPage());
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Tapping the bottom bar only toggles the agreement box. It does not place the order.
            chkAgreed.IsChecked = !chkAgreed.IsChecked;
        }
    }
}
