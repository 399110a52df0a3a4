/*
 * Routes to the platform effect registered as Xamarin.ShowHidePassEffect, carrying an EntryText
 * string.
 */
using Xamarin.Forms;

namespace DALSALIA.Utils.Effects
{
    public class ShowHidePassEffect : RoutingEffect
    {
        public string EntryText { get; set; }
        public ShowHidePassEffect() : base($"Xamarin.{nameof(ShowHidePassEffect)}") { }
    }
}
