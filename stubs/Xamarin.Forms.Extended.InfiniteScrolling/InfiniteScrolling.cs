// Stands in for Xamarin.Forms.Extended.InfiniteScrolling, which no registry here serves.
// Behaves: when a ListView's last item appears, its InfiniteScrollBehavior has the InfiniteScrollCollection run OnLoadMore and append the result.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Xamarin.Forms.Extended
{
    internal interface IInfiniteScrollLoader
    {
        bool CanLoadMore { get; }
        bool IsLoadingMore { get; }
        Task LoadMoreAsync();
    }

    public class InfiniteScrollCollection<T> : ObservableCollection<T>, IInfiniteScrollLoader
    {
        private bool _isLoadingMore;

        /// <summary>Gets the next items; the collection appends them.</summary>
        public Func<Task<IEnumerable<T>>> OnLoadMore { get; set; }

        /// <summary>Whether there are more items to load; without it, there always are.</summary>
        public Func<bool> OnCanLoadMore { get; set; }

        public bool CanLoadMore => OnCanLoadMore?.Invoke() ?? true;

        public bool IsLoadingMore
        {
            get => _isLoadingMore;
            private set
            {
                _isLoadingMore = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsLoadingMore)));
            }
        }

        public async Task LoadMoreAsync()
        {
            if (IsLoadingMore || OnLoadMore == null)
            {
                return;
            }
            IsLoadingMore = true;
            try
            {
                var result = await OnLoadMore();
                if (result != null)
                {
                    AddRange(result);
                }
            }
            finally
            {
                IsLoadingMore = false;
            }
        }

        /// <summary>Appends the items with one change notification.</summary>
        public void AddRange(IEnumerable<T> items)
        {
            var added = new List<T>(items);
            if (added.Count == 0)
            {
                return;
            }
            int start = Count;
            foreach (var item in added)
            {
                Items.Add(item);
            }
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, start));
        }
    }

    public class InfiniteScrollBehavior : Behavior<ListView>
    {
        public static readonly BindableProperty IsLoadingMoreProperty =
            BindableProperty.Create(nameof(IsLoadingMore), typeof(bool), typeof(InfiniteScrollBehavior), false, BindingMode.TwoWay);

        private ListView _listView;
        private IInfiniteScrollLoader _loader;

        /// <summary>True while the list's collection loads more; while true, no load starts.</summary>
        public bool IsLoadingMore
        {
            get => (bool)GetValue(IsLoadingMoreProperty);
            set => SetValue(IsLoadingMoreProperty, value);
        }

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            _listView = bindable;
            // The behavior binds against the list's context, as the list's own bindings do.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnListBindingContextChanged;
            bindable.PropertyChanged += OnListPropertyChanged;
            bindable.ItemAppearing += OnItemAppearing;
            SetLoader(bindable.ItemsSource);
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.BindingContextChanged -= OnListBindingContextChanged;
            bindable.PropertyChanged -= OnListPropertyChanged;
            bindable.ItemAppearing -= OnItemAppearing;
            SetLoader(null);
            _listView = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnListBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = _listView.BindingContext;
        }

        private void OnListPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ListView.ItemsSourceProperty.PropertyName)
            {
                SetLoader(_listView.ItemsSource);
            }
        }

        private void SetLoader(IEnumerable source)
        {
            if (_loader is INotifyPropertyChanged old)
            {
                old.PropertyChanged -= OnLoaderPropertyChanged;
            }
            _loader = source as IInfiniteScrollLoader;
            if (_loader is INotifyPropertyChanged loader)
            {
                loader.PropertyChanged += OnLoaderPropertyChanged;
            }
        }

        private void OnLoaderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IInfiniteScrollLoader.IsLoadingMore))
            {
                IsLoadingMore = ((IInfiniteScrollLoader)sender).IsLoadingMore;
            }
        }

        private async void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var items = _listView.ItemsSource as IList;
            if (IsLoadingMore || _loader == null || items == null || items.Count == 0)
            {
                return;
            }
            if (Equals(items[items.Count - 1], e.Item) && _loader.CanLoadMore)
            {
                await _loader.LoadMoreAsync();
            }
        }
    }
}
