/*
 * Builds the schedule page in code: a fixed weekday header above a scrolling hour grid of 32
 * half-hour rows of 50 each, starting at 6 AM, drawn with thin BoxView lines, with a time label
 * every second row.
 */
using Xamarin.Forms;

using DALSALIA.Views.CustomViews;
using Xamarin.Forms.Xaml;

namespace DALSALIA.Views
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulePage : ContentPage
    {
        /// <summary>
        /// Shared by every separator line in the hour grid.
        /// </summary>
        private static readonly Color GridLineColor = Color.FromHex("#EFEFEF");
        private static readonly Color HourTextColor = Color.FromHex("#979796");

        private StackLayout MainStack;
        private ScrollView MainScroll;
        private Grid GridParent;
        /// <summary>
        /// l1 to l16 hold the sixteen hour labels, 6 AM to 9 PM, in that order.
        /// </summary>
        private LabelWithScaler l1;
        private LabelWithScaler l2;
        private LabelWithScaler l3;
        private LabelWithScaler l4;
        private LabelWithScaler l5;
        private LabelWithScaler l6;
        private LabelWithScaler l7;
        private LabelWithScaler l8;
        private LabelWithScaler l9;
        private LabelWithScaler l10;
        private LabelWithScaler l11;
        private LabelWithScaler l12;
        private LabelWithScaler l13;
        private LabelWithScaler l14;
        private LabelWithScaler l15;
        private LabelWithScaler l16;

        /// <summary>
        /// Header and hour grid both use eight star columns so the day labels in columns 1 to 7
        /// line up with the grid's day columns; column 0 is the time column.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "Class Schedule";
            NavigationPage.SetHasNavigationBar(this, false);

            MainStack = new StackLayout { Spacing = 0 };

            // Weekday header
            var dayHeader = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                BackgroundColor = Color.FromHex("#FACE6C")
            };
            dayHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            for (int column = 0; column < 8; column++)
                dayHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            string[] days = { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" };
            for (int i = 0; i < days.Length; i++)
            {
                var dayLabel = new LabelWithScaler
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 13,
                    Text = days[i],
                    TextColor = i == days.Length - 1 ? Color.FromHex("#F96D6D") : Color.White,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(dayLabel, 0);
                Grid.SetColumn(dayLabel, i + 1);
                dayHeader.Children.Add(dayLabel);
            }

            var headerStack = new StackLayout();
            headerStack.Children.Add(dayHeader);
            MainStack.Children.Add(headerStack);

            // Hour grid
            GridParent = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            for (int row = 0; row < 32; row++)
                GridParent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            for (int column = 0; column < 8; column++)
                GridParent.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            l1 = AddHourLabel(0, "6 AM");
            l2 = AddHourLabel(2, "7 AM");
            l3 = AddHourLabel(4, "8 AM");
            l4 = AddHourLabel(6, "9 AM");
            l5 = AddHourLabel(8, "10 AM");
            l6 = AddHourLabel(10, "11 AM");
            l7 = AddHourLabel(12, "12 PM");
            l8 = AddHourLabel(14, "1 PM");
            l9 = AddHourLabel(16, "2 PM");
            l10 = AddHourLabel(18, "3 PM");
            l11 = AddHourLabel(20, "4 PM");
            l12 = AddHourLabel(22, "5 PM");
            l13 = AddHourLabel(24, "6 PM");
            l14 = AddHourLabel(26, "7 PM");
            l15 = AddHourLabel(28, "8 PM");
            l16 = AddHourLabel(30, "9 PM");

            // Horizontal lines: full width on the hour, without the time column on the half hour
            for (int row = 0; row <= 32; row++)
            {
                bool fullHour = row % 2 == 0;
                var line = new BoxView
                {
                    HeightRequest = 2,
                    BackgroundColor = GridLineColor,
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(line, row);
                Grid.SetColumn(line, fullHour ? 0 : 1);
                Grid.SetColumnSpan(line, fullHour ? 8 : 7);
                GridParent.Children.Add(line);
            }

            // Vertical lines between the days
            for (int column = 1; column < 8; column++)
            {
                var line = new BoxView
                {
                    WidthRequest = 2,
                    BackgroundColor = GridLineColor,
                    HorizontalOptions = LayoutOptions.Start
                };
                Grid.SetRow(line, 0);
                Grid.SetRowSpan(line, 32);
                Grid.SetColumn(line, column);
                GridParent.Children.Add(line);
            }

            MainScroll = new ScrollView { Content = GridParent };

            var scheduleStack = new StackLayout();
            scheduleStack.Children.Add(MainScroll);
            MainStack.Children.Add(scheduleStack);

            Content = MainStack;
        }

        /// <summary>
        /// Adds an hour label to the time column spanning two rows (one hour at 50 each, 100 in
        /// all), so its centre sits on the half-hour line. GridParent must be built before this is
        /// called.
        /// </summary>
        private LabelWithScaler AddHourLabel(int row, string text)
        {
            var label = new LabelWithScaler
            {
                FontSize = 8,
                Text = text,
                TextColor = HourTextColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // The row is twice the hours past 6 AM: 6 AM is row 0 and 9 PM is row 30, whose
            // two-row span ends on row 31, the last the grid defines.
            Grid.SetRow(label, row);
            Grid.SetRowSpan(label, 2);
            Grid.SetColumn(label, 0);
            GridParent.Children.Add(label);
            return label;
        }
    }
}
