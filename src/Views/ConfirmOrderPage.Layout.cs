/*
 * Builds the order confirmation page in code: a scrolling column of totals bound to the binding
 * context, payment choices and shipment address, under a footer with terms agreement and a
 * tappable place-order bar. A hidden, half-transparent loading overlay is added last, so it stacks
 * above the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Plugin.Connectivity;
using CalmeTo.Helpers;
using CalmeTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.InputKit.Shared.Controls;

namespace CalmeTo.Views
{
	public partial class ConfirmOrderPage : ContentPage
	{
        private ImageButton ImgBack;
        /// <summary>
        /// Hides the inherited page Title, so the page heading must be set through base.Title.
        /// </summary>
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
            frameStyle.Setters.Add(new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Thickness(0) });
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
            termsTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("TapCommand", source: this));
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
            bottomTap.Tapped += btnPlaceOrder_Clicked;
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

        /// <summary>
        /// Sends hardware back through the image button's handler; returning true stops the default
        /// page pop.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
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
    }
}
