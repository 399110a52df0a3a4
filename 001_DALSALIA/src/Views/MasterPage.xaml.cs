/*
 * Runs the side menu page. Selections in the grouped list are cast to a menu id and passed to the
 * root page's NavigateFromMenu, and then the selection is cleared. The account-details and logout
 * handlers call the same navigation. A Skia canvas paints the user's initials centred over a
 * filled circle, and each group header cell takes its height from its group.
 */
using System;
using System.Collections.Generic;
using DALSALIA.Models;
using DALSALIA.Utils;
using DALSALIA.ViewModels;
using Microsoft.AppCenter.Crashes;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIA.Views {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPage : ContentPage {
        public MasterViewModel viewModel;
        public Command ScrollCommand;
        private bool _userTapped;

        private MainPage RootPage {
            get { return Application.Current.MainPage as MainPage; }
        }

        public MasterPage() {
            InitializeComponent();
            viewModel = new MasterViewModel();
            BindingContext = viewModel;
            ListViewMenu.ItemsSource = viewModel.HomeMenuItemsGrouped;
            ListViewMenu.SelectedItem = viewModel.MenuItems[0];
            ListViewMenu.ItemSelected += async (sender, e) => {
                if (e == null || e.SelectedItem == null) {
                    return;
                }
                try {
                    int menuId = (int)((HomeMenuItem)e.SelectedItem).Id;
                    await RootPage.NavigateFromMenu(menuId);
                } catch (Exception ex) {
                    // A failed navigation is reported with the tapped item's title and does not
                    // propagate.
                    Crashes.TrackError(ex, new Dictionary<string, string> {
                        { "Navigate To", ((HomeMenuItem)e.SelectedItem).Title }
                    });
                }
                ((ListView)sender).SelectedItem = null;
            };
            ListViewMenu.SelectedItem = null;
            AppVersion.Text = VersionTracking.CurrentVersion;
        }

        protected override void OnAppearing() {
            base.OnAppearing();
        }

        public void SetSelectedItem(int index) {
            // Setting SelectedItem fires the handler above, so this navigates; index 0 selects
            // MenuItems[1].
            ListViewMenu.SelectedItem = viewModel.MenuItems[index + 1];
        }

        private void OnGroupHeaderCellBindingContextChanged(object sender, EventArgs e) {
            var cell = (ViewCell)sender;
            // A header cell the refilled menu lets go of gets no group.
            if (!(cell.BindingContext is Groupings<string, HomeMenuItem> group))
                return;
            cell.Height = group.Height;
            // Without this the list keeps the cell's earlier measured height.
            cell.ForceUpdateSize();
        }

        public async void ShowDetails(object sender, EventArgs e) {
            // Ignores repeat taps while a details navigation is still awaited.
            if (_userTapped) {
                return;
            }
            _userTapped = true;
            await RootPage.NavigateFromMenu((int)MenuItemType.AccountDetails);
            _userTapped = false;
        }

        public void Feedback(object sender, EventArgs e) {
            Device.OpenUri(new Uri("http://m.me/SampleCampusPage"));
        }

        private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args) {
            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;
            canvas.Clear();
            string initials = TextUtils.GetInitials(viewModel.FullName);
            using var circlePaint = new SKPaint {
                Style = SKPaintStyle.StrokeAndFill,
                Color = Color.FromHex("#E6E6E6").ToSKColor(),
                StrokeWidth = 0.1f * info.Height
            };
            canvas.DrawCircle(info.Width / 2, info.Height / 2, 100f, circlePaint);
            using var textPaint = new SKPaint {
                Color = SKColors.White,
                Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold)
            };
            textPaint.MeasureText(initials);
            // The size scales with the stroke width: a 200-pixel-high canvas gives a stroke of 20
            // and a text size of 0.8 × 3.14 × 20 = 50.24.
            textPaint.TextSize = 0.8f * (3.14f * circlePaint.StrokeWidth);
            var textBounds = new SKRect();
            textPaint.MeasureText(initials, ref textBounds);
            // Subtracting the measured bounds' midpoint centres the glyphs; on a 200-wide canvas
            // with MidX 20, x is 80.
            float x = info.Width / 2 - textBounds.MidX;
            float y = info.Height / 2 - textBounds.MidY;
            canvas.DrawText(initials, x, y, textPaint);
        }

        public async void Logout(object sender, EventArgs e) {
            await RootPage.NavigateFromMenu((int)MenuItemType.Logout);
        }
    }
}
