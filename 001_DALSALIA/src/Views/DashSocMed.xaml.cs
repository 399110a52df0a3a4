/*
 * Hosts the campus website inside a tab of a TabbedPage and decides which links stay in the web
 * view. WebviewNavigating starts the pull-to-refresh spinner and cancels phone, mail, off-site and
 * print links, handing them to the system. WebviewNavigated ends the spinner, swaps between the
 * web view and a placeholder on failure, and records campus URLs. The back button steps back
 * through the web view until that fails, then switches to the first tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALSALIA.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashSocMed : ContentPage
    {
        /// <summary>
        /// Also the binding context; its apiManager.IsConnected decides whether OnAppearing
        /// reloads.
        /// </summary>
        DashBoardViewModel viewModel;
        /// <summary>
        /// Only its emptiness is ever read, in OnBackButtonPressed.
        /// </summary>
        List<string> history;
        TabbedPage parent;

        public DashSocMed(DashBoardViewModel context, TabbedPage parent)
        {
            InitializeComponent();

            BindingContext = viewModel = context;
            history = new List<string>();
            this.parent = parent;

            // A pull reloads the page; WebviewNavigated later clears the spinner the navigation
            // starts.
            PullToRefresh.RefreshCommand = new Command(Refresh);
        }

        void Refresh(object sender, EventArgs e)
        {
            MainWebView.Reload();
        }
        void Refresh()
        {
            MainWebView.Reload();
        }
        void WebviewNavigating(object sender, WebNavigatingEventArgs e)
        {
            PullToRefresh.IsRefreshing = true;
            Placeholder.IsVisible = false;
            var uriSplit = e.Url.Split('/');

            if (!e.Url.Contains("https"))
            {
                // Phone and mail links are cancelled here and handed to the system dialer or mail
                // app, and the view stays on its page; any other non-https URL loads in the view
                // unchanged. A cancelled navigation raises no Navigated, so the spinner ends here.
                if (e.Url.Contains("tel:") || e.Url.Contains("mailto"))
                {
                    e.Cancel = true;
                    PullToRefresh.IsRefreshing = false;
                    Device.OpenUri(new Uri(e.Url));
                }
                return;
            }

            // Any host other than these three names opens in the system browser instead.
            if (!uriSplit[2].Equals("www.campus.example") && !uriSplit[2].Equals("m.campus.example") && !uriSplit[2].Equals("campus.example"))
            {
                Device.OpenUri(new Uri(e.Url));
                e.Cancel = true;
                PullToRefresh.IsRefreshing = false;
                return;
            }

            // Matches "print" anywhere in a campus URL, path or query.
            if (e.Url.Contains("print"))
            {
                Device.OpenUri(new Uri(e.Url));
                e.Cancel = true;
                PullToRefresh.IsRefreshing = false;
            }
        }
        void WebviewNavigated(object sender, WebNavigatedEventArgs e)
        {
            var uriSplit = e.Url.Split('/');
            // If a filtered URL still finishes loading, GoBack returns the view to the page before
            // it.
            if (e.Url.Contains("tel:") || e.Url.Contains("mailto"))
            {
                MainWebView.GoBack();
            }
            else if (uriSplit.Length < 3 || !uriSplit[2].Equals("www.campus.example") && !uriSplit[2].Equals("m.campus.example") && !uriSplit[2].Equals("campus.example"))
            {
                MainWebView.GoBack();
            }
            else if (e.Url.Contains("print"))
            {
                MainWebView.GoBack();
            }
            else
            {
                // The placeholder stays up until a later successful navigation shows the web view
                // again.
                if (e.Result.Equals(WebNavigationResult.Failure))
                {
                    Placeholder.IsVisible = true;
                    MainWebView.IsVisible = false;
                }
                else if (e.Result.Equals(WebNavigationResult.Success))
                {
                    if (Placeholder.IsVisible)
                    {
                        Placeholder.IsVisible = false;
                    }
                    MainWebView.IsVisible = true;
                }
                // Recorded whatever the result, so one failed load still counts as history.
                history.Add(e.Url);
            }
            // Runs on every path of a navigation that was not cancelled, to end the spinner
            // started in WebviewNavigating.
            PullToRefresh.IsRefreshing = false;
        }
        void FilterWebsite(string uri)
        {
            // Lower-casing makes the check case-insensitive; URLs containing "campus" do nothing.
            if (!uri.ToLower().Contains("campus"))
            {
                Device.OpenUri(new Uri(uri));
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true always consumes the press, so the app is never closed from this page.
            base.OnBackButtonPressed();

            if (history.Any() && MainWebView.CanGoBack)
            {
                MainWebView.GoBack();
            }
            else
            {
                parent.CurrentPage = parent.Children[0];
            }

            return true;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Set only once, so revisiting the tab keeps the page the user was on.
            if (MainWebView.Source == null)
            {
                MainWebView.Source = (new Uri("https://www.campus.example/?q=news"));
            }

            // Retries the page after an earlier failure once a connection is reported.
            if (viewModel.apiManager.IsConnected && Placeholder.IsVisible)
            {
                MainWebView.Reload();
            }
        }
    }
}
