/*
 * An observable collection of items grouped under a Key, for bindable grouped lists, with an
 * IsExpanded flag that picks between two embedded SVG icons. The constructor starts the group
 * collapsed and adds the items one at a time; List returns the group itself and ListOfCourses a
 * copy.
 */
using FFImageLoading.Svg.Forms;
using MvvmHelpers;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DALSALIA.ViewModels
{
    public class GroupedSections<K, T> : ObservableCollection<T>
    {
        private bool _expanded;
        public K Key { get; private set; }
        public bool IsExpanded { get; set; }
        public GroupedSections<K, T> List => this;
        /// <summary>
        /// A new List is made on every read, so changes to it don't reach the group.
        /// </summary>
        public List<T> ListOfCourses => this.ToList();
        public SvgImageSource Icon => IsExpanded ?
            SvgImageSource.FromResource("DALSALIA.Utils.icons.expand_less.svg") :
            SvgImageSource.FromResource("DALSALIA.Utils.icons.expand_more.svg");

        private ObservableRangeCollection<T> _Sections = new ObservableRangeCollection<T>();

        public GroupedSections(K key, IEnumerable<T> items)
        {
            Key = key;
            IsExpanded = false;
            foreach (var item in items)
            {
                Add(item);
            }
        }

        public GroupedSections() { }
    }
}
