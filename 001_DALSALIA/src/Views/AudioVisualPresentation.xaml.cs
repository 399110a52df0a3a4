/*
 * Shows two image buttons loaded from embedded resources, and each tap pushes a WebViewer for one
 * presentation's address onto the current navigation stack.
 */
using System;
using Xamarin.Forms;

namespace DALSALIA.Views
{
    /// <summary>
    /// The school hymn and march presentations, each opened in WebViewer.
    /// </summary>
    public partial class AudioVisualPresentation : ContentPage
    {
        public AudioVisualPresentation()
        {
            InitializeComponent();
            Hymn.Source = ImageSource.FromResource(Constants.Resources.HYMN_BTN);
            March.Source = ImageSource.FromResource(Constants.Resources.MARCH_BTN);
        }

        async void OpenHymn(object sender, EventArgs e)
        {
            // The Uri(string) constructor needs an absolute address, so a relative constant throws
            // here.
            await Navigation.PushAsync(new WebViewer(new Uri(Constants.Endpoint.SCHOOL_HYMN)));
        }

        async void OpenMarch(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new WebViewer(new Uri(Constants.Endpoint.SCHOOL_MARCH)));
        }
    }
}
