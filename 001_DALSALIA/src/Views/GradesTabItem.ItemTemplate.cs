/*
 * Builds the row template for a grades list in code. Each row is a grid holding two cards in the
 * same cell: a college card shown when the item's IsCollege is true and a senior high card shown
 * when IsSeniorHigh is true. Both cards are assembled from shared helpers: a subject header grid,
 * a divider, a notification label and a details button. The college card also adds a units row and
 * a term grades grid. Text, colors and visibility all come from bindings to the row's item, and
 * every details button sends its clicks to the page's ViewDetails handler.
 */
using Acr.UserDialogs;
using DALSALIA.Services;
using DALSALIA.Utils;
using DALSALIA.Views.CustomViews;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GradesTabItem : ContentPage
    {
        /// <summary>
        /// Parsed once per type and reused by every row the template builds.
        /// </summary>
        private static readonly Color SubtleTextColor = Color.FromHex("#959595");
        private static readonly Color DividerColor = Color.FromHex("#B2B2B5");
        private static readonly Color NoticeColor = Color.FromHex("#DEAB00");
        private static readonly Color AccentColor = Color.FromHex("#F5C24C");

        public GradesTabItem()
        {
            InitializeComponent();
        }

        private DataTemplate CreateGradeItemTemplate()
        {
            // This factory runs once for each cell the list creates, so each row gets its own view
            // tree. Views built outside the lambda would be shared across rows.
            return new DataTemplate(() =>
            {
                // Both cards land in the grid's default row 0, column 0 and overlap there. Their
                // visibility bindings decide what shows: if both flags are true the cards draw on
                // top of each other, and if both are false the row is empty.
                var itemGrid = new Grid();
                itemGrid.Children.Add(CreateCollegeCard());
                itemGrid.Children.Add(CreateSeniorHighCard());
                return new CustomViewCell { View = itemGrid };
            });
        }

        /// <summary>
        /// Uses a three-row subject grid. Rows 0 and 1 are filled by CreateSubjectGrid, and row 2
        /// is filled here with the units caption and value.
        /// </summary>
        private View CreateCollegeCard()
        {
            var card = CreateCard("IsCollege");
            var content = new StackLayout();

            var subjectGrid = CreateSubjectGrid(3);

            var unitsCaption = CreateLabel(10);
            unitsCaption.Text = "Lec/Lab Units:";
            unitsCaption.TextColor = SubtleTextColor;
            Grid.SetRow(unitsCaption, 2);
            Grid.SetColumn(unitsCaption, 0);
            subjectGrid.Children.Add(unitsCaption);

            var unitsLabel = CreateLabel(10);
            unitsLabel.Margin = new Thickness(2, 0, 0, 0);
            unitsLabel.SetBinding(Label.TextProperty, "LecLab");
            unitsLabel.TextColor = SubtleTextColor;
            unitsLabel.HorizontalOptions = LayoutOptions.End;
            Grid.SetRow(unitsLabel, 2);
            Grid.SetColumn(unitsLabel, 1);
            // The value spans columns 1–2 and is end-aligned, so its right edge lines up with the
            // point grade in column 2.
            Grid.SetColumnSpan(unitsLabel, 2);
            subjectGrid.Children.Add(unitsLabel);

            content.Children.Add(subjectGrid);
            content.Children.Add(CreateDivider());
            content.Children.Add(CreateNotificationLabel());
            content.Children.Add(CreateTermGradesGrid());

            var detailsButton = CreateDetailsButton("ShowBtn");
            // Android's default button shadow is turned on only for the college card's button. The
            // senior high button never sets this property.
            detailsButton.SetValue(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Button.UseDefaultShadowProperty, true);
            content.Children.Add(detailsButton);

            card.Content = content;
            return card;
        }

        /// <summary>
        /// Has a two-row subject grid with no units row and no term grades. Its button visibility
        /// follows HasDetails instead of ShowBtn.
        /// </summary>
        private View CreateSeniorHighCard()
        {
            var card = CreateCard("IsSeniorHigh");
            var content = new StackLayout();

            content.Children.Add(CreateSubjectGrid(2));
            content.Children.Add(CreateDivider());
            content.Children.Add(CreateNotificationLabel());
            content.Children.Add(CreateDetailsButton("HasDetails"));

            card.Content = content;
            return card;
        }

        /// <summary>
        /// visibilityPath names a boolean property on the row's item, and that property shows or
        /// hides the whole card.
        /// </summary>
        private static Frame CreateCard(string visibilityPath)
        {
            var card = new Frame
            {
                Margin = new Thickness(20, 10, 20, 10),
                Padding = new Thickness(10, 10, 10, 5),
                BackgroundColor = Color.White,
                CornerRadius = 2.5f,
                HasShadow = true,
                Visual = VisualMarker.Material
            };
            card.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
            return card;
        }

        /// <summary>
        /// The star widths split the space 2:1:2. For example, 250 units of width give columns of
        /// 100, 50 and 100. Callers pass 2 or 3. Rows 0 and 1 are filled here, and any further row
        /// is left to the caller.
        /// </summary>
        private static Grid CreateSubjectGrid(int rowCount)
        {
            var grid = new Grid { RowSpacing = 0 };
            for (int row = 0; row < rowCount; row++)
            {
                grid.RowDefinitions.Add(new RowDefinition());
            }
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

            var subjectLabel = CreateLabel(12, true);
            subjectLabel.Margin = new Thickness(0);
            subjectLabel.SetBinding(Label.TextProperty, "subjectId");
            subjectLabel.TextColor = SubtleTextColor;
            subjectLabel.VerticalOptions = LayoutOptions.Center;
            Grid.SetRow(subjectLabel, 0);
            Grid.SetColumn(subjectLabel, 0);
            // Spanning columns 0–1 gives the subject code three fifths of the width and leaves
            // column 2 for the point grade.
            Grid.SetColumnSpan(subjectLabel, 2);
            grid.Children.Add(subjectLabel);

            var pointGradeLabel = CreateLabel(12, true);
            pointGradeLabel.SetBinding(Label.TextProperty, "PointGrade");
            // The item supplies the point grade's color through TextColorPG, so each row can color
            // its grade differently.
            pointGradeLabel.SetBinding(Label.TextColorProperty, "TextColorPG");
            pointGradeLabel.HorizontalOptions = LayoutOptions.End;
            pointGradeLabel.VerticalOptions = LayoutOptions.Center;
            Grid.SetRow(pointGradeLabel, 0);
            Grid.SetColumn(pointGradeLabel, 2);
            grid.Children.Add(pointGradeLabel);

            var descriptionLabel = CreateLabel(10);
            descriptionLabel.SetBinding(Label.TextProperty, "description");
            descriptionLabel.TextColor = SubtleTextColor;
            Grid.SetRow(descriptionLabel, 1);
            Grid.SetColumn(descriptionLabel, 0);
            // The description spans all three columns on row 1, beneath both header values.
            Grid.SetColumnSpan(descriptionLabel, 3);
            grid.Children.Add(descriptionLabel);

            return grid;
        }

        private static BoxView CreateDivider()
        {
            return new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = DividerColor
            };
        }

        /// <summary>
        /// Hidden unless ShowNotif is true. Word wrap lets long notices grow the card's height
        /// instead of being cut off.
        /// </summary>
        private static LabelWithScaler CreateNotificationLabel()
        {
            var notificationLabel = CreateLabel(10, true);
            notificationLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowNotif");
            notificationLabel.LineBreakMode = LineBreakMode.WordWrap;
            notificationLabel.SetBinding(Label.TextProperty, "Notification");
            notificationLabel.TextColor = NoticeColor;
            return notificationLabel;
        }

        /// <summary>
        /// The whole grid is hidden unless IsGradesAvailable is true. It has a single row: captions
        /// stack in column 0, and values stack across columns 1–2. With the 2.5:5:2.5 ratio,
        /// captions get a quarter of the width and values get three quarters.
        /// </summary>
        private static Grid CreateTermGradesGrid()
        {
            var grid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 5),
                RowSpacing = 5
            };
            grid.SetBinding(VisualElement.IsVisibleProperty, "IsGradesAvailable");
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.5, GridUnitType.Star) });

            var captions = new StackLayout();
            Grid.SetRow(captions, 0);
            Grid.SetColumn(captions, 0);

            var prelimCaption = CreateLabel(10);
            prelimCaption.Text = "Prelim";
            prelimCaption.TextColor = SubtleTextColor;
            captions.Children.Add(prelimCaption);

            var midtermCaption = CreateLabel(10);
            // The midterm caption and the midterm value both bind to HasMidterm, so they hide
            // together. Prelim and Finals then stay paired line for line.
            midtermCaption.SetBinding(VisualElement.IsVisibleProperty, "HasMidterm");
            midtermCaption.Text = "Midterm";
            midtermCaption.TextColor = SubtleTextColor;
            captions.Children.Add(midtermCaption);

            var finalsCaption = CreateLabel(10);
            finalsCaption.Text = "Finals";
            finalsCaption.TextColor = SubtleTextColor;
            captions.Children.Add(finalsCaption);

            grid.Children.Add(captions);

            // FillAndExpand stretches the stack across both columns, so the end-aligned grade
            // labels reach the card's right edge.
            var grades = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            Grid.SetRow(grades, 0);
            Grid.SetColumn(grades, 1);
            Grid.SetColumnSpan(grades, 2);

            var prelimGrade = CreateLabel(10);
            prelimGrade.SetBinding(Label.TextProperty, "prelimGrade");
            // Each term grade takes its color from its own item property, so the three terms can
            // be colored separately.
            prelimGrade.SetBinding(Label.TextColorProperty, "TextColorPrelim");
            prelimGrade.HorizontalOptions = LayoutOptions.End;
            grades.Children.Add(prelimGrade);

            var midtermGrade = CreateLabel(10);
            midtermGrade.SetBinding(VisualElement.IsVisibleProperty, "HasMidterm");
            midtermGrade.SetBinding(Label.TextProperty, "midtermGrade");
            midtermGrade.SetBinding(Label.TextColorProperty, "TextColorMidterm");
            midtermGrade.HorizontalOptions = LayoutOptions.End;
            grades.Children.Add(midtermGrade);

            var finalsGrade = CreateLabel(10);
            finalsGrade.SetBinding(Label.TextProperty, "finalsGrade");
            finalsGrade.SetBinding(Label.TextColorProperty, "TextColorFinals");
            finalsGrade.HorizontalOptions = LayoutOptions.End;
            grades.Children.Add(finalsGrade);

            grid.Children.Add(grades);

            return grid;
        }

        /// <summary>
        /// This method is not static because it subscribes the instance handler ViewDetails. That
        /// is also why the card builders calling it are not static.
        /// </summary>
        private Button CreateDetailsButton(string visibilityPath)
        {
            var button = new Button
            {
                HeightRequest = 40,
                BackgroundColor = Color.White,
                BorderColor = AccentColor,
                BorderWidth = 1,
                CornerRadius = 5,
                FontAttributes = FontAttributes.Bold,
                FontSize = 10,
                Text = "View Grade Details",
                TextColor = AccentColor,
                Margin = new Thickness(0, 5, 0, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Each call creates a new button and attaches one handler to it.
            button.Clicked += ViewDetails;
            // No Command is set on the button, so the bound sectionCode is only stored on the
            // button itself for the Clicked handler to use.
            button.SetBinding(Button.CommandParameterProperty, "sectionCode");
            // The visibility path differs per card: ShowBtn for college and HasDetails for senior
            // high.
            button.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
            return button;
        }

        /// <summary>
        /// Every label in the template comes from here. Bold defaults to false, so captions stay
        /// regular weight unless a caller asks for bold.
        /// </summary>
        private static LabelWithScaler CreateLabel(double fontSize, bool bold = false)
        {
            var label = new LabelWithScaler { FontSize = fontSize };
            if (bold)
            {
                label.FontAttributes = FontAttributes.Bold;
            }
            return label;
        }
    }
}
