/*
 * Shows a web address in an embedded web view, with a label for the current URL and a title label
 * filled from the page's own HTML. Every navigation whose URL contains "https" triggers a separate
 * background download of that address, and the text after the first title tag becomes the title.
 * Other navigations are cancelled and the view steps back. Failures while fetching or parsing
 * leave the title as it was.
 */
using System;
using System.Net;

using Xamarin.Forms;


namespace DALSALIA.Views
{
    public partial class WebViewer : ContentPage
    {
        private Uri parentUri;

        public WebViewer(Uri uri)
        {
            InitializeComponent();

            parentUri = uri;

            ViewHolder.Source = parentUri;

            RefreshUI(uri);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void RefreshUI(Uri uri)
        {
            WebRequest request;
            try
            {
                request = WebRequest.Create(uri);
                // The callback runs off the UI thread, so the label update below is posted to the
                // main thread.
                request.BeginGetResponse(result =>
                {
                    try
                    {
                        string html;
                        using (var response = request.EndGetResponse(result))
                        using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
                            html = reader.ReadToEnd();

                        // Splitting on the tag strings isolates the title. For example,
                        // "<head><title>Home</title>" gives ["<head>", "Home", ""], and index 1 is
                        // "Home". Without a title tag there is no index 1, and the resulting
                        // exception is swallowed below.
                        string[] _titleSplitHelper1 = { "<title>", "<title id=\"pageTitle\">", "</title>"};
                        string[] _titlePending = html.Split(_titleSplitHelper1, StringSplitOptions.None);
                        string _title = _titlePending[1];

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Title.Text = _title;
                        });

                    }
                    catch (Exception)
                    {
                        //unable to update the title text
                    }
                }, null);
            }
            catch (Exception)
            {
                //unable to update the title text
            }
        }

        private void WebviewNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (!e.Url.Contains("https"))
            {
                e.Cancel = true;
                ViewHolder.GoBack();
            }
            else
            {
                URLText.Text = e.Url;

                // This placeholder stays visible until the background fetch finishes, or
                // permanently if it fails.
                Title.Text = "Loading...";

                RefreshUI(new Uri(e.Url));
            }
        }

        private void WebviewNavigated(object sender, WebNavigatedEventArgs e)
        {
            URLText.Text = e.Url;
            // This catches addresses that were reached without the Navigating check stopping them.
            if (!e.Url.Contains("https"))
            {
                ViewHolder.GoBack();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // The browser steps back while it has history; only then is the page left.
            if (ViewHolder.CanGoBack)
            {
                ViewHolder.GoBack();
                return true;
            }

            return base.OnBackButtonPressed();
        }

    }
}
