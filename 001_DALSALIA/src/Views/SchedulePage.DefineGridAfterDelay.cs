/*
 * Waits half a second without blocking the calling thread, then runs GridDefinitions.
 */
using System;
using DALSALIA.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Timers;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Shapes;
using DALSALIA.Views;
using DALSALIA.ViewModels;
using DALSALIA.Services;
using Rg.Plugins.Popup.Services;
using System.Threading.Tasks;

namespace DALSALIA.Views {
    public partial class SchedulePage : ContentPage {

        /// <summary>
        /// Being async void, it returns to its caller at the first await, so the caller's next
        /// statements run before GridDefinitions.
        /// </summary>
        private async void DefineGridAfterDelay() {
            await Task.Delay(500);
            GridDefinitions();
        }

    }
}
