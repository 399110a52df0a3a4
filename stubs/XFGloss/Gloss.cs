// Stand-in for XFGloss: the page background gradient the XAML sets.
using System.Collections.Generic;
using Xamarin.Forms;

namespace XFGloss
{
    public class GradientStep
    {
        public Color StepColor { get; set; }
        public double StepPercentage { get; set; }
    }

    [ContentProperty(nameof(Steps))]
    public class Gradient
    {
        public int Rotation { get; set; }
        public List<GradientStep> Steps { get; } = new List<GradientStep>();
    }

    public static class ContentPageGloss
    {
        /// <summary>
        /// Only holds the gradient: nothing paints it, unlike XFGloss, whose renderers draw it
        /// behind the page.
        /// </summary>
        public static readonly BindableProperty BackgroundGradientProperty = BindableProperty.CreateAttached("BackgroundGradient", typeof(Gradient), typeof(ContentPageGloss), null);

        public static Gradient GetBackgroundGradient(BindableObject bindable) => (Gradient)bindable.GetValue(BackgroundGradientProperty);

        public static void SetBackgroundGradient(BindableObject bindable, Gradient value) => bindable.SetValue(BackgroundGradientProperty, value);
    }
}
