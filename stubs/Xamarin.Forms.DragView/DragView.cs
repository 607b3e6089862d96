// Stands in for Xamarin.Forms.DragView, which no registry here serves.
// Behaves as a Frame showing ViewContent whose height, a share of its parent's, a pan in DragDirection opens and the other way shuts.
using System;

namespace Xamarin.Forms.DragView
{
    public enum DragDirectionType
    {
        Up,
        Down
    }

    /// <summary>
    /// Opens from StartBounds between MinBounds and MaxBounds; on release it snaps open or shut once
    /// moved more than StopGapBounds, else back. Pans shorter than SwipeThreshold do not move it.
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
        private double _panStart;

        public DragView()
        {
            Padding = 0;
            HasShadow = false;
            IsClippedToBounds = true;
            var pan = new PanGestureRecognizer();
            pan.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(pan);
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

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (ParentHeight <= 0)
            {
                return;
            }
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    _panStart = _bounds;
                    break;
                case GestureStatus.Running:
                    if (Math.Abs(e.TotalY) >= SwipeThreshold)
                    {
                        double opened = DragDirection == DragDirectionType.Up ? -e.TotalY : e.TotalY;
                        SetBounds(_panStart + opened / ParentHeight);
                    }
                    break;
                case GestureStatus.Completed:
                case GestureStatus.Canceled:
                    double moved = _bounds - _panStart;
                    SetBounds(moved > StopGapBounds ? MaxBounds : moved < -StopGapBounds ? MinBounds : _panStart);
                    break;
            }
        }
    }
}
