/*
 * Builds fixed sample data for an expandable list view: two collapsed groups of five sections each
 * in AllGroupsCollection, and a ToggleCommand that rotates a given Label.
 * BlockSectionGroupTestModel extends the library's ExpandableGroup of BlockSectionTestModel items
 * and takes a fresh Guid as its id. Its NewInstance copy keeps the title, short name, expanded
 * state and that id, but no child sections.
 */
using FFImageLoading.Forms;
using System;
using System.ComponentModel;
using XFExpandableListView.Models;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace DALSALIA.ViewModels
{
    public class TestViewModel : BaseViewModel
    {
        public ObservableCollection<BlockSectionGroupTestModel> AllGroupsCollection { get; set; }

        private Command<Label> _toggleCommand;
        public Command<Label> ToggleCommand
        {
            get { return _toggleCommand; }
            set
            {
                _toggleCommand = value;
                OnPropertyChanged("ToggleCommand");
            }
        }
        public TestViewModel()
        {
            ToggleCommand = new Command<Label>(async (view) =>
            {
                // Stops a running rotation so the new one starts from the current angle. The angle
                // is cast to int, so any angle that truncates to 0, such as 0.5, turns to 90 over
                // 250 ms. Any other angle, such as 45 mid-turn, turns back to 0.
                view.CancelAnimations();
                await view.RotateTo((int)view.Rotation == 0 ? 90 : 0, 250, Easing.SinInOut);
            });

            var groups = new ObservableCollection<BlockSectionGroupTestModel>()
            {
                new BlockSectionGroupTestModel("IT41FC1","HAHA", false)
                {
                    new BlockSectionTestModel("IT41FC1","ABC1"),
                    new BlockSectionTestModel("IT41FC1","ABC2"),
                    new BlockSectionTestModel("IT41FC1","ABC3"),
                    new BlockSectionTestModel("IT41FC1","ABC4"),
                    new BlockSectionTestModel("IT41FC1","ABC5"),
                },
                new BlockSectionGroupTestModel("IT41FC2","HUHU", false)
                {
                    new BlockSectionTestModel("IT41FC2","ABC1"),
                    new BlockSectionTestModel("IT41FC2","ABC2"),
                    new BlockSectionTestModel("IT41FC2","ABC3"),
                    new BlockSectionTestModel("IT41FC2","ABC4"),
                    new BlockSectionTestModel("IT41FC2","ABC5"),
                },
            };

            AllGroupsCollection = groups;
        }
    }
    public class BlockSectionTestModel
    {
        public string SectionID { get; set; }
        public string Description { get; set; }

        public BlockSectionTestModel(string id, string desc)
        {
            SectionID = id;
            Description = desc;
        }
    }
    public class BlockSectionGroupTestModel : ExpandableGroup<BlockSectionTestModel>
    {
        public string Title { get; set; }
        public string ShortName { get; set; }

        /// <summary>
        /// Each group gets a new Guid from the base constructor; expanded defaults to true, though
        /// the sample groups pass false.
        /// </summary>
        public BlockSectionGroupTestModel(string title, string shortName, bool expanded = true) : base(Guid.NewGuid())
        {
            Title = title;
            ShortName = shortName;
            IsExpanded = expanded;
        }

        public override XFExpandableListView.Abstractions.IExpandableGroup NewInstance()
        {
            // Id is set after construction so the copy keeps this group's id rather than the new
            // Guid its constructor created.
            return new BlockSectionGroupTestModel(Title, ShortName, this.IsExpanded)
            {
                Id = this.Id
            };
        }
    }
}
