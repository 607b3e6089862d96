using PanCardView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalmeTo.Helpers;
using CalmeTo.Models;
using CalmeTo.DependencyServices;
using CalmeTo.Resx;
using System.Runtime.CompilerServices;
using System.Net.Http;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Connectivity;
using ImageCircle.Forms.Plugin.Abstractions;
using System.Threading.Tasks;
using CalmeTo.CustomRenders;

namespace CalmeTo.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingPage : ContentPage, INotifyPropertyChanged {
        public LandingPage() {
            InitializeComponent();
            // The template must be set before any items source is assigned so each slide binds its
            // Image to the item's Source property.
            HomeImageSlider.ItemTemplate = CreateSlideTemplate();
            VerifyConnection();
        }
        private DataTemplate CreateSlideTemplate() {
            return new DataTemplate(() => {
                var slideImage = new Image { Aspect = Aspect.AspectFill };
                slideImage.SetBinding(Image.SourceProperty, "Source");
                return new ContentView { Content = slideImage };
            });
        }
        private void CreateCarousel() {
            HomeImageSlider.ItemsSource = new ObservableCollection<ItemParkingPhotos>{
                new ItemParkingPhotos { Source = ImageResourceExtension.GetLandingImageSource("LandingImage2.jpg") },
                new ItemParkingPhotos {Source = ImageResourceExtension.GetLandingImageSource("LandingImage3.jpg") }
            };
        }
        private void CreateWeatherForecastList() {
            WeatherForecastList.ItemsSource = new ObservableCollection<Weather> {
                new Weather { Day = AppResources.Saturday, Temperature = AppResources.Temperature20, Description = AppResources.HeavyCloud, Icon = ImageResource.Cloudy },
                new Weather { Day = AppResources.Sunday, Temperature = AppResources.Temperature28, Description = AppResources.Sunny, Icon = ImageResource.Sunny },
                new Weather { Day = AppResources.Monday, Temperature = AppResources.Temperature22, Description = AppResources.HeavyRain, Icon = ImageResource.HeavyRain },
                new Weather { Day = AppResources.Tuesday, Temperature = AppResources.Temperature24, Description = AppResources.Cloudy, Icon = ImageResource.Cloudy },
                new Weather { Day = AppResources.Wednesday, Temperature = AppResources.Temperature32, Description = AppResources.Sunny, Icon = ImageResource.Sunny }
            };
        }
        void VerifyConnection() {
            if (!CrossConnectivity.IsSupported) {
                return;
            }
            // Covers the case where the page is created while already offline; the handler below
            // only fires on later changes.
            if (CrossConnectivity.Current.IsConnected == false) {
                ShowAlertWithVerifyConnection();
            }
            // The anonymous handler is attached once per page instance and never detached, so
            // every constructed LandingPage keeps reacting to connectivity changes.
            CrossConnectivity.Current.ConnectivityChanged += delegate (object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e) {
                if (e.IsConnected == false) {
                    ShowAlertWithVerifyConnection();
                }
                else {
                    ShowLanding();
                }
            };
        }
        /// <summary>
        /// Shows the alert and, once it is dismissed, shows it again while the device is still
        /// offline, so the shopper keeps being warned until the connection returns. Each call is
        /// fire-and-forget (async void), so exceptions are not observed by callers.
        /// </summary>
        private async void ShowAlertWithVerifyConnection() {
            // The status text is read again when the alert is built, so it reflects the state at
            // display time rather than when the event was raised.
            string connecttionStatus = CrossConnectivity.Current.IsConnected ? " " : AppResources.Notconnected + "!";
            bool answer = await DisplayAlert(AppResources.Notification, AppResources.Networkproblem + connecttionStatus, AppResources.Confirmtouchhere, AppResources.Networkok);
            if (!CrossConnectivity.Current.IsConnected) {
                ShowAlertWithVerifyConnection();
            }
        }
        private async void ShowLanding() {
            bool answer = await Task.FromResult(Convert.ToBoolean(1));
        }
        /// <summary>
        /// Vertical gradient from top to bottom: opaque at both ends when flag is true, fading to
        /// the transparent colour at the bottom when false.
        /// </summary>
        LinearGradientBrush OpacityBrush(bool flag) {
            return new LinearGradientBrush {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(0, 1),
                GradientStops = new GradientStopCollection {
                    new GradientStop() {Offset = 0, Color = Constant.UIBackgroundColorgba },
                    new GradientStop() {Offset = 1, Color = flag ? Constant.UIBackgroundColorgba : Constant.UIBackgroundColorTrans}
                }
            };
        }
        protected override void OnAppearing() {
            base.OnAppearing();
            if (BindingContext != null) {
                // These steps run only once a BindingContext has been set; with a null context the
                // page appears without cart or tip updates.
                CarouselViewControl.SetCurrentItemViewZIndex(HomeImageSlider, 1);
                PopularPage.BackgroundColor = Constant.WhiteSmoke;
                NavigationPage.SetBackButtonTitle(this, AppResources.BackText);
                // Re-evaluated on every appearance so the cart bar tracks items added or removed
                // on other pages.
                ShowCartBar.IsVisible = Shopping.Instance.PurchaseItems.Any();
                // The tip is shown only while the LocationTip setting is false.
                if (!Settings.LocationTip) {
                    LandingFirstloadTip();
                }
            }
        }
        public void LandingFirstloadTip() {
            // The stored setting is read as a string and cast to MainPages, so that conversion
            // must exist for the stored value; with nothing stored the default is null.
            MainPages main = (MainPages)CrossSettings.Current.GetValueOrDefault(nameof(Settings.AboutPages), default(string));
            AppExtensions.ShowRerun(main.Landing, AppResources.LandingTip, 1, 1, 2, 1);
        }
        void LocallandingApiResponse(System.Net.HttpStatusCode statuscode) {
            Debug.WriteLine($"statuscode is {statuscode}");
            // Status codes are only logged unless notifications are enabled; Unauthorized and
            // NotFound both reuse the connection alert, and other codes are ignored.
            if (Settings.Notification) {
                switch (statuscode) {
                    case System.Net.HttpStatusCode.Unauthorized:
                        ShowAlertWithVerifyConnection();
                        break;
                    case System.Net.HttpStatusCode.NotFound:
                        ShowAlertWithVerifyConnection();
                        break;
                }
            }
        }
        private int currentPage = 0;
        //Ad Image Slider
        void CreateBannerSlider() {
            HomeImageSlider.ItemsSource = BannerSliderFromUrl();
        }
        //Ad Image Slider
        ObservableCollection<MAIN_BANNER> BannerSliderFromUrl() {
            try {
                return new ObservableCollection<MAIN_BANNER>() {
                    
                    new MAIN_BANNER { SRC = "LandingImage2.jpg" },
                    new MAIN_BANNER { SRC = "LandingImage3.jpg" }

                    };
            }
            catch {
                return new ObservableCollection<MAIN_BANNER>() {
                    new MAIN_BANNER { SRC = "LandingImage2.jpg" },
                    new MAIN_BANNER { SRC = "LandingImage3.jpg" }
                };
            }
        }
    }
}
