// Stand-in for Acr.UserDialogs: every alert, confirm, action sheet, toast and loading text is
// handed to the phone's screen (Shown), and its answer comes from the phone (Answer).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum MaskType { None, Clear, Black, Gradient }

    public interface IProgressDialog : IDisposable
    {
        int PercentComplete { get; set; }
    }

    public class ToastAction
    {
        public string Text { get; set; }
        public Action Action { get; set; }
    }

    public class ToastConfig
    {
        public ToastConfig(string message) { Message = message; }

        public string Message { get; set; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(3);
        public ToastAction Action { get; set; }
    }

    /// <summary>One dialog as the screen shows it: its kind, texts and the choices it offers.</summary>
    public class Dialog
    {
        public string Kind { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public List<string> Choices { get; set; } = new List<string>();
        public string Cancel { get; set; }
        public ToastAction Action { get; set; }
    }

    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
        IDisposable Toast(ToastConfig cfg);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogsImpl();
    }

    public class UserDialogsImpl : IUserDialogs
    {
        /// <summary>Raised for every dialog, toast and loading text shown; a hidden loading text is a "loading" dialog with no message.</summary>
        public event Action<Dialog> Shown;

        /// <summary>The user's answer to a dialog: one of its choices, or null for its cancel.</summary>
        public Func<Dialog, string> Answer { get; set; } = dialog => null;

        public string LoadingText { get; private set; }

        Dialog Show(Dialog dialog)
        {
            Shown?.Invoke(dialog);
            return dialog;
        }

        Task<string> Ask(Dialog dialog) => Task.Run(() => Answer(Show(dialog)) ?? dialog.Cancel);

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            AlertAsync(message, title, okText);
            // Disposing this return value closes nothing here, while the library's Alert returns a
            // handle that dismisses the alert.
            return new CancellationTokenSource();
        }

        /// <summary>
        /// The cancelToken is ignored here and in ConfirmAsync; in Acr.UserDialogs cancelling it
        /// dismisses the dialog.
        /// </summary>
        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null) =>
            Ask(new Dialog { Kind = "alert", Title = title, Message = message, Choices = { okText ?? "OK" } });

        public async Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            var ok = okText ?? "OK";
            return await Ask(new Dialog { Kind = "confirm", Title = title, Message = message, Choices = { ok, cancelText ?? "Cancel" }, Cancel = cancelText ?? "Cancel" }) == ok;
        }

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            var dialog = new Dialog { Kind = "actionsheet", Title = title, Cancel = cancel };
            dialog.Choices.AddRange(buttons);
            if (destructive != null) dialog.Choices.Add(destructive);
            if (cancel != null) dialog.Choices.Add(cancel);
            return Ask(dialog);
        }

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            LoadingText = title ?? "Loading";
            Show(new Dialog { Kind = "loading", Message = LoadingText });
        }

        public void HideLoading()
        {
            LoadingText = null;
            Show(new Dialog { Kind = "loading" });
        }

        /// <summary>
        /// dismissTimer is dropped here, so every such toast keeps the ToastConfig default;
        /// Acr.UserDialogs uses the given timer as the toast's duration.
        /// </summary>
        public IDisposable Toast(string title, TimeSpan? dismissTimer = null) => Toast(new ToastConfig(title));

        public IDisposable Toast(ToastConfig cfg)
        {
            Show(new Dialog { Kind = "toast", Message = cfg.Message, Action = cfg.Action });
            return new CancellationTokenSource();
        }
    }
}
