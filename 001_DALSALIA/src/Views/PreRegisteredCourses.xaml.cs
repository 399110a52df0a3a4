/*
 * Shows pre-registered courses in a list and sends the row buttons to section selection, schedule
 * deletion and block section actions, each handled through the shared view model. Each time the
 * page appears, and after each delete, LoadAll rebuilds the list from the view model, and
 * UpdateToolBar then decides whether the single assessment toolbar button is shown. That button is
 * captured once from the page's toolbar and is afterwards only re-added or cleared. Back
 * navigation, through the custom back action or the hardware button, asks the view model for
 * confirmation while unsaved changes exist.
 */
using DALSALIA.Models;
using DALSALIA.ViewModels;
using DALSALIA.Views.PreRegistered;
using Microsoft.AppCenter.Analytics;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DALSALIA.Views
{
    public partial class PreRegisteredCourses : CustomContentPage
    {
        /// <summary>
        /// Created with this page and set as its BindingContext; every handler reads course data,
        /// unit totals and save state from it.
        /// </summary>
        PreRegisteredCoursesViewModel viewModel;
        /// <summary>
        /// The assessment toolbar button, kept here so it can be restored after
        /// ToolbarItems.Clear() removes it from the page.
        /// </summary>
        ToolbarItem item;
        private string _alertMessage;

        public PreRegisteredCourses()
        {
            _alertMessage = "";
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, true);

            BindingContext = viewModel = new PreRegisteredCoursesViewModel(this);
            EnableBackButtonOverride = true;
            if (EnableBackButtonOverride)
            {
                // Same rule as OnBackButtonPressed: with unsaved changes (IsSaveVisible) the page
                // pops only if the view model's confirmation returns true; otherwise it pops at
                // once.
                CustomBackButtonAction = (() =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (viewModel.IsSaveVisible)
                        {
                            if (await viewModel.OnBackButtonPressed(this))
                            {
                                base.OnBackButtonPressed();
                                await Navigation.PopAsync();
                            }
                        }
                        else
                        {
                            await Navigation.PopAsync();
                        }
                    });
                });
            }
            // AddToolbarItem runs first so the button declared for the page is stored in the field
            // before RemoveToolbarItem clears the toolbar; it stays hidden until UpdateToolBar
            // finds a course with a section.
            AddToolbarItem();
            RemoveToolbarItem();
            Analytics.TrackEvent("View Pre-registered courses");
        }

        private void AddToolbarItem()
        {
            // Only the first call reads the toolbar; later calls reuse the stored item.
            if (item == null)
            {
                item = ToolbarItems.First();
            }

            // The count check keeps repeated calls from adding the same button twice.
            if (ToolbarItems.Count == 0)
            {
                ToolbarItems.Add(item);
            }
        }

        private void RemoveToolbarItem()
        {
            ToolbarItems.Clear();
        }

        private void SaveTransaction(object sender, EventArgs e)
        {
            // The command parameter is an array of two actions: opening the assessed amount popup
            // and refreshing the toolbar.
            viewModel.SaveSections.Execute(new Action[] { PushPopUpAssessedAmountv, UpdateToolBar });
            Analytics.TrackEvent("Save courses to pre-enroll");
        }

        /// <summary>
        /// The void version fits the Action array passed to SaveSections; the Task version below is
        /// awaited by ShowAssessedAmount.
        /// </summary>
        private async void PushPopUpAssessedAmountv()
        {
            await Navigation.PushPopupAsync(new AmountPopUp(viewModel));
        }

        private async Task PushPopUpAssessedAmount()
        {
            await Navigation.PushPopupAsync(new AmountPopUp(viewModel));
        }

        private async void ShowAssessedAmount(object sender, EventArgs e)
        {
            await PushPopUpAssessedAmount();
        }

        public async void ItemButton(object sender, EventArgs e)
        {
            var _sender = sender as Button;
            var item = _sender.CommandParameter as PreRegisteredCourseModel;
            if (MainListView.IsRefreshing)
            {
                //disable button action while listview is refreshing
                return;
            }

            // The branch is picked by the button's displayed text, so these case labels must match
            // the texts given to the row buttons.
            string clickedButton = _sender.Text;
            switch (clickedButton)
            {
                case "Check for Available Sections":
                    if (!item.IsTerminal)
                    {
                        await SelectSection(item);
                        RemoveToolbarItem();
                        break;
                    }
                    // A terminal course may get a section only after every other course has one.
                    // Example: clicking terminal course T while course A has no section gives a
                    // criteria list holding A, and the alert names A; an empty list lets selection
                    // proceed.
                    var criteria = viewModel.PreRegisteredCourses.Where(c => !c.HasSection && c.id != item.id);
                    var hasCriteria = criteria.Any();
                    if (!hasCriteria)
                    {
                        await SelectSection(item);
                        RemoveToolbarItem();
                        break;
                    }
                    var _critList = string.Empty;
                    foreach (var c in criteria)
                    {
                        _critList += c.id + " " + c.description + "\n";
                    }
                    await DisplayAlert("Can't Proceed", item.id + " is a terminal course. " +
                                       "In order to proceed, register first the following: \n" + "" + _critList, "Ok");
                    break;

                case "Delete Schedule":
                    if (!item.IsTerminal)
                    {
                        //If regular course, check if there are terminal courses. Don't proceed if there is.
                        var _course = viewModel.PreRegisteredCourses.Where(c => c.IsTerminal);
                        var _hasTerminalCourse = _course.Any();
                        if (_hasTerminalCourse)
                        {
                            var _list = string.Empty;
                            // Only terminal courses that already have a section block the delete;
                            // if none do, the regular course's schedule is deleted.
                            var _courses = _course.Where(c => c.HasSection);
                            var _foundSchedule = _courses.Any();
                            if (_foundSchedule)
                            {
                                foreach (var c in _courses)
                                {
                                    _list += c.id + " " + c.description + "\n";
                                }
                            }
                            if (!_foundSchedule)
                            {
                                await Delete(item);
                                RemoveToolbarItem();
                                break;
                            }
                            await DisplayAlert("Can't Proceed", "In order to proceed, " +
                                               "delete the schedule of the following terminal courses:" + " \n" + _list, "Ok");
                            return;
                        }
                        await Delete(item);
                        RemoveToolbarItem();
                        break;
                    }
                    // Deleting a terminal course's schedule is not checked against other courses.
                    await Delete(item);
                    RemoveToolbarItem();
                    break;
            }
        }

        public async void BlockSectionAction(object sender, EventArgs e)
        {
            var _sender = sender as Button;
            string clickedButton = _sender.Text;
            switch (clickedButton)
            {
                case "Delete Block Section":
                    // After the view model handles the block deletion, the list and toolbar are
                    // rebuilt.
                    await viewModel.HandlBlockSectionDeleteAction(this);
                    await LoadAll();
                    break;
                case "Available Block Sections":
                    try
                    {
                        // The current registered unit total is parsed and handed to the block
                        // section page.
                        await Navigation.PushAsync(new PreRegistered.SelectBlockSection(double.Parse(viewModel.TotalRegUnits)));
                    }
                    catch (Exception)
                    {
                    }
                    break;
            }
        }

        #region ACTIONS

        private async Task SelectSection(PreRegisteredCourseModel _parameter)
        {
            double currentBalance = Double.Parse(_parameter.balance);
            // The section page opens only for a course without a section code; a course that
            // already has one is left unchanged.
            if (string.IsNullOrEmpty(_parameter.sectionCode))
            {
                await Navigation.PushAsync(new SelectSection(_parameter));
            }
            return;
        }

        private bool AllowRegistration(PreRegisteredCourseModel course)
        {
            double totalRegUnits;
            double.TryParse(viewModel.TotalRegUnits, out totalRegUnits);
            double availableUnits;
            double.TryParse(viewModel.MaxUnits, out availableUnits);
            double projectedUnits = totalRegUnits + course.TotalUnits;
            return !course.IsCredited || projectedUnits <= availableUnits;
        }

        private async Task Delete(PreRegisteredCourseModel _parameter)
        {
            // The view model removes the schedule first; LoadAll then refreshes the list and
            // toolbar to match.
            await viewModel.DeleteSchedule(_parameter, this);
            await LoadAll();
            return;
        }

        private async Task LoadAll()
        {
            if (!viewModel.PreRegisteredCourses.Any())
            {
                //If pre-registered courses are empty, load it again. Should be loaded on start-up.
                await viewModel.LoadUI(MainListView);
            }
            else
            {
                viewModel.IsBusy = true;
                // Clearing ItemsSource before reassigning it makes the list view rebind to the
                // updated collection.
                MainListView.ItemsSource = null;
                viewModel.UpdateList(true);
                MainListView.ItemsSource = viewModel.PreRegisteredCourses;
                viewModel.IsBusy = false;
                // Save visibility follows HasUnsavedChanges here; the reload branch above leaves
                // it as it was.
                viewModel.IsSaveVisible = viewModel.HasUnsavedChanges();
            }
            UpdateToolBar();

            // The assessment button is hidden while changes are unsaved, even if UpdateToolBar
            // just added it.
            if (viewModel.IsSaveVisible)
            {
                RemoveToolbarItem();
            }
        }

        private void UpdateToolBar()
        {
            if (!viewModel.AllFees.Any())
            {
                //return if there are no fees since we can't compute for assessment.
                RemoveToolbarItem();
                return;
            }
            // With fees present, the button appears once any course has a section and is removed
            // when none do.
            var _hasWithSection = viewModel.PreRegisteredCourses.Any(c => c.HasSection == true);
            if (_hasWithSection)
            {
                //add assessment button
                AddToolbarItem();
                return;
            }
            else
            {
                //remove assessment button
                RemoveToolbarItem();
                return;
            }
        }

        #endregion ACTIONS

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Reloading on every appearance refreshes the list after returning from the section or
            // block section pages.
            await LoadAll();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press; the pop runs later on the main
            // thread, and only after the view model confirms when unsaved changes exist.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (viewModel.IsSaveVisible)
                {
                    if (await viewModel.OnBackButtonPressed(this))
                    {
                        base.OnBackButtonPressed();
                        await Navigation.PopAsync();
                    }
                }
                else
                {
                    await Navigation.PopAsync();
                }
            });

            return true;
        }
    }
}
