/*
 * Shows a loading screen whose view model fills the progress bar, mirrors that progress as a
 * rounded-up percentage, and opens the main page at 100%. Text changes on the info label fade out
 * and back in over one second each.
 */
using System;

using Xamarin.Forms;

using DALSALIA.ViewModels;

namespace DALSALIA.Views
{
	public partial class LoadingPage : ContentPage
	{
        private readonly LoadingViewModel viewModel;

        public LoadingPage ()
		{
			InitializeComponent ();

            BindingContext = viewModel = new LoadingViewModel();
            // Wiring happens before StartLoading runs, so the view model already holds the bar and
            // early progress changes reach the handlers.
            ProgressLoading();

            viewModel.StartLoading.Execute(null);
		}

        public void ProgressLoading()
        {
            viewModel.bar = pBar;

            pBar.PropertyChanged += UpdatePText;
            textualInfo.PropertyChanging += TextChanging;
            textualInfo.PropertyChanged += TextChanged;
        }

        void TextChanging(object sender, EventArgs e)
        {
            (sender as Label).FadeTo(0, 1000, Easing.Linear);
        }

        void TextChanged(object sender, EventArgs e)
        {
            (sender as Label).FadeTo(1, 1000, Easing.Linear);
        }

        void UpdatePText(object sender, EventArgs e) 
        {
            double progress = pBar.Progress;
            // Rounds up, so a progress of 0.421 shows 43%.
            percentage.Text = ((int)Math.Ceiling(progress * 100)) + "%";

            if ((int)Math.Ceiling(progress * 100) >= 100)
            {
                App.GoToMain();
            }
        }
	}
}
