// Stand-in for FFImageLoading.Transformations: the circle crop the XAML adds to a CachedImage.
namespace FFImageLoading.Transformations
{
    public class CircleTransformation : FFImageLoading.Work.ITransformation
    {
        public string BorderHexColor { get; set; }
        public double BorderSize { get; set; }
    }
}
