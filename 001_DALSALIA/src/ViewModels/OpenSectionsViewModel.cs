/*
 * Shows the open sections stored in realm, along with a last-update label. The load command clears
 * the list, asks Loader to fetch the OpenSections module, and then refills the list from realm in
 * a finally block, so stored sections still appear after an ApiException. A one-minute timer
 * refreshes the label on the main thread and keeps repeating because its callback returns true.
 */
using DALSALIA.Utils;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DALSALIA.Models;
using Refit;
using Xamarin.Forms;

namespace DALSALIA.ViewModels
{
    public class OpenSectionsViewModel : BaseViewModel
    {
        string lastUpdate;

        public ObservableCollection<OpenSectionsModel> AvailableSections { get; set; }

        public Command LoadAvailableSections { get; set; }

        public string LastUpdate
        {
            get => lastUpdate;
            set
            {
                lastUpdate = value;
                OnPropertyChanged("LastUpdate");
            }
        }

        public OpenSectionsViewModel()
        {
            AvailableSections = new ObservableCollection<OpenSectionsModel>();
            LoadAvailableSections = new Command(async () => await RunSafe(ExecuteLoadSectionsCommand(), false, null));

            Device.StartTimer(TimeSpan.FromMinutes(1), () => { Device.BeginInvokeOnMainThread(GetLatestUpdate); return true; });
        }

        private void GetLatestUpdate()
        {
            LastUpdate = TextUtils.GetUpdateInfo(typeof(OpenSectionsModel).ToString(), LastUpdate);
        }

        public async Task ExecuteLoadSectionsCommand()
        {
            try
            {
                // A placeholder while loading; GetLatestUpdate replaces it in the finally block.
                LastUpdate = "•••";
                AvailableSections.Clear();
                var l = new Loader();
                await l.LoadAsync(null, Module.OpenSections);
            }
            catch (ApiException ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                foreach (var section in realm.GetOpenSections())
                {
                    AvailableSections.Add(section);
                }

                GetLatestUpdate();
            }
        }
    }

}
