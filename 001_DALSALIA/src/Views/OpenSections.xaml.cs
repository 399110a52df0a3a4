/*
 * Shows a searchable, pull-to-refresh list of open sections backed by
 * OpenSectionsViewModel.AvailableSections, loading it on first appearance when empty. Typing in
 * the search field swaps the list's ItemsSource between the full collection and a case-insensitive
 * filtered query on subject or SubjectCode.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALSALIA.Models;
using DALSALIA.ViewModels;
using System.Collections.ObjectModel;
using Microsoft.AppCenter.Analytics;

namespace DALSALIA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenSections : ContentPage
    {
        OpenSectionsViewModel viewModel;

        int _lastItemAppearedIdx = 4;
        uint speed = 250;

        public OpenSections()
        {
            InitializeComponent();
            BindingContext = viewModel = new OpenSectionsViewModel();
            SectionsList.ItemsSource = viewModel.AvailableSections;

            // After the reload finishes, the search text is cleared so no stale filter stays in
            // the box.
            SectionsList.RefreshCommand = new Command(async () => {
                await viewModel.RunSafe(viewModel.ExecuteLoadSectionsCommand());

                SectionsList.Focus();
                SearchField.Text = string.Empty;
            });

            SectionsList.ItemAppearing += Handle_ItemAppearing;
            Analytics.TrackEvent("View Open sections");
        }

        void Handle_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                // Blank or whitespace-only text restores the full collection instead of filtering.
                SectionsList.ItemsSource = viewModel.AvailableSections;
                // Removing before adding keeps exactly one subscription, however often this runs.
                SectionsList.ItemAppearing -= Handle_ItemAppearing;
                SectionsList.ItemAppearing += Handle_ItemAppearing;
                return;
            }

            // Deferred query, re-evaluated against AvailableSections on each enumeration; typing
            // "mat" matches subject "Mathematics" or code "MAT101".
            var newLista = viewModel.AvailableSections.Where(s =>
                                                              s.subject.ToLower().Contains(e.NewTextValue.ToLower()) ||
                                                              s.SubjectCode.ToLower().Contains(e.NewTextValue.ToLower()));

            if (newLista.Any())
            {
                SectionsList.ItemsSource = newLista;
                SectionsList.ItemAppearing -= Handle_ItemAppearing;
                SectionsList.ItemAppearing += Handle_ItemAppearing;
            }
            else
                SectionsList.ItemsSource = newLista;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loads only when empty, so returning to the page keeps the already loaded list.
            if (viewModel.AvailableSections.Count == 0)
            {
                viewModel.LoadAvailableSections.Execute(null);
            }
        }

        void ScrollToTop()
        {
            // Matching IEnumerable covers both the full collection and a filtered query; an empty
            // source leaves the scroll position unchanged.
            if (SectionsList.ItemsSource is System.Collections.Generic.IEnumerable<OpenSectionsModel> oc)
            {
                if (oc.Any())
                {
                    SectionsList.ScrollTo(oc.First(),
                    ScrollToPosition.Start, true);
                }
            }
        }

        void ScrollUp(object sender, EventArgs e)
        {
            ScrollToTop();
        }

        void Handle_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            try
            {
                // With a filtered query as ItemsSource the cast yields null, and the resulting
                // exception is absorbed by the empty catch.
                int idx = (SectionsList.ItemsSource as ObservableCollection<OpenSectionsModel>).IndexOf(e.Item as OpenSectionsModel);
            }
            catch (Exception)
            {
            }
        }
    }
}
