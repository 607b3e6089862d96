// Stands in for DLToolkit.Forms.Controls.FlowListView, which no registry here serves.
// Behaves as a ListView that holds FlowColumnCount, FlowColumnTemplate and FlowItemTappedCommand; the app's one FlowListView is hidden and gets no items, so it builds no rows.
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
    }
}
