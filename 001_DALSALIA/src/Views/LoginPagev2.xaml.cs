/*
 * Xamarin.Forms page with no logic beyond loading its XAML-defined layout.
 */
using Xamarin.Forms;

namespace DALSALIA.Views
{
    public partial class LoginPagev2 : ContentPage
    {
        public LoginPagev2()
        {
            InitializeComponent();
        }
    }
}
