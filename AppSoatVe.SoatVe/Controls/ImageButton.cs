/*
 * Shows its content on top of a picture that fills the whole control. The control template stacks
 * an Image, bound to the Image property, and a ContentPresenter in one Grid cell. BorderWidth
 * becomes an equal Padding on every side, which insets that grid.
 */
using Xamarin.Forms;

namespace AppSoatVe.SoatVe.Controls
{
    /// <summary>
    /// A content host drawn over a picture (Image, stretched to its size), inset by BorderWidth.
    /// </summary>
    public class ImageButton : ContentView
    {
        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(ImageButton), null);

        /// <summary>
        /// Each change copies the new width into Padding on all four sides, so BorderWidth 3 gives
        /// Thickness(3, 3, 3, 3).
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(ImageButton), 0d,
                propertyChanged: (b, o, n) => ((ImageButton)b).Padding = new Thickness((double)n));

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        public ImageButton()
        {
            ControlTemplate = new ControlTemplate(() =>
            {
                var picture = new Xamarin.Forms.Image { Aspect = Aspect.Fill };
                // The binding's source is the control itself, so the picture follows the Image
                // property whatever BindingContext the control inherits.
                picture.SetBinding(Xamarin.Forms.Image.SourceProperty, new Binding(nameof(Image), source: this));
                // Both children share the single cell, and the presenter is added last, so the
                // content draws over the picture.
                return new Grid { Children = { picture, new ContentPresenter() } };
            });
        }
    }
}
