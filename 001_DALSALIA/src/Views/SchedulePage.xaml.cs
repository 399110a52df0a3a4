/*
 * Draws a weekly timetable into the XAML grid GridParent. The constructor creates the view model.
 * After a 500 ms delay on the main thread, GridDefinitions runs the load command, sets colours and
 * text size, and queues PopulateCells. PopulateCells walks the loaded schedules, gives each course
 * a colour, maps each day and time range to a column and rows, and adds a coloured block, a label,
 * an arrow head and a white shaft. The grid fades out and back in after each block is added.
 * OnAppearing scrolls back to the top and replays that fade.
 */
using DALSALIA.Models;
using DALSALIA.Utils;
using DALSALIA.ViewModels;
using DALSALIA.Views.CustomViews;
using FFImageLoading.Forms;
using PanCardView.Processors;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Realms;

namespace DALSALIA.Views
{
    public partial class SchedulePage : ContentPage
    {
        /// <summary>
        /// Set in the constructor and used as the binding context; PopulateCells reads its
        /// Schedules list.
        /// </summary>
        ScheduleViewModel scheduleModel;

        string BgColor;
        string FontColor;

        double TextSize;

        Image embeddedArrowBody;
        Image embeddedArrowHead;

        /// <summary>
        /// Course codes in first-seen order; a code's index picks its colour, so a course keeps one
        /// colour for as long as the page lives.
        /// </summary>
        List<string> courseCode;

        List<Label> labelFontSizeToChange;

        /// <summary>
        /// Each read builds a new ImageSource from the embedded assembly resource.
        /// </summary>
        ImageSource arrowHeadSource
        {
            get
            {
                return ImageSource.FromResource("DALSALIA.ArrowHead.png");
            }
        }

        public SchedulePage()
        {
      
            embeddedArrowBody = new Image() { Aspect = Aspect.AspectFill };
            embeddedArrowHead = new Image() { Aspect = Aspect.AspectFill };
            courseCode = new List<string>();
      
            labelFontSizeToChange = new List<Label>();

            embeddedArrowHead.Source = arrowHeadSource;

            InitializeComponent();
            BindingContext = scheduleModel = new ScheduleViewModel();

            // Runs after the constructor returns and a 500 ms wait, so the grid is set up on the
            // main thread outside construction.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(500);
                GridDefinitions();
            });

        }


        #region Grid Definitions
        public void GridDefinitions()
        {
            // The parameter is null; PopulateCells is queued afterwards and reads Schedules when
            // it runs.
            scheduleModel.LoadScheduleCommand.Execute(null);

            GridParent.BackgroundColor = Color.FromHex(ColorUtils.UiColor("white"));

            FontColor = ColorUtils.UiColor("black");
            BgColor = ColorUtils.UiColor("dark-gray");

            // This later assignment wins, so label text is white.
            FontColor = ColorUtils.UiColor("white");

            TextSize = TextUtils.FontScaler(8);
            Device.BeginInvokeOnMainThread(async () =>
            {
                await PopulateCells();
            });

        }

        private async Task PopulateCells()
        {
            var day = 0;
            // A 1 ms fade hides the grid at once, before any cells are added.
            await GridParent.FadeTo(0, 1);
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            var Width = displayInfo.Width;
            double marginVal = 0;

            if (Device.RuntimePlatform == Device.iOS)
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    // On tablets the shaft margin is 20% of one eighth of the width, e.g. 2048 →
                    // 256 → 51.2 on each side.
                    var columnWidth = Width / 8;
                    marginVal = columnWidth * (0.2);
                }
                else
                {
                    // 22.0/1366*38/22 equals 38/1366 ≈ 0.0278, rounded to 0.028.
                    var divval = Math.Round(22.0 / 1366 * 38 / 22, 3);
                    marginVal = Width * divval;
                    // Net margin is Width*0.028*(2 - Width/1242), e.g. 1242 → 34.776; 828 →
                    // 23.184*1.333 ≈ 30.91. Other platforms keep 0.
                    marginVal += marginVal - (marginVal * (Width / 1242));
                }
            }
            else if (Device.RuntimePlatform == Device.Android)
            {

                var divval = Math.Round(22.0 / 1366 * 38 / 22, 3);
                marginVal = Width * divval;
                marginVal += marginVal - (marginVal * (Width / 1242));
            }

            var countDays = scheduleModel.Schedules.GroupBy(i => i.code).Count();

            List<string> Occupied = new List<string>();
            var countdisp = 0;

            foreach (var schedule in scheduleModel.Schedules)
            {
                if (!courseCode.Contains(schedule.code))
                {
                    courseCode.Add(schedule.code);
                }

                // Course n takes entry n of ColorList; ToList copies the collection on each
                // iteration.
                BgColor = ColorUtils.ColorList.ToList()[courseCode.IndexOf(schedule.code)].Value;

                day = TextUtils.GetDayEquivalent(schedule.DayCode);
                var sTime = GetRow(schedule.StartTime);
                var eTime = GetRow(schedule.EndTime);
                // When several schedules have the same day, start and end, only the first is
                // drawn.
                var slotKey = day + "" + sTime + "" + eTime;
                if (!Occupied.Contains(slotKey))
                {
                    Occupied.Add(slotKey);
                    countdisp++;
                    // The block spans column day and rows sTime up to, but not including, eTime.
                    GridParent.Children.Add(new BoxView { BackgroundColor = Color.FromHex(BgColor), Margin = new Thickness(1, 0, 0, 0) }, day, day + 1, sTime, eTime);
                    // The label occupies only the first row of the block.
                    GridParent.Children.Add(new Label { Text = schedule.id + "\n" + schedule.section, FontSize = TextSize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, FontAttributes = FontAttributes.Bold, TextColor = Color.FromHex(FontColor), Margin = new Thickness(3, 0, 3, 0) }, day, sTime);
                    // Blocks longer than two rows get a white shaft spanning from below the label
                    // row to the end row; shorter blocks get a shaft confined to their last row.
                    if ((eTime - sTime) > 2)
                    {
                        // The arrow head sits at the bottom of the block's last row, 5 units above
                        // its edge.
                        GridParent.Children.Add(new Image { Source = arrowHeadSource, Aspect = Aspect.AspectFill, VerticalOptions = LayoutOptions.EndAndExpand, Margin = new Thickness(0, 0, 0, 5) }, day, eTime - 1);
                        GridParent.Children.Add(new BoxView { BackgroundColor = Color.White, Margin = new Thickness(marginVal, 0, marginVal, 25) }, day, day + 1, sTime + 1, eTime);
                    }
                    else
                    {
                        GridParent.Children.Add(new Image { Source = arrowHeadSource, Aspect = Aspect.AspectFill, VerticalOptions = LayoutOptions.EndAndExpand, Margin = new Thickness(0, 0, 0, 5) }, day, eTime - 1);
                        GridParent.Children.Add(new BoxView { BackgroundColor = Color.White, Margin = new Thickness(marginVal, 0, marginVal, 25) }, day, eTime - 1);
                    }
                    // Each drawn block adds a 360 ms fade out and in, so loading time grows with
                    // the number of blocks.
                    await ShowSchedule();
                }
            }
        }
        #endregion


        private async Task ShowSchedule()
        {
           await GridParent.FadeTo(0, 180);
           await GridParent.FadeTo(1, 180);
        }

        #region  Scaler
        double Scaler(double val)
        {
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            var DispFactor = displayInfo.Width * displayInfo.Height;
            // The ratio is the screen area over 1280×568. The result is val*(ratio+1)/2, e.g. area
            // ratio 2 → val*1.5.
            var DispCalc = DispFactor / (1280 * 568);
            var w1 = DispCalc - 1;
            var w2 = DispCalc - w1 / 2;
            return val * w2;
        }

        #endregion

        #region TapBoxesEvents
        public void ChangeLayout(object sender, EventArgs e)
        {

            // Pushes a tabbed schedule page wrapped in its own NavigationPage, with constructor
            // flags true and false.
            Navigation.PushAsync(new NavigationPage(new ScheduleTabbedPage(true, false)));

        }

        #endregion


        #region OnAppearing
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Jumps to the top without animation, hides the grid instantly, then replays the
            // fade-in.
            await MainScroll.ScrollToAsync(0, 0, false);
            await GridParent.FadeTo(0,0);
            await ShowSchedule();
        }

        #endregion

        int GetRow(DateTime start)
        {
            DateTime TimeBase;
            // Parsed with the current culture; the result carries today's date, so start must be
            // on the same date for the row to be correct.
            TimeBase = Convert.ToDateTime("6:00 AM");
            var time = start.Subtract(TimeBase).TotalMinutes / 30;
            // Rows are half hours from 6:00 AM, truncated, e.g. 8:45 → 165/30 = 5.5 → row 5.
            return (int)time;
        }


        void FontSizeChecker()
        {
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            var width = displayInfo.Width;
            // LeeWay widens each band: widths up to 750 get 8, 751–970 get 9, above 971 up to 1190
            // get 10, and above 1191 get 11.
            int LeeWay = 110;
            int FontSize = 0;
            if (width <= 640 + LeeWay)
            {
                FontSize = 8;
            }
            else if (width <= 860 + LeeWay && width >= 861 - LeeWay)
            {
                FontSize = 9;
            }
            else if (width <= 1080 + LeeWay && width > 1081 - LeeWay)
            {
                FontSize = 10;
            }
            else if (width > 1081 + LeeWay)
            {
                FontSize = 11;
            }
            // Applies the chosen size to every label registered in labelFontSizeToChange.
            for (int i = 0; i < labelFontSizeToChange.Count; i++)
            {
                labelFontSizeToChange[i].FontSize = FontSize;
            }
        }
    }
}
