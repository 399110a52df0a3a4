/*
 * Checks RunSafe, the wrapper view models use to await a step. It shows a loading text while the
 * step runs, keeps IsBusy set, records success in TaskSuccessful, passes a failure to a callback
 * instead of throwing, and stops waiting once a time limit passes. In every case IsBusy ends false
 * and the loader is gone.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using DALSALIA.ViewModels;
using Xunit;

namespace DALSALIA.Tests
{
    public class RunSafeTests
    {
        readonly BaseViewModel vm;

        public RunSafeTests()
        {
            Phone.Clear();
            vm = new AboutViewModel();
        }

        [Fact]
        public async Task ASuccessfulStepShowsTheLoaderWhileItRuns()
        {
            var dialogs = (UserDialogsImpl)UserDialogs.Instance;
            string shownWhileRunning = null;
            // Step() is called at the RunSafe call, so it starts before RunSafe waits on it. After
            // 200 ms it records the loading text and IsBusy from inside the run.
            async Task Step()
            {
                await Task.Delay(200);
                shownWhileRunning = dialogs.LoadingText;
                Assert.True(vm.IsBusy);
            }

            await vm.RunSafe(Step(), true, "Connecting...");

            Assert.True(vm.TaskSuccessful);
            Assert.Equal("Connecting...", shownWhileRunning);
            Assert.Null(dialogs.LoadingText);
            Assert.False(vm.IsBusy);
        }

        [Fact]
        public async Task AFailureIsRecordedNotThrown()
        {
            Exception reported = null;
            vm.IsBusy = true;
            // Here there is no loader and no text, a five-second limit, and a callback that
            // receives the exception. IsBusy is set beforehand to show that a failure also clears
            // it.
            await vm.RunSafe(Task.FromException(new InvalidOperationException("no host")), false, null, 5, e => reported = e);

            Assert.False(vm.TaskSuccessful);
            Assert.IsType<InvalidOperationException>(reported);
            Assert.False(vm.IsBusy);
        }

        [Fact]
        public async Task AStepPastItsTimeIsCutOff()
        {
            var started = DateTime.Now;
            // A 30-second step with a one-second limit. The ten-second bound leaves slack while
            // still proving RunSafe did not wait out the step.
            await vm.RunSafe(Task.Delay(TimeSpan.FromSeconds(30)), true, "Connecting...", timeoutInSec: 1);

            Assert.False(vm.TaskSuccessful);
            Assert.True(DateTime.Now - started < TimeSpan.FromSeconds(10));
            Assert.False(vm.IsBusy);
        }
    }
}
