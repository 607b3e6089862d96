// Stands in for Xamarin.Forms.DragView, which no registry here serves.
// Behaves as a Frame showing ViewContent at StartBounds, a share of its parent's height; no pan reaches it here, so it never opens or shuts.
using System;

namespace Xamarin.Forms.DragView
{
    public enum DragDirectionType
    {
        Up,
        Down
    }

    /// <summary>
    /// Stands at StartBounds, kept between MinBounds and MaxBounds; DragDirection, StopGapBounds and
    /// SwipeThreshold are the pan's settings, which the stand-in keeps but no pan uses.
    /// </summary>
    public class DragView : Frame
    {
        public static readonly BindableProperty ViewContentProperty =
            BindableProperty.Create(nameof(ViewContent), typeof(View), typeof(DragView),
                propertyChanged: (b, o, n) => ((DragView)b).Content = (View)n);

        public static readonly BindableProperty DragDirectionProperty =
            BindableProperty.Create(nameof(DragDirection), typeof(DragDirectionType), typeof(DragView), DragDirectionType.Up);

        public static readonly BindableProperty MinBoundsProperty =
            BindableProperty.Create(nameof(MinBounds), typeof(double), typeof(DragView), 0d);

        public static readonly BindableProperty MaxBoundsProperty =
            BindableProperty.Create(nameof(MaxBounds), typeof(double), typeof(DragView), 1d);

        public static readonly BindableProperty StartBoundsProperty =
            BindableProperty.Create(nameof(StartBounds), typeof(double), typeof(DragView), 0d,
                propertyChanged: (b, o, n) => ((DragView)b).SetBounds((double)n));

        public static readonly BindableProperty StopGapBoundsProperty =
            BindableProperty.Create(nameof(StopGapBounds), typeof(double), typeof(DragView), 0d);

        public static readonly BindableProperty SwipeThresholdProperty =
            BindableProperty.Create(nameof(SwipeThreshold), typeof(double), typeof(DragView), 0d);

        private double _bounds;

        public DragView()
        {
            Padding = 0;
            HasShadow = false;
            IsClippedToBounds = true;
        }

        public View ViewContent
        {
            get => (View)GetValue(ViewContentProperty);
            set => SetValue(ViewContentProperty, value);
        }

        public DragDirectionType DragDirection
        {
            get => (DragDirectionType)GetValue(DragDirectionProperty);
            set => SetValue(DragDirectionProperty, value);
        }

        public double MinBounds
        {
            get => (double)GetValue(MinBoundsProperty);
            set => SetValue(MinBoundsProperty, value);
        }

        public double MaxBounds
        {
            get => (double)GetValue(MaxBoundsProperty);
            set => SetValue(MaxBoundsProperty, value);
        }

        public double StartBounds
        {
            get => (double)GetValue(StartBoundsProperty);
            set => SetValue(StartBoundsProperty, value);
        }

        public double StopGapBounds
        {
            get => (double)GetValue(StopGapBoundsProperty);
            set => SetValue(StopGapBoundsProperty, value);
        }

        public double SwipeThreshold
        {
            get => (double)GetValue(SwipeThresholdProperty);
            set => SetValue(SwipeThresholdProperty, value);
        }

        private double ParentHeight => (Parent as VisualElement)?.Height ?? -1;

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent is VisualElement parent)
            {
                parent.SizeChanged += (s, e) => SetBounds(_bounds);
            }
        }

        private void SetBounds(double bounds)
        {
            _bounds = Math.Max(MinBounds, Math.Min(MaxBounds, bounds));
            if (ParentHeight > 0)
            {
                HeightRequest = _bounds * ParentHeight;
            }
        }
    }
}
