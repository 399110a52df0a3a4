/*
 * Keeps frame styling values in public static fields, so one assignment changes them for all
 * readers.
 */
using Xamarin.Forms;

namespace DALSALIA
{
    public class MaterialFrame : Frame
    {
        //main colors
        public static float myFrameWidth = 2f;
        public static float myCornerRadius = 10f;
        public static Color myFrameColor = Color.Transparent;
        public static Color myBackgroundColor = Color.FromHex("#80D3D3D3");
    }

}
