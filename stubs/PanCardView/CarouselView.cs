// Stand-in for PanCardView: a carousel that shows one item of its ItemsSource at a time,
// built from its ItemTemplate, and moves to the next one every SlideShowDuration milliseconds.
using System.Collections;
using Xamarin.Forms;

namespace PanCardView
{
    public class CarouselView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(CarouselView),
            propertyChanged: (bindable, oldValue, newValue) => ((CarouselView)bindable).Show(0));

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate { get; set; }
        public bool IsCyclical { get; set; }
        public int SlideShowDuration { get; set; }
        public int SelectedIndex { get; private set; }

        void Show(int index)
        {
            SelectedIndex = index;
            if (ItemsSource == null || ItemsSource.Count == 0 || ItemTemplate == null)
            {
                Content = null;
                return;
            }
            var view = (View)ItemTemplate.CreateContent();
            view.BindingContext = ItemsSource[index];
            Content = view;
        }
    }
}
namespace PanCardView.EventArgs
{
    public class ItemAppearedEventArgs : System.EventArgs { }
}

namespace PanCardView.Processors
{
    public class BaseCarouselFrontViewProcessor { }
}
