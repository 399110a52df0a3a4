// Stand-in for XFExpandableListView: a grouped list whose groups open and close.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace XFExpandableListView.Abstractions
{
    public interface IExpandableGroup
    {
        bool IsExpanded { get; set; }
        Guid Id { get; set; }
        IExpandableGroup NewInstance();
    }
}

namespace XFExpandableListView.Models
{
    using XFExpandableListView.Abstractions;

    public abstract class ExpandableGroup<T> : ObservableCollection<T>, IExpandableGroup
    {
        protected ExpandableGroup(Guid id) { Id = id; }

        public bool IsExpanded { get; set; }
        public Guid Id { get; set; }
        public abstract IExpandableGroup NewInstance();
    }
}

namespace XFExpandableListView.Cells
{
    public class ExpandableGroupCell : ViewCell
    {
        public static readonly BindableProperty CellCommandProperty = BindableProperty.Create(nameof(CellCommand), typeof(ICommand), typeof(ExpandableGroupCell));

        public ICommand CellCommand
        {
            get => (ICommand)GetValue(CellCommandProperty);
            set => SetValue(CellCommandProperty, value);
        }

        public object CellCommandParameter { get; set; }

        protected override void OnTapped()
        {
            base.OnTapped();
            CellCommand?.Execute(CellCommandParameter);
        }
    }
}

namespace XFExpandableListView.Controls
{
    public class ExpandableListView : ListView
    {
        /// <summary>
        /// AllGroups is handed to the list unchanged, so every group shows its items whatever its
        /// IsExpanded, where the library lists only the items of open groups.
        /// </summary>
        public static readonly BindableProperty AllGroupsProperty = BindableProperty.Create(nameof(AllGroups), typeof(IList), typeof(ExpandableListView),
            propertyChanged: (bindable, oldValue, newValue) => ((ExpandableListView)bindable).ItemsSource = (IList)newValue);

        public ExpandableListView() : base(ListViewCachingStrategy.RetainElement) { IsGroupingEnabled = true; }

        public IList AllGroups
        {
            get => (IList)GetValue(AllGroupsProperty);
            set => SetValue(AllGroupsProperty, value);
        }
    }
}
