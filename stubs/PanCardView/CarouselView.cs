// Stand-in for PanCardView: a carousel of the cards its ItemTemplate builds for its ItemsSource.
// The phone has no swipe, so every card is shown, one under another, and the cards follow the
// changes of an observable source.
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace PanCardView
{
    public class CarouselView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(CarouselView),
            propertyChanged: (bindable, oldValue, newValue) => ((CarouselView)bindable).Watch(oldValue, newValue));

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate { get; set; }
        public bool IsCyclical { get; set; }
        public int SlideShowDuration { get; set; }

        void Watch(object oldSource, object newSource)
        {
            if (oldSource is INotifyCollectionChanged old)
                old.CollectionChanged -= Changed;
            if (newSource is INotifyCollectionChanged source)
                source.CollectionChanged += Changed;
            Show();
        }

        void Changed(object sender, NotifyCollectionChangedEventArgs e) => Show();

        void Show()
        {
            var cards = new StackLayout();
            foreach (var item in ItemsSource ?? new object[0])
            {
                var card = (View)ItemTemplate?.CreateContent();
                if (card == null)
                    break;
                card.BindingContext = item;
                cards.Children.Add(card);
            }
            Content = cards;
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
