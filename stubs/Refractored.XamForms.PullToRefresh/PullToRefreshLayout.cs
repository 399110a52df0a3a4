// Stand-in for Refractored.XamForms.PullToRefresh: a layout whose pull runs RefreshCommand.
using System.Windows.Input;
using Xamarin.Forms;

[assembly: XmlnsDefinition("clr-namespace:Refractored.XamForms.PullToRefresh", "Refractored.XamForms.PullToRefresh")]

namespace Refractored.XamForms.PullToRefresh
{
    public class PullToRefreshLayout : ContentView
    {
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = BindableProperty.Create(nameof(IsPullToRefreshEnabled), typeof(bool), typeof(PullToRefreshLayout), true);
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(PullToRefreshLayout), false, BindingMode.TwoWay);
        public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(PullToRefreshLayout));

        public bool IsPullToRefreshEnabled
        {
            get => (bool)GetValue(IsPullToRefreshEnabledProperty);
            set => SetValue(IsPullToRefreshEnabledProperty, value);
        }

        public bool IsRefreshing
        {
            get => (bool)GetValue(IsRefreshingProperty);
            set => SetValue(IsRefreshingProperty, value);
        }

        public ICommand RefreshCommand
        {
            get => (ICommand)GetValue(RefreshCommandProperty);
            set => SetValue(RefreshCommandProperty, value);
        }

        /// <summary>
        /// RefreshColor is only held: this stub draws no indicator, unlike the library, whose
        /// renderer colours its spinner with it.
        /// </summary>
        public Color RefreshColor { get; set; }

        /// <summary>The user's pull: refreshes when enabled and the command can run.</summary>
        public void Pull()
        {
            if (!IsPullToRefreshEnabled || RefreshCommand == null || !RefreshCommand.CanExecute(null))
                return;
            IsRefreshing = true;
            RefreshCommand.Execute(null);
        }
    }
}
