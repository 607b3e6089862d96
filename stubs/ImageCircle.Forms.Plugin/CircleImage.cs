// Stands in for ImageCircle.Forms.Plugin (CircleImage), which no registry here serves.
// Behaves as a Xamarin.Forms Image clipped to a circle; the border colour and thickness are settings for the host's renderer.
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CircleImage), Color.White);

        public static readonly BindableProperty BorderThicknessProperty =
            BindableProperty.Create(nameof(BorderThickness), typeof(int), typeof(CircleImage), 0);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public int BorderThickness
        {
            get => (int)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width > 0 && height > 0)
            {
                Clip = new EllipseGeometry(new Point(width / 2, height / 2), width / 2, height / 2);
            }
        }
    }
}
