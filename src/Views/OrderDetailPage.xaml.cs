/*
 * Shows one order's details on a modal page: it binds an OrderDetailsViewModel built from the
 * given order, records page preferences each time it appears, and closes through the back image.
 */
using System;

using CalmeTo.Models;
using CalmeTo.ViewModels;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views {
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class OrderDetailPage : ContentPage {
OrderDetailsViewModel viewModel;
/// <summary>
/// This constructor leaves viewModel and BindingContext unset.
/// </summary>
public OrderDetailPage() {
InitializeComponent();
}
protected override void OnAppearing() {
base.OnAppearing();
Preferences.Set("PageType","1");
Preferences.Set("PageFrom","child");
}

public OrderDetailPage(MyOrders myOrders) {
InitializeComponent();
viewModel = new OrderDetailsViewModel(myOrders);
BindingContext = viewModel;
}

async void ImgBack_Clicked(object sender, EventArgs e) {
// The page must be on the modal stack for this to close it.
await Navigation.PopModalAsync();
}
}
}
