// Stands in for DLToolkit.Forms.Controls.FlowListView, which no registry here serves.
// Behaves as a ListView whose rows lay up to FlowColumnCount items side by side, each from FlowColumnTemplate; tapping one runs FlowItemTappedCommand.
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public class FlowListView : ListView
    {
        public static readonly BindableProperty FlowColumnCountProperty =
            BindableProperty.Create(nameof(FlowColumnCount), typeof(int), typeof(FlowListView), 1);

        public static readonly BindableProperty FlowColumnTemplateProperty =
            BindableProperty.Create(nameof(FlowColumnTemplate), typeof(DataTemplate), typeof(FlowListView));

        public static readonly BindableProperty FlowItemTappedCommandProperty =
            BindableProperty.Create(nameof(FlowItemTappedCommand), typeof(ICommand), typeof(FlowListView));

        /// <summary>The package's start-up call; the stand-in needs no set-up.</summary>
        public static void Init()
        {
        }

        public FlowListView()
        {
            // Each row of ItemsSource is a list of the items shown side by side in that row.
            ItemTemplate = new DataTemplate(() => new ViewCell { View = new FlowRow(this) });
        }

        public int FlowColumnCount
        {
            get => (int)GetValue(FlowColumnCountProperty);
            set => SetValue(FlowColumnCountProperty, value);
        }

        public DataTemplate FlowColumnTemplate
        {
            get => (DataTemplate)GetValue(FlowColumnTemplateProperty);
            set => SetValue(FlowColumnTemplateProperty, value);
        }

        public ICommand FlowItemTappedCommand
        {
            get => (ICommand)GetValue(FlowItemTappedCommandProperty);
            set => SetValue(FlowItemTappedCommandProperty, value);
        }

        private class FlowRow : Grid
        {
            private readonly FlowListView _list;

            public FlowRow(FlowListView list)
            {
                _list = list;
            }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();
                Children.Clear();
                ColumnDefinitions.Clear();
                for (int i = 0; i < _list.FlowColumnCount; i++)
                {
                    ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                }
                int column = 0;
                foreach (var item in BindingContext as IEnumerable ?? new object[0])
                {
                    if (column == _list.FlowColumnCount)
                    {
                        break;
                    }
                    var content = _list.FlowColumnTemplate?.CreateContent();
                    var view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
                    view.BindingContext = item;
                    var tap = new TapGestureRecognizer();
                    tap.Tapped += (s, e) =>
                    {
                        var command = _list.FlowItemTappedCommand;
                        if (command != null && command.CanExecute(item))
                        {
                            command.Execute(item);
                        }
                    };
                    view.GestureRecognizers.Add(tap);
                    Children.Add(view, column++, 0);
                }
            }
        }
    }
}
