/*
 * Shows one term's grade details on a page, grouped by component. The constructor keeps the
 * details list, binds the page to the list's first entry and sets the title from that entry's
 * term. On the first appearance, the page starts the list's refresh indicator and waits one
 * second. It then orders the details by order, groups them by component and wraps each group in
 * ComponentsGrouped, which copies every detail and works out the group's average. The loaded flag
 * stops this from running again on later appearances.
 */
using DALSALIA.Models;
using DALSALIA.Services;
using DALSALIA.Utils;
using DALSALIA.Views.CustomViews;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIA.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GradesDetailTabItem : ContentPage
	{
		public class ComponentsGrouped<K, T> :ObservableCollection<CourseGradeDetailModel>
		{ 
			public K Key { get; private set; }
			public string Header { get; private set; }
			public string Avg { get; set; }
			public string GradeOverTotal { get; set; }
			public Color color { get; set; }

			/// <summary>
			/// Each item's equivalent is parsed and summed. For example, "1.5" and "2.0" give Avg
			/// "1.75". GradeOverTotal is set only when the group has exactly one item.
			/// </summary>
			public ComponentsGrouped(string key, IEnumerable<CourseGradeDetailModel> items, bool isFinal = false)
			{
				Header = key.ToUpper();
				double avg = 0;
				string nan = string.Empty;
				if(items.Count() == 1)
				{
					GradeOverTotal = items.First().GradeOverTotal;				
				}
				foreach (CourseGradeDetailModel detail in items)
				{
					try
					{
						avg += double.Parse(detail.equivalent);
					}
					catch (FormatException)
					{
						// When an equivalent is not a number, its text is kept, and the last such
						// text replaces the numeric average in Avg.
						nan = detail.equivalent;
					}

					CourseGradeDetailModel com = new CourseGradeDetailModel
					{
						sectionCode = detail.sectionCode,
						termId = detail.termId,
						componentId = detail.componentId,
						component = detail.component,
						description = detail.Description.ToUpper(),
						formula = detail.formula,
						grade = detail.grade,
						total = detail.total,
						equivalent = detail.equivalent,
						absent = detail.absent,
						zeroBase = detail.zeroBase,
						count = items.Count()
					};
					this.Items.Add(com);
				}

				Avg = string.IsNullOrEmpty(nan) ? (avg / items.Count()).ToString("0.00") : nan;
			}
		}
		List<CourseGradeDetailModel> gradeDetails;
		public ObservableCollection<ComponentsGrouped<string, CourseGradeDetailModel>> groupedComponent { get; set; }
		public GradesDetailTabItem(List<CourseGradeDetailModel> gradeDetails)
		{			
			InitializeComponent();

			this.gradeDetails = gradeDetails;
			// First() throws if gradeDetails is empty, so the caller must pass at least one
			// detail.
			this.BindingContext = gradeDetails.First();
			Title = TextUtils.GetTerm(gradeDetails.First().termId);
		}
		bool loaded;
		void Load() {
			// Sorting before grouping makes both the groups and the items inside them follow the
			// order field, since GroupBy keeps the order in which items first appear.
			var list = gradeDetails.OrderBy(item => item.order ).GroupBy(item => item.component).Select(itemsGrouped => new ComponentsGrouped<string, CourseGradeDetailModel>(itemsGrouped.First().component, itemsGrouped));
			ComponentList.ItemsSource = groupedComponent = new ObservableCollection<ComponentsGrouped<string, CourseGradeDetailModel>>(list);
			loaded = true;
		}

		protected async override void OnAppearing()
		{
			base.OnAppearing();
			if (!loaded)
			{
				try
				{
					ComponentList.BeginRefresh();
					await WaitAndExecute(1000, () =>
					{
						Load();
					});
					ComponentList.EndRefresh();
				}
				catch (Exception e)
				{
					// The refresh indicator is stopped even when loading fails. Because loaded
					// stays false after a failure, the next appearance tries again.
					ComponentList.EndRefresh();
				}
			}
		}

		protected async Task WaitAndExecute(int milisec, Action actionToExecute)
		{
			await Task.Delay(milisec);
			actionToExecute.Invoke();
		}

	}
}
