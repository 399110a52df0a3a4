/*
 * Drives the first-run loading screen: StartLoading fetches each data module in a fixed order,
 * moving the progress bar one step and changing the status message between requests. The
 * constructor fills the message table, resets progress and builds the carousel images from
 * embedded resources. Progress steps come from the static max, numberOfRequests and incPercent
 * values through Increment, which both raises the progress property and returns the new target for
 * the bar animation.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;
using DALSALIA.Utils;
using System.Threading.Tasks;
using DALSALIA.Models;
using Realms;
using System.Threading;
using Microsoft.AppCenter.Crashes;

namespace DALSALIA.ViewModels
{
    public class LoadingViewModel : BaseViewModel
    {
        /// <summary>
        /// Must be assigned before StartLoading runs, since every step awaits an animation on it
        /// and a null bar would throw.
        /// </summary>
        public ProgressBar bar;
        public Loader loader;
        public ObservableCollection<LoadingModel> imageContent { get; set; }
        public ImageSource header { get; set; }
        public ICommand StartLoading { get; set; }
        double _progress;
        public double progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                this.OnPropertyChanged(nameof(progress));
            }
        }
        /// <summary>
        /// Status messages indexed by UpdateTextualInfoDislay; AddTextualInfo fills all seven slots
        /// in the constructor, before any index is used.
        /// </summary>
        string[] loadingMsgs = new string[7];
        string _percentage;
        string _progressText;
        string _textualInfo;

        public LoadingViewModel()
        {
            Percentage = $"{0}%";
            progress = 0;
            AddTextualInfo();
            loader = new Loader();
            imageContent = new ObservableCollection<LoadingModel>
            {
                new LoadingModel
                {
                    carouselContent = Xamarin.Forms.ImageSource.FromResource("DALSALIA.Utils.img.header.png")
                },
                new LoadingModel
                {
                    carouselContent = Xamarin.Forms.ImageSource.FromResource("DALSALIA.Utils.img.NewARIS2.png")
                },
                new LoadingModel
                {
                    carouselContent = Xamarin.Forms.ImageSource.FromResource("DALSALIA.Utils.img.NewARIS3.png")
                },
                new LoadingModel
                {
                    carouselContent = Xamarin.Forms.ImageSource.FromResource("DALSALIA.Utils.img.NewARIS4.png")
                },
                new LoadingModel
                {
                    carouselContent = Xamarin.Forms.ImageSource.FromResource("DALSALIA.Utils.img.NewARIS1.png")
                }
            };
            // Runs the loads one after another, each awaited before the next starts, so each bar
            // step follows the previous request; grade details load before grades and grade
            // summaries.
            StartLoading = new Command(async () =>
            {
                //Init Loading --------------------------------------------------
                UpdateTextualInfoDislay(0);
                await bar.ProgressTo(Increment(), 1500, Easing.Linear);
                //Grades -----------------------------------------------
                UpdateTextualInfoDislay(2);
                // default(CancellationToken) can never be cancelled, so no cancel request reaches
                // these grade loads; the null and "login" arguments go to Loader as they are.
                await RunSafe(loader.LoadGradeDetails(default(CancellationToken), null, "login"), false, "nomsg", 5);
                await bar.ProgressTo(Increment(), 1500, Easing.Linear);
                await RunSafe(loader.LoadGrades(default(CancellationToken), null, "login"), false, "nomsg", 5);
                await RunSafe(loader.LoadGradeSummaries(default(CancellationToken), null, "login"), false, "nomsg", 5);
                //Class Schedule -----------------------------------------
                await bar.ProgressTo(Increment(), 1500, Easing.Linear);
                UpdateTextualInfoDislay(1);
                await RunSafe(loader.LoadCourseSchedule(), false, "nomsg", 5);
                //Open Sections ------------------------------------------
                await bar.ProgressTo(Increment(), 1500, Easing.Linear);
                UpdateTextualInfoDislay(4);
                await RunSafe(loader.LoadOpenSections(), false, "nomsg", 5);
                //School Calendar ----------------------------------------
                await bar.ProgressTo(Increment(), 1500, Easing.Linear);
                UpdateTextualInfoDislay(3);
                await RunSafe(loader.LoadSchoolCalendar(), false, "nomsg", 5);
                //Fees ---------------------------------------------------
                await bar.ProgressTo(Increment(), 1500, Easing.Linear);
                UpdateTextualInfoDislay(5);
                await RunSafe(loader.LoadStudentsBalance(), false, "nomsg", 5);
                //Course Advisories --------------------------------------
                await bar.ProgressTo(Increment(), 1500, Easing.Linear);
                UpdateTextualInfoDislay(6);
                await RunSafe(loader.LoadPreAdvisedCourses(), false, "nomsg", 5);
                //Registration -------------------------------------------
                await bar.ProgressTo(Increment(), 1500, Easing.Linear);
                await RunSafe(loader.LoadPreRegisteredCourses(), false, "nomsg", 5);
                await bar.ProgressTo(Increment(), 1500, Easing.Linear);
                //Finishing Up! ------------------------------------------
                await Task.Delay(1000);
                await bar.ProgressTo(Increment(), 1500, Easing.Linear);
            });
        }

        private void AddTextualInfo()
        {
            loadingMsgs[0] = "Please wait while we configure the application";
            loadingMsgs[1] = "Preparing your class schedules";
            loadingMsgs[2] = "Obtaining all your academic grade records";
            loadingMsgs[3] = "Setting up your school calendar for this year";
            loadingMsgs[4] = "Collecting list of available sections for you";
            loadingMsgs[5] = "Calculating your account balance";
            loadingMsgs[6] = "Finishing up...";
        }

        /// <summary>
        /// Copies one message into TextualInfo, which raises change notification for the bound
        /// label; an index outside 0 to 6 throws IndexOutOfRangeException.
        /// </summary>
        private void UpdateTextualInfoDislay(int idx)
        {
            TextualInfo = loadingMsgs[idx];
        }

        //Updates the progress after sending a request
        private double Increment()
        {
            // Adds incPercent/max to progress and returns the new total, which ProgressTo then
            // animates to: 11.0 / 100 gives steps of 0.11, making 0.11, 0.22, 0.33 and so on. The
            // progress setter also fires its change notification.
            return progress += incPercent/max;
        }

        /// <summary>
        /// Static initializers run in text order, so max and numberOfRequests are set before
        /// incPercent reads them; moving incPercent above them would divide 0 by 0 and throw when
        /// the type initializes.
        /// </summary>
        public static int max = 100;
        public static int numberOfRequests = 9;
        /// <summary>
        /// max / numberOfRequests is integer division, 100 / 9 = 11, and is only then widened to
        /// double, so incPercent is 11.0, not 11.11.
        /// </summary>
        public static double incPercent = max / numberOfRequests;

        public string Percentage { 
            get { return _percentage; }
            set
            {
                _percentage = value;
                this.OnPropertyChanged(nameof(Percentage));
            }
        }

        public string ProgressText { 
            get { return _progressText; }
            set
            {
                _progressText = value;
                this.OnPropertyChanged(nameof(ProgressText));
            }
        }

        public string TextualInfo { 
            get { return _textualInfo; }
            set
            {
                _textualInfo = value;
                this.OnPropertyChanged(nameof(TextualInfo));
            }
        }
    }
}
