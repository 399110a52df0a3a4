// The phone's screen and finger: shows the visible page as text, numbering what can be tapped or
// typed into, shows the dialogs of Xamarin.Forms pages, Acr.UserDialogs and popups, and carries
// out the user's commands on the app's main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Refractored.XamForms.PullToRefresh;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using ListView = Xamarin.Forms.ListView;
using View = Xamarin.Forms.View;

namespace Phone
{
    public class Screen
    {
        /// <summary>A dialog waiting for the user: its text, its choices and what the answer does.</summary>
        class Open
        {
            public string Text;
            public List<string> Choices;
            public Action<string> Answer;
        }

        readonly Looper main = Looper.MainLooper;
        readonly List<Activity> activities = new List<Activity>();
        readonly List<Open> dialogs = new List<Open>();
        readonly List<string> notices = new List<string>();
        readonly List<Action<string>> targets = new List<Action<string>>();
        readonly ConditionalWeakTable<WebView, string> pages = new ConditionalWeakTable<WebView, string>();
        List<Page> shown = new List<Page>();
        StringBuilder text;
        ToastAction toastAction;

        public bool Running => activities.Any();

        public Screen()
        {
            Context.ActivityStarted += type => main.Post(_ => Launch(type), null);
            Forms.UriOpened += uri => Notice("opened outside the app: " + uri);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
                Ask(alert.Title + ": " + alert.Message, new[] { alert.Accept, alert.Cancel }, answer => alert.SetResult(answer != null && answer == alert.Accept)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) =>
                Ask(sheet.Title, sheet.Buttons.Append(sheet.Destruction).Append(sheet.Cancel), answer => sheet.SetResult(answer ?? sheet.Cancel)));
            var userDialogs = (UserDialogsImpl)UserDialogs.Instance;
            userDialogs.Shown += dialog =>
            {
                if (dialog.Kind == "toast")
                {
                    Notice("toast: " + dialog.Message + (dialog.Action != null ? " [" + dialog.Action.Text + ": type toast]" : ""));
                    toastAction = dialog.Action;
                }
            };
            userDialogs.Answer = dialog =>
            {
                var answered = new TaskCompletionSource<string>();
                Ask((dialog.Title != null ? dialog.Title + ": " : "") + dialog.Message, dialog.Choices, answer => answered.SetResult(answer));
                return answered.Task.Result;
            };
        }

        void Notice(string line)
        {
            lock (notices)
                notices.Add(line);
        }

        void Ask(string question, IEnumerable<string> choices, Action<string> answer)
        {
            lock (dialogs)
                dialogs.Add(new Open { Text = question, Choices = choices.Where(c => c != null).Distinct().ToList(), Answer = answer });
        }

        /// <summary>Starts an activity as the system does, on the main thread.</summary>
        public void Launch(Type type)
        {
            main.Send(_ =>
            {
                var activity = (Activity)Activator.CreateInstance(type);
                activities.Add(activity);
                activity.Create(null);
                activities.RemoveAll(a => a.IsFinishing);
            }, null);
        }

        /// <summary>Waits until the app has nothing left to do: the main thread idle, no loading shown, or a dialog waiting.</summary>
        public void Settle()
        {
            var until = DateTime.Now.AddSeconds(60);
            for (var round = 0; round < 5; round++)
            {
                while (DateTime.Now < until && !WaitingForUser() &&
                    (main.IdleFor < TimeSpan.FromMilliseconds(1100) || ((UserDialogsImpl)UserDialogs.Instance).LoadingText != null))
                    Thread.Sleep(50);
                var changed = false;
                main.Send(_ => changed = UpdateShownPages() | LoadWebPages(), null);
                if (!changed)
                    return;
            }
        }

        bool WaitingForUser()
        {
            lock (dialogs)
                return dialogs.Any();
        }

        /// <summary>Tells pages that came into view or left it, as the platform does; true when any did.</summary>
        bool UpdateShownPages()
        {
            var now = new List<Page>();
            if (Application.Current?.MainPage is Page root)
                Visible(root, now);
            now.AddRange(PopupNavigation.Instance.PopupStack);
            var gone = shown.Except(now).Reverse().ToList();
            var come = now.Except(shown).ToList();
            shown = now;
            foreach (var page in gone)
                ((IPageController)page).SendDisappearing();
            foreach (var page in come)
            {
                if (Xamarin.Forms.Platform.Android.Platform.GetRenderer(page) == null)
                    Xamarin.Forms.Platform.Android.Platform.CreateRendererWithContext(page, activities.LastOrDefault());
                ((IPageController)page).SendAppearing();
            }
            return gone.Any() || come.Any();
        }

        /// <summary>Loads what the shown web views point at, as the system's web view does; true when any load started.</summary>
        bool LoadWebPages()
        {
            var started = false;
            foreach (var web in shown.SelectMany(Descendants).OfType<WebView>())
            {
                var url = (web.Source as UrlWebViewSource)?.Url;
                if (url == null || (pages.TryGetValue(web, out var last) && last == url))
                    continue;
                if (last == null)
                    ((IWebViewController)web).ReloadRequested += (sender, e) => Navigate(web, (web.Source as UrlWebViewSource)?.Url);
                pages.AddOrUpdate(web, url);
                Navigate(web, url);
                started = true;
            }
            return started;
        }

        /// <summary>Asks the app whether to go to the address, then fetches it; this machine has no internet, so only local pages load.</summary>
        static async void Navigate(WebView web, string url)
        {
            var controller = (IWebViewController)web;
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, url);
            controller.SendNavigating(navigating);
            if (navigating.Cancel)
                return;
            var result = WebNavigationResult.Success;
            try
            {
                // Success here depends only on the HTTP status code. The body is never rendered
                // and its scripts, images and links are never loaded, unlike a real web view.
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
                    (await client.GetAsync(url)).EnsureSuccessStatusCode();
            }
            catch (Exception)
            {
                result = WebNavigationResult.Failure;
            }
            controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, url, result));
        }

        static IEnumerable<Element> Descendants(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));

        static void Visible(Page page, List<Page> pages)
        {
            pages.Add(page);
            switch (page)
            {
                case MasterDetailPage menu:
                    if (menu.IsPresented)
                        Visible(menu.Master, pages);
                    Visible(menu.Detail, pages);
                    break;
                case NavigationPage navigation:
                    Visible(navigation.CurrentPage, pages);
                    break;
                case TabbedPage tabs when tabs.CurrentPage != null:
                    Visible(tabs.CurrentPage, pages);
                    break;
            }
        }

        /// <summary>The screen as text.</summary>
        public string Show()
        {
            var result = "";
            main.Send(_ =>
            {
                text = new StringBuilder();
                targets.Clear();
                var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
                if (!Running)
                    text.AppendLine("(the app is closed)");
                else if (popup != null)
                {
                    // A popup takes every touch until it closes.
                    text.AppendLine("---- popup ----");
                    ShowPage(popup, null);
                }
                else if (Application.Current?.MainPage is Page root)
                    ShowPage(root, null);
                var loading = ((UserDialogsImpl)UserDialogs.Instance).LoadingText;
                if (loading != null)
                    text.AppendLine("(loading: " + loading + ")");
                lock (notices)
                {
                    notices.ForEach(n => text.AppendLine("(" + n + ")"));
                    notices.Clear();
                }
                lock (dialogs)
                    if (dialogs.Any())
                    {
                        var dialog = dialogs.Last();
                        text.AppendLine("---- dialog ----").AppendLine(dialog.Text);
                        text.AppendLine(string.Join("  ", dialog.Choices.Select((c, i) => "[" + (i + 1) + " " + c + "]")));
                    }
                result = text.ToString();
            }, null);
            return result;
        }

        void ShowPage(Page page, string title)
        {
            switch (page)
            {
                case MasterDetailPage menu:
                    ShowPage(menu.IsPresented ? menu.Master : menu.Detail, null);
                    if (menu.IsPresented)
                        text.AppendLine("(side menu open: back closes it)");
                    return;
                case NavigationPage navigation:
                    var current = navigation.CurrentPage;
                    var back = navigation.Navigation.NavigationStack.Count > 1 ? "< " : "";
                    ShowPage(current, NavigationPage.GetHasNavigationBar(current) ? back + current.Title : null);
                    return;
                case TabbedPage tabs:
                    Line("== " + (title ?? tabs.Title) + " ==");
                    ShowToolbar(tabs);
                    text.Append("tabs:");
                    foreach (var child in tabs.Children)
                    {
                        var tab = child;
                        text.Append(" " + Target(_ => tabs.CurrentPage = tab) + " " + (tab == tabs.CurrentPage ? "*" : "") + tab.Title);
                    }
                    text.AppendLine();
                    if (tabs.CurrentPage != null)
                        ShowPage(tabs.CurrentPage, null);
                    return;
                case ContentPage content:
                    if (!string.IsNullOrWhiteSpace(title ?? content.Title))
                        Line("== " + (title ?? content.Title) + " ==");
                    ShowToolbar(content);
                    ShowView(content.Content, 1);
                    return;
            }
        }

        void ShowToolbar(Page page)
        {
            if (page.ToolbarItems.Any())
                Line("toolbar: " + string.Join("  ", page.ToolbarItems.Select(item => Target(_ => ((IMenuItemController)item).Activate()) + " " + (item.Text ?? (item.IconImageSource as FileImageSource)?.File))));
        }

        string Target(Action<string> action)
        {
            targets.Add(action);
            return "[" + targets.Count + "]";
        }

        void Line(string line, int depth = 0) => text.Append(' ', depth * 2).AppendLine(line.Replace("\r", "").Replace("\n", " "));

        static bool Tappable(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        static void Tap(View view)
        {
            // Every tap recognizer fires once here, whatever its NumberOfTapsRequired. The view's
            // IsEnabled is not checked either. On Android a recognizer that needs two taps fires
            // only on a double tap, and a disabled view takes no touch.
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                tap.SendTapped(view);
        }

        /// <summary>The texts inside a view, for a row or a tappable group.</summary>
        static IEnumerable<string> Texts(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            if (element is Label label && !string.IsNullOrWhiteSpace(LabelText(label)))
                yield return LabelText(label).Trim();
            foreach (var child in ((IElementController)element).LogicalChildren.SelectMany(Texts))
                yield return child;
        }

        static string LabelText(Label label) =>
            label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

        void ShowView(View view, int depth)
        {
            if (view == null || !view.IsVisible)
                return;
            if (view.Effects.Any() && Xamarin.Forms.Platform.Android.Platform.GetRenderer(view) == null)
                Xamarin.Forms.Platform.Android.Platform.CreateRendererWithContext(view, activities.LastOrDefault());
            if ((view as ListView)?.IsRefreshing == true || (view as PullToRefreshLayout)?.IsRefreshing == true)
                Line("(refreshing)", depth);
            switch (view)
            {
                case Plugin.InputKit.Shared.Controls.CheckBox check:
                    Line(Target(_ => Tap(check)) + " [" + (check.IsChecked ? "x" : " ") + "] " + string.Join(" | ", Texts(check)), depth);
                    return;
                case Label label:
                    var labelText = LabelText(label);
                    if (!string.IsNullOrWhiteSpace(labelText))
                        Line((Tappable(label) ? Target(_ => Tap(label)) + " " : "") + labelText.Trim(), depth);
                    return;
                case Button button:
                    Line(Target(_ => { if (button.IsEnabled) ((IButtonController)button).SendClicked(); }) + " (" + button.Text + ")" + (button.IsEnabled ? "" : " disabled"), depth);
                    return;
                case ImageButton imageButton:
                    // An image button is clicked here even when it is disabled. On Android a
                    // disabled button ignores touches.
                    Line(Target(_ => ((IButtonController)imageButton).SendClicked()) + " (image button " + Name(imageButton.Source) + ")", depth);
                    return;
                case Entry entry:
                    var native = Xamarin.Forms.Platform.Android.Platform.GetRenderer(entry) is DefaultRenderer renderer ? renderer.Control as EditText : null;
                    var masked = entry.IsPassword && (native == null || native.TransformationMethod != null);
                    var eye = native != null && native.CompoundDrawableIds[2] != 0;
                    // Typing sets Text all at once, so the entry raises a single TextChanged for
                    // the whole string. A keyboard on a phone raises one change per keystroke. The
                    // entry's IsEnabled and IsReadOnly are also not checked before the text is
                    // replaced.
                    Line(Target(typed =>
                    {
                        if (typed != null)
                            entry.Text = typed;
                        else if (eye)
                            native.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, native.Width - 24));
                    }) + " [" + entry.Placeholder + ": " + (masked ? new string('*', entry.Text?.Length ?? 0) : entry.Text) + "]" + (eye ? " (eye: tap shows or hides)" : ""), depth);
                    return;
                case Editor editor:
                    Line(Target(typed => { if (typed != null) editor.Text = typed; }) + " [" + editor.Placeholder + ": " + editor.Text + "]", depth);
                    return;
                case SearchBar search:
                    // Typing into a search bar presses its search button straight away, and a tap
                    // with no text presses it with the current text. On a phone, search runs only
                    // when the user presses the keyboard's search key.
                    Line(Target(typed => { if (typed != null) search.Text = typed; ((ISearchBarController)search).OnSearchButtonPressed(); }) + " [search " + search.Placeholder + ": " + search.Text + "]", depth);
                    return;
                case Switch toggle:
                    // The switch flips even when it is disabled, and so does the check box below.
                    // On Android a disabled control stays as it is when touched.
                    Line(Target(_ => toggle.IsToggled = !toggle.IsToggled) + " [switch " + (toggle.IsToggled ? "on" : "off") + "]", depth);
                    return;
                case Xamarin.Forms.CheckBox box:
                    Line(Target(_ => box.IsChecked = !box.IsChecked) + " [" + (box.IsChecked ? "x" : " ") + "]", depth);
                    return;
                case Image image:
                    if (Tappable(image))
                        Line(Target(_ => Tap(image)) + " (image " + Name(image.Source) + ")", depth);
                    return;
                case ProgressBar progress:
                    Line("[progress " + Math.Round(progress.Progress * 100) + "%]", depth);
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        Line("(working...)", depth);
                    return;
                case WebView web:
                    Line(Target(typed => { if (typed != null) Navigate(web, typed); }) + " [web page: " + (web.Source as UrlWebViewSource)?.Url + "] (type an address to follow a link)", depth);
                    return;
                case ListView list:
                    ShowList(list, depth);
                    return;
            }
            if (Tappable(view) && !HasControls(view))
            {
                Line(Target(_ => Tap(view)) + " " + string.Join(" | ", Texts(view)), depth);
                return;
            }
            foreach (var child in ((IElementController)view).LogicalChildren.OfType<View>())
                ShowView(child, depth);
        }

        /// <summary>Whether a tappable group holds controls of its own, which then keep their own lines.</summary>
        static bool HasControls(Element element) => ((IElementController)element).LogicalChildren.Any(child =>
            child is Button || child is ImageButton || child is InputView || child is SearchBar || child is ListView
            || (child is View view && Tappable(view)) || HasControls(child));

        /// <summary>An image's file, or the resource an embedded image is read from.</summary>
        static string Name(ImageSource source) =>
            (source as FileImageSource)?.File ?? Captured((source as StreamImageSource)?.Stream) ?? "";

        /// <summary>The text a delegate's closure holds, such as the name of the resource it opens.</summary>
        static string Captured(Delegate method) =>
            method?.Target?.GetType().GetFields().Select(f => f.GetValue(method.Target))
                .Select(value => value as string ?? Captured(value as Delegate)).FirstOrDefault(name => name != null);

        void ShowList(ListView list, int depth)
        {
            if (((IListViewController)list).HeaderElement is View header)
                ShowView(header, depth);
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
                for (var g = 0; g < items.Count; g++)
                {
                    var group = items.GetGroup(g);
                    if (group.HeaderContent != null)
                        ShowCell(list, group.HeaderContent, null, depth);
                    for (var i = 0; i < group.Count; i++)
                    {
                        int groupIndex = g, index = i;
                        var cell = group[i];
                        ShowCell(list, cell, () => list.NotifyRowTapped(groupIndex, index, cell), depth + 1);
                    }
                }
            else
                for (var i = 0; i < items.Count; i++)
                {
                    var index = i;
                    var cell = items[i];
                    ShowCell(list, cell, () => list.NotifyRowTapped(index, cell), depth);
                }
            if (((IListViewController)list).FooterElement is View footer)
                ShowView(footer, depth);
        }

        void ShowCell(ListView list, Cell cell, Action tap, int depth)
        {
            switch (cell)
            {
                case ViewCell viewCell when viewCell.View != null && viewCell.View.IsVisible:
                    var row = string.Join(" | ", Texts(viewCell.View));
                    if (row == "" && !HasControls(viewCell.View))
                        break;
                    Line((tap != null ? Target(_ => tap()) + " > " : "# ") + row, depth);
                    foreach (var child in ((IElementController)viewCell.View).LogicalChildren.OfType<View>())
                        ShowControls(child, depth + 1);
                    break;
                case TextCell textCell:
                    Line((tap != null ? Target(_ => tap()) + " > " : "# ") + textCell.Text + (string.IsNullOrEmpty(textCell.Detail) ? "" : " | " + textCell.Detail), depth);
                    break;
            }
        }

        /// <summary>Inside a row, only what can be tapped on its own gets a line.</summary>
        void ShowControls(View view, int depth)
        {
            if (!view.IsVisible)
                return;
            if (view is Button || view is ImageButton || view is Entry || view is Xamarin.Forms.CheckBox || view is Switch || view is Plugin.InputKit.Shared.Controls.CheckBox || Tappable(view))
                ShowView(view, depth);
            else
                foreach (var child in ((IElementController)view).LogicalChildren.OfType<View>())
                    ShowControls(child, depth);
        }

        /// <summary>Carries out one command on the main thread.</summary>
        public void Do(string command)
        {
            Open dialog;
            lock (dialogs)
                dialog = dialogs.LastOrDefault();
            if (dialog != null && command != "")
            {
                var choice = int.TryParse(command, out var number) && number >= 1 && number <= dialog.Choices.Count
                    ? dialog.Choices[number - 1]
                    : dialog.Choices.FirstOrDefault(c => c.Equals(command, StringComparison.OrdinalIgnoreCase));
                // An answer that matches no choice is ignored, and the dialog stays open. "back"
                // closes the dialog with a null answer, the way the system back key dismisses a
                // cancelable dialog. An alert then reports false, and an action sheet reports its
                // cancel button.
                if (choice == null && command != "back")
                    return;
                lock (dialogs)
                    dialogs.Remove(dialog);
                main.Post(_ => dialog.Answer(choice), null);
                return;
            }
            var words = command.Split(' ', 3);
            main.Send(_ =>
            {
                switch (words[0])
                {
                    case "tap" when words.Length > 1 && int.TryParse(words[1], out var n) && n >= 1 && n <= targets.Count:
                        targets[n - 1](null);
                        break;
                    case "type" when words.Length > 2 && int.TryParse(words[1], out var n) && n >= 1 && n <= targets.Count:
                        targets[n - 1](words[2]);
                        break;
                    case "toast" when toastAction != null:
                        toastAction.Action?.Invoke();
                        toastAction = null;
                        break;
                    case "pull":
                        Pull(shown.LastOrDefault() as ContentPage);
                        break;
                    case "menu":
                        // The menu button shows on the first page of the detail; pushed pages have a back arrow.
                        if (shown.OfType<MasterDetailPage>().FirstOrDefault() is MasterDetailPage menu
                            && (menu.IsPresented || !(menu.Detail is NavigationPage detail) || detail.Navigation.NavigationStack.Count <= 1))
                            menu.IsPresented = !menu.IsPresented;
                        break;
                    case "back":
                        Back();
                        break;
                }
            }, null);
        }

        void Back()
        {
            if (PopupNavigation.Instance.PopupStack.Any())
                PopupNavigation.Instance.PopAsync();
            else if (shown.OfType<MasterDetailPage>().FirstOrDefault() is MasterDetailPage menu && menu.IsPresented)
                menu.IsPresented = false;
            else if (!Application.Current.MainPage.SendBackButtonPressed())
            {
                var activity = activities.Last();
                activity.OnBackPressed();
                activities.RemoveAll(a => a.IsFinishing);
            }
        }

        /// <summary>Pulls down the page's pull-to-refresh layout or list.</summary>
        static void Pull(Element element)
        {
            foreach (var child in element == null ? Enumerable.Empty<Element>() : ((IElementController)element).LogicalChildren)
            {
                if (child is VisualElement visual && !visual.IsVisible)
                    continue;
                if (child is PullToRefreshLayout layout)
                {
                    layout.Pull();
                    return;
                }
                if (child is ListView list && list.IsPullToRefreshEnabled)
                {
                    list.BeginRefresh();
                    return;
                }
                Pull(child);
            }
        }
    }
}
