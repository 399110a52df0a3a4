/*
 * Holds shared static appearance values for frames: no width, corner radius 100, two translucent
 * gray colors and white.
 */
using Xamarin.Forms;

namespace DALSALIA.Views
{
    public class CustomFrame : Frame
    {
        /// <summary>
        /// Static fields, so one change is seen by every reader.
        /// </summary>
        public static float myFrameWidth = 0f;
        public static float myCornerRadius = 100f;
        public static Color myFrameColorDark = Color.FromHex("#B3D3D3D3");
        public static Color myFrameColorLight = Color.FromHex("#80D3D3D3");
        public static Color myBackgroundColor = Color.White;
    }
}
