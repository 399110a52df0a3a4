/*
 * Code-behind for a student account page that binds a view model, hides its content groups at
 * construction and animates them in on appearing. A Skia canvas paint draws the student's initials
 * on a grey circle. It snapshots that drawing and uses it as the loading and error placeholder for
 * the view model's profile image. The Facebook buttons forward to view model commands, and logout
 * goes through the main page's menu navigation.
 */
using System;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using DALSALIA.Utils;
using DALSALIA.Services;
using Xamarin.Forms;
using DALSALIA.Models;
using Microsoft.AppCenter.Analytics;
using System.Threading.Tasks;
using DALSALIA.ViewModels;

namespace DALSALIA.Views
{
    public partial class AccountDetails : ContentPage
    {
        private AccountDetailsViewModel viewmodel;

        /// <summary>
        /// Null when the application's main page is not a MainPage.
        /// </summary>
        MainPage RootPage { get { return Application.Current.MainPage as MainPage; } }

        /// <summary>
        /// Set only by the paint handler, and SetProfileImage reads it, so a paint must happen
        /// first.
        /// </summary>
        SKImage DrawnImage;

        public AccountDetails()
        {
            InitializeComponent();
            BindingContext = viewmodel = new AccountDetailsViewModel();

            HeaderImg.Source = ImageSource.FromResource("DALSALIA.Utils.img.nav_bg3.png");
            ProgramIcon.Source = ImageSource.FromResource(("DALSALIA.Utils.img.ProgramIcon.png"));
            YearLevelIcon.Source = ImageSource.FromResource(("DALSALIA.Utils.img.YearLevelIcon.png"));
            SemIcon.Source = ImageSource.FromResource(("DALSALIA.Utils.img.SemIcon.png"));

            // Both status labels end up two points smaller than the student number, so 14 becomes
            // 12.
            var normSize = StudentNo.FontSize;
            Status.FontSize = normSize - 2;
            EnrollmentStatus.FontSize = normSize - 2;

            Analytics.TrackEvent("View account details");

            // A one-millisecond fade hides each group before the page shows, so OnAppearing can
            // fade it in.
            Group1.FadeTo(0, 1);
            Group2.FadeTo(0, 1);
            Group3.FadeTo(0, 1);
            Bottom.FadeTo(0, 1);
        }

        void LinkToFacebook(object sender, EventArgs e)
        {
            viewmodel.FacebookLoginCommand.Execute(null);
        }

        void UnlinkFacebook(object sender, EventArgs e)
        {
            viewmodel.UnlinkFacebookAccount.Execute(this);
        }

        public async void Logout(object sender, EventArgs e)
        {
            await RootPage.NavigateFromMenu((int)MenuItemType.Logout);
        }

        void SetProfileImage()
        {

            var encoded = DrawnImage.Encode();

            profImg.Source = viewmodel.ProfileImg;
            // AsStream is passed as a factory, so each placeholder opens its own stream over the
            // same encoded data.
            profImg.ErrorPlaceholder = ImageSource.FromStream(encoded.AsStream);
            profImg.LoadingPlaceholder = ImageSource.FromStream(encoded.AsStream);
        }
        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;

            canvas.Clear();

            String initials = TextUtils.GetInitials(viewmodel.StudentName);

            // BackgroundCircleTint
            using SKPaint bgTint = new SKPaint
            {
                Style = SKPaintStyle.StrokeAndFill,
                Color = Color.FromHex("#E6E6E6").ToSKColor(),
                StrokeWidth = 0.1f * info.Height,
            };
            // The circle is shifted up 10 pixels, and the stroke is 10% of the height, so a
            // 200-pixel canvas gets a 20-pixel stroke.
            canvas.DrawCircle(info.Width / 2, info.Height / 2 - 10, 100, bgTint);

            using SKPaint textPaint = new SKPaint
            {
                Color = SKColors.White,
                Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold)
            };

            // With that 20-pixel stroke, the text size is 3.14 × 20 / 2 = 31.4.
            textPaint.TextSize = 3.14f * bgTint.StrokeWidth / 2f;

            SKRect textBounds = new SKRect();
            textPaint.MeasureText(initials, ref textBounds);

            // Subtracting the text bounds' midpoint centres the glyphs, and the later y - 10
            // matches the circle's shift.
            float x = info.Width / 2 - textBounds.MidX;
            float y = info.Height / 2 - textBounds.MidY;
            canvas.DrawText(initials, x, y - 10, textPaint);

            // Every repaint re-snapshots and reassigns the placeholders.
            DrawnImage = surface.Snapshot();

            SetProfileImage();
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Each await runs in order: a one-second bounce, then 250 ms fades one group at a
            // time.
            await RotateImage();
            await Group1.FadeTo(1, 250);
            await Group2.FadeTo(1, 250);
            await Group3.FadeTo(1, 250);
            await Group3.FadeTo(1, 250);
            await Bottom.FadeTo(1, 250);
        }

        private async Task RotateImage()
        {
            Images.Scale = 0;
            await Images.ScaleTo(1, 1000, Easing.BounceOut);
        }
    }
}
