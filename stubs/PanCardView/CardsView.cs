// Stands in for PanCardView (CardsView, CarouselView, indicator and arrow controls), which no registry here serves.
// Behaves as a carousel showing ItemsSource[SelectedIndex] from ItemTemplate, moving on every SlideShowDuration ms or on an arrow's tap.
using System;
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace PanCardView
{
    /// <summary>
    /// Unlike the PanCardView library, whose cards follow the user's pan gesture and animate from
    /// one item to the next, this stub handles no swipe. It replaces the shown view at once, and it
    /// changes items only through the arrows, the slide show or a new SelectedIndex.
    /// </summary>
    public class CardsView : AbsoluteLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(CardsView),
                propertyChanged: (b, o, n) => ((CardsView)b).OnItemsSourceChanged(o as INotifyCollectionChanged, n as INotifyCollectionChanged));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CardsView),
                propertyChanged: (b, o, n) => ((CardsView)b).ShowCurrent());

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CardsView), 0, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((CardsView)b).ShowCurrent());

        public static readonly BindableProperty SlideShowDurationProperty =
            BindableProperty.Create(nameof(SlideShowDuration), typeof(int), typeof(CardsView), 0,
                propertyChanged: (b, o, n) => ((CardsView)b).StartSlideShow());

        private readonly ContentView _current = new ContentView();
        private int _slideShow;

        public CardsView()
        {
            SetLayoutBounds(_current, new Rectangle(0, 0, 1, 1));
            SetLayoutFlags(_current, AbsoluteLayoutFlags.All);
            Children.Add(_current);
        }

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public int SlideShowDuration
        {
            get => (int)GetValue(SlideShowDurationProperty);
            set => SetValue(SlideShowDurationProperty, value);
        }

        internal int ItemsCount => ItemsSource?.Count ?? 0;

        /// <summary>Raised when the shown item or the items change; the child controls follow it.</summary>
        internal event EventHandler CurrentChanged;

        /// <summary>Moves a control's handler from the cards view it followed to its new parent, when that is one; returns the one it follows now.</summary>
        internal static CardsView Follow(CardsView followed, Element parent, EventHandler onCurrentChanged)
        {
            if (followed != null)
            {
                followed.CurrentChanged -= onCurrentChanged;
            }
            var cards = parent as CardsView;
            if (cards != null)
            {
                cards.CurrentChanged += onCurrentChanged;
            }
            return cards;
        }

        /// <summary>Moves by step items, going round at either end.</summary>
        internal void Move(int step)
        {
            if (ItemsCount > 0)
            {
                SelectedIndex = ((SelectedIndex + step) % ItemsCount + ItemsCount) % ItemsCount;
            }
        }

        private void OnItemsSourceChanged(INotifyCollectionChanged oldItems, INotifyCollectionChanged newItems)
        {
            if (oldItems != null)
            {
                oldItems.CollectionChanged -= OnItemsChanged;
            }
            if (newItems != null)
            {
                newItems.CollectionChanged += OnItemsChanged;
            }
            ShowCurrent();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => ShowCurrent();

        private void ShowCurrent()
        {
            int index = SelectedIndex;
            if (index < 0 || index >= ItemsCount)
            {
                _current.Content = null;
            }
            else
            {
                object item = ItemsSource[index];
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                var content = template?.CreateContent();
                var view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                _current.Content = view;
            }
            CurrentChanged?.Invoke(this, EventArgs.Empty);
        }

        private void StartSlideShow()
        {
            int slideShow = ++_slideShow;
            if (SlideShowDuration > 0)
            {
                Device.StartTimer(TimeSpan.FromMilliseconds(SlideShowDuration), () =>
                {
                    if (slideShow != _slideShow)
                    {
                        return false;
                    }
                    Move(1);
                    return true;
                });
            }
        }
    }

    /// <summary>The cards view whose items slide in a row.</summary>
    public class CarouselView : CardsView
    {
    }
}

namespace PanCardView.Controls
{
    /// <summary>
    /// Shows a control, then, when fadeDuration is above 0, hides it (Opacity 0) after that many ms
    /// unless it is shown again meanwhile.
    /// </summary>
    internal class Fader
    {
        private int _shown;

        public void Show(VisualElement view, int fadeDuration)
        {
            int shown = ++_shown;
            view.Opacity = 1;
            if (fadeDuration > 0)
            {
                Device.StartTimer(TimeSpan.FromMilliseconds(fadeDuration), () =>
                {
                    if (shown == _shown)
                    {
                        view.Opacity = 0;
                    }
                    return false;
                });
            }
        }
    }

    /// <summary>One dot per item along the bottom of its cards view, the current one in SelectedIndicatorStyle.</summary>
    public class IndicatorsControl : StackLayout
    {
        public static readonly BindableProperty ToFadeDurationProperty =
            BindableProperty.Create(nameof(ToFadeDuration), typeof(int), typeof(IndicatorsControl), 0);

        public static readonly BindableProperty SelectedIndicatorStyleProperty =
            BindableProperty.Create(nameof(SelectedIndicatorStyle), typeof(Style), typeof(IndicatorsControl));

        public static readonly BindableProperty UnselectedIndicatorStyleProperty =
            BindableProperty.Create(nameof(UnselectedIndicatorStyle), typeof(Style), typeof(IndicatorsControl));

        private readonly Fader _fader = new Fader();
        private CardsView _cards;

        public IndicatorsControl()
        {
            Orientation = StackOrientation.Horizontal;
            Spacing = 5;
            Margin = new Thickness(10);
            AbsoluteLayout.SetLayoutBounds(this, new Rectangle(0.5, 1, -1, -1));
            AbsoluteLayout.SetLayoutFlags(this, AbsoluteLayoutFlags.PositionProportional);
        }

        public int ToFadeDuration
        {
            get => (int)GetValue(ToFadeDurationProperty);
            set => SetValue(ToFadeDurationProperty, value);
        }

        public Style SelectedIndicatorStyle
        {
            get => (Style)GetValue(SelectedIndicatorStyleProperty);
            set => SetValue(SelectedIndicatorStyleProperty, value);
        }

        public Style UnselectedIndicatorStyle
        {
            get => (Style)GetValue(UnselectedIndicatorStyleProperty);
            set => SetValue(UnselectedIndicatorStyleProperty, value);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            _cards = CardsView.Follow(_cards, Parent, OnCurrentChanged);
            if (_cards != null)
            {
                OnCurrentChanged(_cards, EventArgs.Empty);
            }
        }

        private void OnCurrentChanged(object sender, EventArgs e)
        {
            Children.Clear();
            for (int i = 0; i < _cards.ItemsCount; i++)
            {
                Children.Add(new Frame
                {
                    Padding = 0,
                    HasShadow = false,
                    CornerRadius = 5,
                    WidthRequest = 10,
                    HeightRequest = 10,
                    Style = i == _cards.SelectedIndex ? SelectedIndicatorStyle : UnselectedIndicatorStyle
                });
            }
            _fader.Show(this, ToFadeDuration);
        }
    }

    /// <summary>An arrow at one side of its cards view; tapping it shows the previous or next item.</summary>
    public class ArrowControl : ContentView
    {
        public static readonly BindableProperty ToFadeDurationProperty =
            BindableProperty.Create(nameof(ToFadeDuration), typeof(int), typeof(ArrowControl), 0);

        private readonly Fader _fader = new Fader();
        private CardsView _cards;

        protected ArrowControl(bool isRight)
        {
            Content = new Label { Text = isRight ? "›" : "‹", FontSize = 30, TextColor = Color.White, Padding = new Thickness(10, 0) };
            AbsoluteLayout.SetLayoutBounds(this, new Rectangle(isRight ? 1 : 0, 0.5, -1, -1));
            AbsoluteLayout.SetLayoutFlags(this, AbsoluteLayoutFlags.PositionProportional);
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => _cards?.Move(isRight ? 1 : -1);
            GestureRecognizers.Add(tap);
        }

        public int ToFadeDuration
        {
            get => (int)GetValue(ToFadeDurationProperty);
            set => SetValue(ToFadeDurationProperty, value);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            _cards = CardsView.Follow(_cards, Parent, OnCurrentChanged);
        }

        private void OnCurrentChanged(object sender, EventArgs e) => _fader.Show(this, ToFadeDuration);
    }

    public class LeftArrowControl : ArrowControl
    {
        public LeftArrowControl() : base(false)
        {
        }
    }

    public class RightArrowControl : ArrowControl
    {
        public RightArrowControl() : base(true)
        {
        }
    }
}
