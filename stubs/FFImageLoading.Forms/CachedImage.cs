// Stand-in for FFImageLoading.Forms: an image view with the properties the XAML and code set.
using System.Collections.Generic;
using Xamarin.Forms;

namespace FFImageLoading.Work
{
    public interface ITransformation { }
}

namespace FFImageLoading.Forms
{
    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage));

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>
        /// These are plain properties in this stub, not bindable ones as in FFImageLoading, so XAML
        /// bindings can't target them.
        /// </summary>
        public ImageSource ErrorPlaceholder { get; set; }
        public ImageSource LoadingPlaceholder { get; set; }
        public bool DownsampleToViewSize { get; set; }
        public Aspect Aspect { get; set; }
        public List<FFImageLoading.Work.ITransformation> Transformations { get; set; } = new List<FFImageLoading.Work.ITransformation>();
    }
}
