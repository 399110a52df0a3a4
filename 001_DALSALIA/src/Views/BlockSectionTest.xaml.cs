/*
 * Code-behind for a compiled XAML page that loads its markup, then attaches a new TestViewModel as
 * its binding context.
 */
using System.Collections.ObjectModel;
using DALSALIA.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BlockSectionTest : ContentPage
    {
        public ObservableCollection<string> Items { get; set; }

        public BlockSectionTest()
        {
            InitializeComponent();
            // The chained assignment gives the page and This the same TestViewModel instance, so
            // their bindings share one state.
            This.BindingContext = BindingContext = new TestViewModel();
        }
    }
}
