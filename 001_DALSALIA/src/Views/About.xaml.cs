/*
 * A Xamarin.Forms page whose content comes from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DALSALIA.ViewModels;

namespace DALSALIA.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AboutPage : ContentPage
	{
		public AboutPage()
		{
			// Builds the controls declared in the XAML; without it the page shows nothing.
			InitializeComponent();
		}
	}
}
