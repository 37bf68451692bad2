// Stand-in for the phone: no Xamarin.Forms platform runs on these machines, so this host runs the
// app on Xamarin.Forms' real core, gives it the phone's lifecycle and alerts, prints each screen as
// text and takes a finger's commands, one a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Bit.CSharpClient.Controls;
using dotMorten.Xamarin.Forms;
using NodaTime;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public class Host : IDisposable
    {
        static readonly TimeSpan Settle = TimeSpan.FromMilliseconds(150);
        /// <summary>A typed text is left to rest as a user stops typing, so search boxes that wait for a pause run.</summary>
        static readonly TimeSpan TypingPause = TimeSpan.FromMilliseconds(2500);
        static readonly TimeSpan Limit = TimeSpan.FromSeconds(60);

        readonly MainLoop loop = new MainLoop();
        readonly TextWriter realOut = Console.Out;
        List<Page> shown = new List<Page>();

        public Application App { get; private set; }

        /// <summary>Starts the app against the API at baseUrl and returns the first screen.</summary>
        public string Start(string baseUrl)
        {
            return Run(() =>
            {
                Device.PlatformServices = new PlatformServices(loop);
                Device.Info = new PhoneInfo();
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
                {
                    Console.WriteLine("[alert] " + alert.Title + ": " + alert.Message + " [" + string.Join(" / ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null)) + "]");
                    // Every alert is answered at once, without waiting for a choice as a phone
                    // would: with true when it has an Accept button, with false when it has only
                    // Cancel.
                    alert.SetResult(alert.Accept != null);
                });
                ReportApp.Services.AccountService.baseUrl = baseUrl;
                loop.AfterEachItem = SyncLifecycle;
                App = new ReportApp.App();
                App.SendStart();
            }, Settle);
        }

        /// <summary>Ends the app's loop, as the phone closes the app.</summary>
        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            loop.Stop();
        }

        /// <summary>Runs one command as a finger would and returns what it printed and the screen after it.</summary>
        public string Do(string line)
        {
            var parts = line.Trim().Split(' ', 2);
            var word = parts[0];
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            switch (word)
            {
                case "tap": return Run(() => Tap(rest), Settle);
                case "type":
                    {
                        var (name, text) = Split(rest);
                        return Run(() => TypeInto(name, text), TypingPause);
                    }
                case "date":
                    {
                        var (name, text) = Split(rest);
                        return Run(() => SetDate(name, text), Settle);
                    }
                case "row": return Run(() => TapRow(int.Parse(rest)), Settle);
                case "toggle": return Run(() => Toggle(int.Parse(rest)), Settle);
                case "more": return Run(More, Settle);
                case "back": return Run(Back, Settle);
                case "": return Run(() => { }, Settle);
                default: return "unknown command: " + word + Environment.NewLine;
            }
        }

        static (string, string) Split(string text)
        {
            var parts = text.Split(' ', 2);
            return (parts[0], parts.Length > 1 ? parts[1] : "");
        }

        string Run(Action action, TimeSpan settle)
        {
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                loop.Post(_ =>
                {
                    try
                    {
                        action();
                    }
                    catch (HostException e)
                    {
                        Console.WriteLine("[host] " + e.Message);
                    }
                }, null);
                if (!loop.WaitQuiet(settle, Limit))
                    Console.WriteLine("[host] the app is still busy");
                string screen = null;
                loop.Send(_ => screen = Screen(), null);
                Console.Write(screen);
            }
            finally
            {
                Console.SetOut(realOut);
            }
            return output.ToString();
        }

        class HostException : Exception
        {
            public HostException(string message) : base(message) { }
        }

        // ---- the pages on screen, and their lifecycle ----

        Page Top()
        {
            var root = App.MainPage;
            return root.Navigation.ModalStack.LastOrDefault() ?? root;
        }

        /// <summary>The chain of pages on screen, from the top modal page (or MainPage) down.</summary>
        List<Page> Chain()
        {
            var chain = new List<Page>();
            if (App?.MainPage == null)
                return chain;
            for (var page = Top(); page != null;)
            {
                chain.Add(page);
                if (page is MasterDetailPage flyout)
                    page = flyout.Detail;
                else if (page is NavigationPage navigation)
                    page = navigation.CurrentPage;
                else
                    page = null;
            }
            return chain;
        }

        void SyncLifecycle()
        {
            var now = Chain();
            foreach (var page in shown.AsEnumerable().Reverse().Where(p => !now.Contains(p)).ToList())
                page.SendDisappearing();
            var before = shown;
            shown = now;
            foreach (var page in now.Where(p => !before.Contains(p)).ToList())
            {
                // A renderer marks its page as drawn; alerts asked before that wait for it.
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            }
        }

        Page Current() => Chain().LastOrDefault();

        MasterDetailPage Menu() => Top() as MasterDetailPage;

        // ---- commands ----

        void Tap(string target)
        {
            var page = Current();
            var item = page.ToolbarItems.FirstOrDefault(t => t.Text == target || NameOf(t) == target);
            if (item != null)
            {
                ((IMenuItemController)item).Activate();
                return;
            }
            var tappable = Roots().SelectMany(Visible).Where(Tappable).ToList();
            var element = tappable.FirstOrDefault(e => NameOf(e) == target || TextOf(e) == target)
                ?? tappable.FirstOrDefault(e => TextOf(e).Contains(target));
            if (element is Button button)
            {
                // A tap on a disabled button is reported as a host error here, where on a phone
                // the tap does nothing.
                if (!button.IsEnabled)
                    throw new HostException("the button is disabled: " + target);
                button.SendClicked();
                return;
            }
            if (element is View view)
            {
                // Every tap recognizer on the view fires once, whatever number of taps it asks
                // for, where a phone fires it only after that many taps.
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                    tap.SendTapped(view);
                return;
            }
            throw new HostException("nothing to tap: " + target);
        }

        void TypeInto(string name, string text)
        {
            var element = Find(name);
            if (element is Entry entry)
                entry.Text = text;
            else if (element is AutoSuggestBox box)
                box.Text = text;
            else
                throw new HostException("no text box named " + name);
        }

        void SetDate(string name, string text)
        {
            if (!(Find(name) is BitDatePicker picker))
                throw new HostException("no date picker named " + name);
            var parts = text.Split('/').Select(int.Parse).ToArray();
            picker.SelectedDate = new LocalDate(parts[0], parts[1], parts[2], picker.CalendarSystem).ToDateTimeUnspecified();
        }

        ListView List() => Visible(Current()).OfType<ListView>().FirstOrDefault() ?? throw new HostException("no list on screen");

        void TapRow(int row)
        {
            var list = List();
            if (row < 1 || row > list.TemplatedItems.Count)
                throw new HostException("no row " + row);
            list.NotifyRowTapped(row - 1, list.TemplatedItems[row - 1]);
        }

        void Toggle(int row)
        {
            var list = List();
            if (row < 1 || row > list.TemplatedItems.Count)
                throw new HostException("no row " + row);
            var toggle = Visible(CellView(list.TemplatedItems[row - 1])).OfType<Switch>().FirstOrDefault() ?? throw new HostException("no switch in row " + row);
            toggle.IsToggled = !toggle.IsToggled;
        }

        void More()
        {
            var list = List();
            if (list.TemplatedItems.Count > 0)
                list.SendCellAppearing(list.TemplatedItems[list.TemplatedItems.Count - 1]);
        }

        void Back()
        {
            var top = Top();
            if (top.SendBackButtonPressed())
                return;
            // When the page does not handle back and no modal page is left, nothing happens,
            // unlike Android, whose back button then closes the app.
            if (top.Navigation.ModalStack.Count > 0 && top != App.MainPage)
                App.MainPage.Navigation.PopModalAsync();
        }

        // ---- the screen as text ----

        IEnumerable<Element> Roots()
        {
            yield return Current();
            if (Menu() != null)
                yield return Menu().Master;
        }

        Element Find(string name) =>
            Roots().SelectMany(Visible).FirstOrDefault(e => NameOf(e) == name) ?? throw new HostException("nothing named " + name);

        static IEnumerable<Element> Children(Element element) =>
            element is ListView ? Enumerable.Empty<Element>() : ((IElementController)element).LogicalChildren;

        /// <summary>The element and everything under it that is visible.</summary>
        static IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            foreach (var child in Children(element).ToList())
                foreach (var e in Visible(child))
                    yield return e;
        }

        static bool Tappable(Element e) => e is Button || e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        static string TextOf(Element e)
        {
            if (e is Button button)
                return button.Text ?? "";
            return string.Join(" ", Visible(e).OfType<Label>().Select(l => l.Text).Where(t => !string.IsNullOrEmpty(t)));
        }

        /// <summary>The x:Name of an element: the field of its page that holds it.</summary>
        static string NameOf(Element element)
        {
            for (var parent = element.Parent; parent != null; parent = parent.Parent)
            {
                if (!(parent is Page page))
                    continue;
                var field = page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                    .FirstOrDefault(f => typeof(object).IsAssignableFrom(f.FieldType) && ReferenceEquals(f.GetValue(page), element));
                if (field != null)
                    return field.Name;
            }
            return null;
        }

        static string Named(Element e) => NameOf(e) is string name ? " " + name : "";

        static View CellView(Cell cell) => (cell as ViewCell)?.View;

        string Screen()
        {
            var text = new StringBuilder();
            var page = Current();
            if (page == null)
                return "";
            text.AppendLine("== " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : " " + page.Title));
            foreach (var item in page.ToolbarItems)
                text.AppendLine("[toolbar" + Named(item) + "] " + item.Text);
            Describe(page, text);
            var menu = Menu();
            if (menu != null && page != menu.Master)
            {
                text.AppendLine("-- menu --");
                Describe(menu.Master, text);
            }
            if (Acr.UserDialogs.UserDialogs.Instance.Loading != null)
                text.AppendLine("[loading] " + Acr.UserDialogs.UserDialogs.Instance.Loading);
            return text.ToString();
        }

        static void Describe(Element root, StringBuilder text)
        {
            var skip = new HashSet<Element>();
            foreach (var e in Visible(root))
            {
                if (skip.Contains(e))
                    continue;
                var line = Line(e);
                if (line == null)
                    continue;
                text.AppendLine(line);
                if (Tappable(e) || e is ListView)
                    foreach (var inner in Visible(e))
                        skip.Add(inner);
            }
        }

        static string Line(Element e)
        {
            switch (e)
            {
                case Button button:
                    return "[button" + Named(e) + "] " + button.Text + (button.IsEnabled ? "" : " (disabled)");
                case View view when Tappable(view):
                    return "[tap" + Named(e) + "] " + TextOf(view);
                case Label label:
                    return string.IsNullOrEmpty(label.Text) ? null : label.Text;
                case Entry entry:
                    return "[entry" + Named(e) + "] " + entry.Text + (string.IsNullOrEmpty(entry.Placeholder) ? "" : " (" + entry.Placeholder + ")");
                case BitDatePicker picker:
                    return "[date" + Named(e) + "] " + (picker.SelectedDate is DateTime day ? LocalDate.FromDateTime(day, picker.CalendarSystem).ToString("yyyy/MM/dd", null) : picker.Text);
                case AutoSuggestBox box:
                    return "[suggest" + Named(e) + "] " + box.Text + " {" + string.Join(", ", (box.ItemsSource ?? new List<string>()).Cast<object>()) + "}";
                case Switch toggle:
                    return "[switch" + Named(e) + "] " + (toggle.IsToggled ? "on" : "off");
                case ProgressBar progress:
                    return "[progress" + Named(e) + "] " + Math.Round(progress.Progress * 100) + "%";
                case ListView list:
                    var rows = new StringBuilder();
                    for (int i = 0; i < list.TemplatedItems.Count; i++)
                    {
                        var view = CellView(list.TemplatedItems[i]);
                        var cells = view == null ? new List<string>() : Visible(view).Select(c => c is Switch s ? "[switch] " + (s.IsToggled ? "on" : "off") : (c as Label)?.Text).Where(t => !string.IsNullOrEmpty(t)).ToList();
                        rows.AppendLine("row " + (i + 1) + ": " + string.Join(" | ", cells));
                    }
                    return "[list" + Named(e) + "] " + list.TemplatedItems.Count + " rows" + Environment.NewLine + rows.ToString().TrimEnd();
                default:
                    return null;
            }
        }
    }
}
