/*
 * Extends the Xamarin.Forms content page with a bindable on/off flag and a settable action, named
 * for overriding back-button handling, so pages can carry both values from XAML or code.
 */
using Xamarin.Forms;

namespace DALSALIA.Views
{
    public class CustomContentPage : ContentPage
    {
        /// <summary>
        /// Registered with a default of false, so the flag stays off unless XAML or code sets it.
        /// </summary>
        public static readonly BindableProperty EnableBackButtonOverrideProperty =
            BindableProperty.Create(
                nameof(EnableBackButtonOverride),
                typeof(bool),
                typeof(CustomContentPage),
                default(bool));

        public bool EnableBackButtonOverride
        {
            get => (bool)GetValue(CustomContentPage.EnableBackButtonOverrideProperty);
            set => SetValue(CustomContentPage.EnableBackButtonOverrideProperty, value);
        }

        /// <summary>
        /// A plain property rather than a bindable one, so it stays null until code assigns it.
        /// </summary>
        public System.Action CustomBackButtonAction { get; set; }
    }
}
