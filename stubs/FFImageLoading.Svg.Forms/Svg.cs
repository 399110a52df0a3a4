// Stand-in for FFImageLoading.Svg.Forms: an SVG image source read from an embedded resource, and its view.
using System.Reflection;
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgImageSource : ImageSource
    {
        public string Resource { get; private set; }
        public Assembly Assembly { get; private set; }

        public override bool IsEmpty => string.IsNullOrEmpty(Resource);

        public static SvgImageSource FromResource(string resource, Assembly resolvingAssembly = null) =>
            new SvgImageSource { Resource = resource, Assembly = resolvingAssembly ?? Assembly.GetCallingAssembly() };
    }

    public class SvgCachedImage : FFImageLoading.Forms.CachedImage
    {
    }
}
