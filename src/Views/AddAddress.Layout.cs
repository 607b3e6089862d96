/*
 * Builds the add-address page in code: page-level colors and styles, a custom navigation title bar
 * with back button and logo, and labelled field rows stacked in a scroll view. Most entries bind
 * Text by property name to the page's BindingContext. An AbsoluteLayout overlays the Submit bar on
 * the scroll view, and clicks go to ImgBack_Clicked and BtnSubmit_Clicked.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;
using CalmeTo.Behaviors;
using CalmeTo.CustomControls;
using CalmeTo.Effects;

namespace CalmeTo.Views
{
    public partial class AddAddress : ContentPage
    {
        private ImageButton ImgBack;
        private Label Title;
        private StackLayout Fullform;
        private StackLayout AddForm;
        private CustomEntry FirstName;
        private CustomEntry LastName;
        private CustomEntry MobileNumber;
        private CustomEntry Email;
        private CustomEntry Password;
        private Picker GenderPicker;
        private CustomEntry Address;
        private CustomEntry City;
        /// <summary>
        /// Its row is hidden, and its text is fixed rather than bound.
        /// </summary>
        private CustomEntry Province;
        private Picker CountryPicker;
        private CheckBox chkDefault;
        private Button BtnSubmit;

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("LightGreenColor", Color.FromHex("#2FA999"));
            Resources.Add("BorderColor", Color.FromHex("#D8D8D8"));

            var lableStyle = new Style(typeof(Label));
            lableStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#666666") });
            lableStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 18d });
            Resources.Add("LableStyle", lableStyle);

            var mediumStyle = new Style(typeof(Label));
            mediumStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#666666") });
            mediumStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 16d });
            Resources.Add("MediumStyle", mediumStyle);

            var frameStyle = new Style(typeof(Frame));
            frameStyle.Setters.Add(new Setter { Property = Frame.HasShadowProperty, Value = false });
            frameStyle.Setters.Add(new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Thickness(0) });
            frameStyle.Setters.Add(new Setter { Property = Frame.CornerRadiusProperty, Value = 5f });
            Resources.Add("FrameStyle", frameStyle);

            var entryStyle = new Style(typeof(Entry));
            entryStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 60d });
            entryStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(5, 0, 0, 0) });
            entryStyle.Setters.Add(new Setter { Property = Entry.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            entryStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 60d });
            Resources.Add("EntryStyle", entryStyle);

            SetValue(Page.TitleProperty, "Add New Address");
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
                FontFamily = "PTSans-B",
                FontSize = 20,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Add New Address",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var logo = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                Source = "company_logo",
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var titleView = new StackLayout { Orientation = StackOrientation.Horizontal };
            titleView.Children.Add(ImgBack);
            titleView.Children.Add(Title);
            titleView.Children.Add(logo);
            NavigationPage.SetTitleView(this, titleView);

            AddForm = new StackLayout { Spacing = 12 };

            var addFormEntryStyle = new Style(typeof(Entry));
            addFormEntryStyle.Setters.Add(new Setter { Property = Entry.FontSizeProperty, Value = 18d });
            addFormEntryStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 50d });
            AddForm.Resources.Add(addFormEntryStyle);

            var addFormLabelStyle = new Style(typeof(Label));
            addFormLabelStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10, 5) });
            addFormLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) });
            addFormLabelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            AddForm.Resources.Add(addFormLabelStyle);

            FirstName = CreateEntry(entryStyle, Keyboard.Text, "eg: FirstName");
            FirstName.SetBinding(Entry.TextProperty, "FirstName");
            AddForm.Children.Add(CreateFieldRow(frameStyle, "First Name", FirstName));

            LastName = CreateEntry(entryStyle, Keyboard.Text, "eg: LastName");
            LastName.SetBinding(Entry.TextProperty, "LastName");
            AddForm.Children.Add(CreateFieldRow(frameStyle, "Last Name", LastName));

            MobileNumber = CreateEntry(entryStyle, Keyboard.Telephone, "+8801XX-XXXXXXX");
            MobileNumber.SetBinding(Entry.TextProperty, "MobileNumber");
            var maxLengthValidator = new MaxLengthValidatorBehavior();
            maxLengthValidator.SetValue(MaxLengthValidatorBehavior.MaxLengthProperty, 13);
            MobileNumber.Behaviors.Add(maxLengthValidator);
            AddForm.Children.Add(CreateFieldRow(frameStyle, "Phone", MobileNumber));

            Email = CreateEntry(entryStyle, Keyboard.Text, "Your email address");
            Email.SetBinding(Entry.TextProperty, "Email");
            Email.Behaviors.Add(new EmailValidatorBehavior());
            AddForm.Children.Add(CreateFieldRow(frameStyle, "Email", Email));

            Password = CreateEntry(entryStyle, Keyboard.Text, "Password");
            Password.IsPassword = true;
            Password.SetBinding(Entry.TextProperty, "Password");
            Password.Behaviors.Add(new PasswordValidationBehavior());
            Password.Effects.Add(new ShowHidePassEffect());
            var passwordRow = CreateFieldRow(frameStyle, "Password", Password);
            passwordRow.Children.Insert(1, new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "password must be 8-16 character long and contain one uppercase and one lowercase character.",
                TextColor = Color.Red
            });
            AddForm.Children.Add(passwordRow);

            GenderPicker = new Picker
            {
                Title = "Select Gender",
                HeightRequest = 50,
                ItemsSource = new string[] { "Male", "Female" }
            };
            AddForm.Children.Add(CreateFieldRow(frameStyle, "Gender  ", GenderPicker));

            Address = CreateEntry(entryStyle, Keyboard.Text, "eg: Address");
            Address.SetBinding(Entry.TextProperty, "Address");
            AddForm.Children.Add(CreateFieldRow(frameStyle, "Address ", Address));

            City = CreateEntry(entryStyle, Keyboard.Text, "eg: City");
            City.SetBinding(Entry.TextProperty, "City");
            AddForm.Children.Add(CreateFieldRow(frameStyle, "City ", City));

            Province = CreateEntry(entryStyle, Keyboard.Text, "eg: Province");
            Province.Text = "CTG";
            var provinceRow = CreateFieldRow(frameStyle, "Province  ", Province);
            provinceRow.IsVisible = false;
            AddForm.Children.Add(provinceRow);

            CountryPicker = new Picker
            {
                Title = "Select Country",
                HeightRequest = 50,
                ItemsSource = new string[] { "Bangladesh" }
            };
            AddForm.Children.Add(CreateFieldRow(frameStyle, "Country  ", CountryPicker));

            chkDefault = new CheckBox();
            Grid.SetColumn(chkDefault, 0);
            var commonStates = new VisualStateGroup { Name = "CommonStates" };
            var normalState = new VisualState { Name = "Normal" };
            normalState.Setters.Add(new Setter { Property = CheckBox.ColorProperty, Value = Color.Red });
            commonStates.States.Add(normalState);
            var checkedState = new VisualState { Name = "IsChecked" };
            checkedState.Setters.Add(new Setter { Property = CheckBox.ColorProperty, Value = Color.Green });
            commonStates.States.Add(checkedState);
            VisualStateManager.GetVisualStateGroups(chkDefault).Add(commonStates);

            var defaultRow = new StackLayout
            {
                BackgroundColor = Color.White,
                IsVisible = false,
                Orientation = StackOrientation.Vertical
            };
            defaultRow.Children.Add(new Label { Text = "Default Address  " });
            defaultRow.Children.Add(chkDefault);
            AddForm.Children.Add(defaultRow);

            AddForm.Children.Add(new BoxView { HeightRequest = 40 });

            Fullform = new StackLayout
            {
                Padding = new Thickness(20),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 12,
                VerticalOptions = LayoutOptions.Start
            };
            Fullform.Children.Add(AddForm);

            var scrollView = new ScrollView { Content = Fullform };
            AbsoluteLayout.SetLayoutBounds(scrollView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(scrollView, AbsoluteLayoutFlags.All);

            BtnSubmit = new Button
            {
                BackgroundColor = Color.FromHex("#F77000"),
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
                HeightRequest = 60,
                HorizontalOptions = LayoutOptions.Fill,
                Text = "Submit",
                TextColor = Color.White
            };
            BtnSubmit.Clicked += BtnSubmit_Clicked;

            var buttonHolder = new StackLayout();
            buttonHolder.Children.Add(BtnSubmit);

            var bottomBar = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            AbsoluteLayout.SetLayoutBounds(bottomBar, new Rectangle(1, 1, 1, 1));
            AbsoluteLayout.SetLayoutFlags(bottomBar, AbsoluteLayoutFlags.All);
            bottomBar.Children.Add(buttonHolder);

            var root = new AbsoluteLayout();
            root.Children.Add(scrollView);
            root.Children.Add(bottomBar);
            Content = root;
        }

        /// <summary>
        /// Because Style is set explicitly, the keyless Entry style in AddForm.Resources never
        /// reaches these entries. Values set directly here, such as FontSize 20, override
        /// entryStyle setters.
        /// </summary>
        private static CustomEntry CreateEntry(Style entryStyle, Keyboard keyboard, string placeholder)
        {
            var entry = new CustomEntry
            {
                BackgroundColor = Color.White,
                FontSize = 20,
                HorizontalTextAlignment = TextAlignment.Center,
                Keyboard = keyboard,
                Placeholder = placeholder,
                Style = entryStyle
            };
            entry.SetValue(CustomEntry.BorderColorProperty, Color.FromHex("#F7DF00"));
            entry.SetValue(CustomEntry.IsCurvedCornersEnabledProperty, true);
            return entry;
        }

        /// <summary>
        /// The caption is child 0 and the frame is child 1. The password row inserts a hint at
        /// index 1, which pushes its frame to index 2.
        /// </summary>
        private static StackLayout CreateFieldRow(Style frameStyle, string caption, View content)
        {
            var row = new StackLayout
            {
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Vertical
            };
            row.Children.Add(new Label { Text = caption });
            row.Children.Add(new Frame { Style = frameStyle, Content = content });
            return row;
        }
    }
}
