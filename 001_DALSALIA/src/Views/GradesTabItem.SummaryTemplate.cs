/*
 * Builds a college grade summary footer in code and returns its root grid. The root grid holds a
 * shadowed Material frame. Inside the frame is a stack with a heading, a one-pixel divider and a
 * seven-row grid of captions beside value labels. The value labels take their text from bindings
 * to the binding context. Their names are registered in a name scope attached to the root grid.
 */
using DALSALIA.Views.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DALSALIA.Views
{
	public partial class GradesTabItem : ContentPage
	{
		private sealed partial class SummaryTemplate
		{
			/// <summary>
			/// Each call builds a new view tree and a new name scope, so no views are shared
			/// between the items that use this template.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var textColor = SubtleTextColor;
				INameScope nameScope = new NameScope();

				var footerGrid = new Grid
				{
					StyleId = "FooterGrid",
					Padding = new Thickness(10, 10, 10, 20)
				};
				NameScope.SetNameScope(footerGrid, nameScope);
				nameScope.RegisterName("FooterGrid", footerGrid);
				// Both the root grid and the frame bind visibility to IsCollege, so the footer is
				// hidden when that value is false.
				footerGrid.SetBinding(VisualElement.IsVisibleProperty, "IsCollege");
				footerGrid.RowDefinitions.Add(new RowDefinition());
				footerGrid.ColumnDefinitions.Add(new ColumnDefinition());

				var frame = new Frame
				{
					CornerRadius = 5,
					HasShadow = true,
					Visual = VisualMarker.Material
				};
				Grid.SetRow(frame, 0);
				Grid.SetColumn(frame, 0);
				frame.SetBinding(VisualElement.IsVisibleProperty, "IsCollege");

				var stack = new StackLayout();

				var summaryLabel = new LabelWithScaler
				{
					Margin = new Thickness(0, 0, 0, -5),
					FontAttributes = FontAttributes.Bold,
					FontSize = 12,
					Text = "SUMMARY",
					TextColor = textColor,
					VerticalOptions = LayoutOptions.Center
				};
				stack.Children.Add(summaryLabel);

				var separator = new BoxView
				{
					HeightRequest = 1,
					BackgroundColor = DividerColor
				};
				stack.Children.Add(separator);

				var detailsGrid = new Grid { RowSpacing = 1 };
				// Seven equal star rows, one for each caption and value pair below.
				for (int row = 0; row < 7; row++)
				{
					detailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
				}
				// An 8:2 star split gives the captions four fifths of the width and the values one
				// fifth.
				detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
				detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

				string[] captions =
				{
					"TOTAL UNITS ENROLLED:",
					"UNITS PASSED:",
					"UNITS FAILED:",
					"NO FINAL EXAM:",
					"DROPPED:",
					"UNOFFICIALLY DROPPED:",
					"AVERAGE GRADE:"
				};
				for (int row = 0; row < captions.Length; row++)
				{
					var caption = new LabelWithScaler
					{
						FontAttributes = FontAttributes.Bold,
						FontSize = 8,
						Text = captions[row],
						TextColor = textColor
					};
					Grid.SetRow(caption, row);
					Grid.SetColumn(caption, 0);
					detailsGrid.Children.Add(caption);
				}

				string[] valueNames =
				{
					"TotalUnitsEnrolled",
					"UnitsPassed",
					"UnitsFailed",
					"NoFinalExam",
					"OffDropped",
					"UnOffDropped",
					"AverageGrade"
				};
				// The entries line up by index with valueNames. For example, row 0 registers
				// "TotalUnitsEnrolled" and binds to "totalUnitsAllowed".
				string[] valuePaths =
				{
					"totalUnitsAllowed",
					"unitsPassed",
					"unitsFailed",
					"noFinalExam",
					"dropped",
					"unoffDropped",
					"averageGrade"
				};
				// The loop length comes from valueNames but also indexes valuePaths, so both
				// arrays must stay the same length.
				for (int row = 0; row < valueNames.Length; row++)
				{
					var value = new LabelWithScaler
					{
						StyleId = valueNames[row],
						FontAttributes = FontAttributes.Bold,
						FontSize = 8,
						HorizontalTextAlignment = TextAlignment.End,
						TextColor = textColor,
						HorizontalOptions = LayoutOptions.End
					};
					nameScope.RegisterName(valueNames[row], value);
					value.SetBinding(Label.TextProperty, valuePaths[row]);
					Grid.SetRow(value, row);
					Grid.SetColumn(value, 1);
					detailsGrid.Children.Add(value);
				}

				stack.Children.Add(detailsGrid);
				frame.Content = stack;
				footerGrid.Children.Add(frame);
				return footerGrid;
			}
		}
	}
}
