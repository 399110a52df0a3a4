/*
 * Dashboard page that binds to a DashBoardViewModel and builds card views for a course schedule
 * entry and for a course's prelim, midterm and finals grades in code. The view model is created
 * once in the constructor and is shared by every handler. It reloads grade items each time the
 * page appears. SetUI picks which stacks to refresh from a tab number. CourseItem and
 * CourseGradeItem each return a self-contained View built from one model object.
 */
using System;
using System.Windows;
using DALSALIA.Models;
using Xamarin.Forms;
using DALSALIA.ViewModels;
using Realms;
using Xamarin.Forms.Xaml;
using PanCardView.EventArgs;
using PanCardView;
using PanCardView.Processors;

namespace DALSALIA.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DashBoardPagev3 : ContentPage
	{

		/// <summary>
		/// Created in the constructor and also set as BindingContext, so XAML bindings and the
		/// code-behind commands act on the same instance.
		/// </summary>
		DashBoardViewModel viewModel;
		public DashBoardPagev3()
		{
			// InitializeComponent runs first so the XAML-declared elements exist before the
			// binding context is assigned to them.
			InitializeComponent();
			viewModel = new DashBoardViewModel();
			BindingContext = this.viewModel;
		}

		/// <summary>
		/// Tab 0 refreshes both stacks, 1 only the schedule, and 2 only the grades; any other value
		/// matches no case and does nothing.
		/// </summary>
		void SetUI(int tabNo = 0)
		{
			switch (tabNo)
			{
				case 0:
					UpdateSchedStack();
					UpdateGradeStack();
					break;
				case 1:
					UpdateSchedStack();
					break;
				case 2:
					UpdateGradeStack();
					break;
			}
		}

		void UpdateSchedStack()
		{
			foreach (var item in viewModel.CoursesForToday)
			{
			}

		}

		void UpdateGradeStack()
		{
			foreach (var item in viewModel.CourseGrades)
			{
			}

		}

		/// <summary>
		/// Executes the grade-loading command on every appearance, not only the first, so returning
		/// to the page reloads grades.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
			this.viewModel.LoadCourseGradeItemsCommand.Execute(null);
		}

		/// <summary>
		/// Loads the courses through the view model's command before calling SetUI(1), so the
		/// schedule stack reads the updated CoursesForToday.
		/// </summary>
		void UpdateScheduleView()
		{
			this.viewModel.LoadCourseItemsCommand.Execute(null);
			SetUI(1);
		}

		void UpdateGradesView()
		{
			this.viewModel.LoadCourseGradeItemsCommand.Execute(null);

			SetUI(2);
		}

		void TabView_PositionChanging(System.Object sender, Xam.Plugin.TabView.PositionChangingEventArgs e)
		{
		}

		void TabView_PositionChanged(System.Object sender, Xam.Plugin.TabView.PositionChangedEventArgs e)
		{
			// Forwards only the new tab index; reset keeps its default of false.
			UpdateHeader(pos: e.NewPosition);
		}

		void UpdateHeader(bool reset = false, int pos = 0)
		{
		}

		/// <summary>
		/// Column 0 overlays the grey board and the time label in one cell; column 1 overlays the
		/// colored box and the detail text.
		/// </summary>
		View CourseItem(CourseSchedule schedule)
		{
			StackLayout itemBox = new StackLayout();
			Grid itemGrid = new Grid()
			{
				Padding = 10,
				ColumnSpacing = -10,
				Margin = new Thickness(0, 0, 10, 0)
			};

			// A 3:7 star split, so for example 200 units of width give 60 to the time column and
			// 140 to the details.
			itemGrid.ColumnDefinitions = new ColumnDefinitionCollection
			{
				new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) },
				new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) },
			};

			BoxView board = new BoxView()
			{
				WidthRequest = 100,
				HorizontalOptions = LayoutOptions.End,
				BackgroundColor = Color.FromHex("#ecf0f1"),
				ScaleY = .8,
				CornerRadius = 10
			};

			Label time = new Label()
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Start,
				Margin = new Thickness(20, 0, 0, 0),
				FontSize = 14,
				WidthRequest = 90,
				LineHeight = 1,
				TextColor = Color.FromHex("#636363"),
				Text = schedule.NDuration
			};

			// The background comes straight from the schedule's hex string, giving each course its
			// own card color.
			BoxView color = new BoxView()
			{
				CornerRadius = 10,
				BackgroundColor = Color.FromHex(schedule.color)
			};

			StackLayout detail = new StackLayout()
			{
				Padding = 10,
				VerticalOptions = LayoutOptions.Start,
				Spacing = 0
			};

			detail.Children.Add(new Label()
			{
				HorizontalTextAlignment = TextAlignment.Start,
				FontSize = 16,
				TextColor = Color.FromHex("#FFFFFD"),
				FontAttributes = FontAttributes.Bold,
				Text = schedule.code
			});

			detail.Children.Add(new Label()
			{
				HorizontalTextAlignment = TextAlignment.Start,
				FontSize = 14,
				TextColor = Color.FromHex("#FFFFFD"),
				FontAttributes = FontAttributes.None,
				Text = schedule.description
			});

			detail.Children.Add(new Label()
			{
				HorizontalTextAlignment = TextAlignment.Start,
				FontSize = 14,
				TextColor = Color.FromHex("#FFFFFD"),
				FontAttributes = FontAttributes.None,
				Text = schedule.section
			});

			detail.Children.Add(new Label()
			{
				HorizontalTextAlignment = TextAlignment.Start,
				FontSize = 14,
				TextColor = Color.FromHex("#FFFFFD"),
				FontAttributes = FontAttributes.None,
				Text = schedule.roomId
			});

			itemGrid.Children.Add(board, 0, 0);
			itemGrid.Children.Add(time, 0, 0);

			// The colored box is added before the details in the same cell, so it draws behind the
			// text.
			itemGrid.Children.Add(color, 1, 0);
			itemGrid.Children.Add(detail, 1, 0);
			itemBox.Children.Add(itemGrid);

			return itemBox;
		}

		/// <summary>
		/// One fixed 110-unit row holds the stacked background boxes and the text content in the
		/// same cell.
		/// </summary>
		View CourseGradeItem(CourseGradesModel courseGrade)
		{
			Grid gradesItem = new Grid();
			gradesItem.Margin = new Thickness(30, 30, 30, 10);

			gradesItem.RowDefinitions = new RowDefinitionCollection()
			{
				new RowDefinition() { Height = 110 }
			};

			gradesItem.ColumnDefinitions = new ColumnDefinitionCollection()
			{
				new ColumnDefinition()
			};

			// This grey box reaches 11 units past the cell on three sides and 16 at the bottom,
			// while the white box above it reaches 10, leaving a 1-unit grey edge and a 6-unit
			// grey band below, like a shadow.
			gradesItem.Children.Add(new BoxView()
			{
				Margin = new Thickness(-11, -11, -11, -16),
				BackgroundColor = Color.FromHex("#DFDFE1"),
				CornerRadius = 8,
				Opacity = .8
			}, 0, 0);

			gradesItem.Children.Add(new BoxView()
			{
				Margin = new Thickness(-10, -10, -10, -10),
				BackgroundColor = Color.FromHex("#FFFFFF"),
				CornerRadius = 8
			}, 0, 0);

			var contentSET = new StackLayout();

			contentSET.Children.Add(new Label()
			{
				VerticalOptions = LayoutOptions.Start,
				Margin = new Thickness(0, 0, 0, -5),
				TextColor = Color.FromHex("#959595"),
				FontSize = 14,
				FontAttributes = FontAttributes.Bold,
				Text = courseGrade.SubjectId,
			});

			contentSET.Children.Add(new Label()
			{
				TextColor = Color.FromHex("#959595"),
				Text = courseGrade.description
			});

			contentSET.Children.Add(new BoxView()
			{
				HeightRequest = 2,
				BackgroundColor = Color.FromHex("#B2B2B5"),
			});

			// Grid.Children.Add takes the column before the row, so the term names sit in column 0
			// on rows 0 to 2 and each grade sits beside its term in the middle 5-star column.
			Grid assessmentSet = new Grid() { RowSpacing = 2 };

			assessmentSet.ColumnDefinitions = new ColumnDefinitionCollection()
			{
				new ColumnDefinition() { Width = new GridLength(2.5, GridUnitType.Star) },
				new ColumnDefinition() { Width = new GridLength(5, GridUnitType.Star) },
				new ColumnDefinition() { Width = new GridLength(2.5, GridUnitType.Star) }
			};

			assessmentSet.Children.Add(new Label()
			{
				TextColor = Color.FromHex("#959595"),
				FontSize = 14,
				FontAttributes = FontAttributes.Bold,
				Text = "Prelim"
			}, 0, 0);

			assessmentSet.Children.Add(new Label()
			{
				TextColor = Color.FromHex("#959595"),
				FontSize = 14,
				FontAttributes = FontAttributes.Bold,
				Text = "Midterm"
			}, 0, 1);

			assessmentSet.Children.Add(new Label()
			{
				TextColor = Color.FromHex("#959595"),
				FontSize = 14,
				FontAttributes = FontAttributes.Bold,
				Text = "Finals"
			}, 0, 2);


			assessmentSet.Children.Add(new Label()
			{
				TextColor = Color.FromHex("#959595"),
				FontSize = 14,
				FontAttributes = FontAttributes.Bold,
				Text = courseGrade.prelimGrade
			}, 1, 0);

			assessmentSet.Children.Add(new Label()
			{
				TextColor = Color.FromHex("#959595"),
				FontSize = 14,
				FontAttributes = FontAttributes.Bold,
				Text = courseGrade.midtermGrade
			}, 1, 1);

			assessmentSet.Children.Add(new Label()
			{
				TextColor = Color.FromHex("#959595"),
				FontSize = 14,
				FontAttributes = FontAttributes.Bold,
				Text = courseGrade.finalsGrade
			}, 1, 2);

			contentSET.Children.Add(assessmentSet);

			// Added without a position, so it goes to row 0, column 0, on top of both background
			// boxes.
			gradesItem.Children.Add(contentSET);

			return gradesItem;
		}
	}
}
