// Stands in for the phone: Xamarin.Forms' Android renderers and screen, as text. It shows the current pages
// (platform-enabled, Appearing sent), answers focus requests, shows alerts and action sheets, and runs commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Metrics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public class Phone
    {
        static readonly object gate = new object();
        static UiThread ui;
        static int httpActive;
        static MeterListener meters;
        static readonly List<string> events = new List<string>();
        static readonly List<object> dialogs = new List<object>();
        static readonly List<Page> shown = new List<Page>();
        static readonly ConditionalWeakTable<BindableObject, object> hooked = new ConditionalWeakTable<BindableObject, object>();
        static VisualElement focused;
        static int abandoned;

        public Phone()
        {
            lock (gate)
            {
                if (ui != null) return;
                ui = new UiThread { Idle = Render, Crash = e => { Console.Error.WriteLine(e); Event("CRASH " + e.GetType().Name + ": " + e.Message); } };
                Console.SetOut(new CaptureWriter(Console.Error));
                GC.KeepAlive(typeof(quateVio.App).Assembly);
                meters = new MeterListener
                {
                    InstrumentPublished = (i, l) => { if (i.Meter.Name == "System.Net.Http" && i.Name == "http.client.active_requests") l.EnableMeasurementEvents(i); }
                };
                meters.SetMeasurementEventCallback<long>((i, v, t, s) => Interlocked.Add(ref httpActive, (int)v));
                meters.Start();
                ui.Send(() =>
                {
                    Device.PlatformServices = new AndroidServices(ui);
                    Device.Info = new PhoneInfo();
                    Device.SetIdiom(TargetIdiom.Phone);
                    DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                    MessagingCenter.Subscribe<Page, AlertArguments>(gate, Page.AlertSignalName, (p, a) => { lock (dialogs) dialogs.Add(a); });
                    MessagingCenter.Subscribe<Page, ActionSheetArguments>(gate, Page.ActionSheetSignalName, (p, a) => { lock (dialogs) dialogs.Add(a); });
                });
            }
        }

        internal static void Event(string line) { lock (events) events.Add(line); }

        public void Start()
        {
            ui.Send(() =>
            {
                lock (dialogs) dialogs.Clear();
                lock (events) events.Clear();
                shown.Clear();
                focused = null;
                abandoned = 0;
                foreach (var folder in new[] { Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolder.MyDocuments })
                    Directory.CreateDirectory(Environment.GetFolderPath(folder, Environment.SpecialFolderOption.DoNotVerify));
                ui.Context = new UiContext(ui);
                SynchronizationContext.SetSynchronizationContext(ui.Context);
                var app = new quateVio.App();
                app.DescendantAdded += (s, e) => Hook(e.Element);
                app.SendStart();
            });
            WaitIdle();
        }

        public string Screen()
        {
            string screen = null;
            ui.Send(() => screen = Draw());
            return screen;
        }

        public string Run(string command)
        {
            var words = command.Trim().Split(' ', 2);
            if (words[0] == "quit") return "";
            try { ui.Send(() => Do(words[0], words.Length > 1 ? words[1] : "")); }
            catch (Exception e) { ui.Crash(e); }
            WaitIdle();
            var screen = Screen();
            lock (events)
            {
                screen += string.Concat(events.Select(e => "\n" + e));
                events.Clear();
            }
            return screen;
        }

        // Runs until the UI queue, HTTP requests and thread pool are quiet and every async void handler has
        // finished or waits on an alert (one handler per waiting alert); gives up on handlers that wait on
        // anything else once neither the UI queue nor HTTP has moved for 10 s.
        static void WaitIdle()
        {
            var clock = Stopwatch.StartNew();
            var lastActive = TimeSpan.Zero;
            long work = ThreadPool.CompletedWorkItemCount;
            int quiet = 0;
            while (clock.Elapsed < TimeSpan.FromMinutes(2))
            {
                Thread.Sleep(quiet == 0 ? 2 : 10);
                long done = ThreadPool.CompletedWorkItemCount;
                bool active = ui.Busy || Volatile.Read(ref httpActive) > 0;
                bool busy = active || ThreadPool.PendingWorkItemCount > 0 || done != work;
                work = done;
                if (active) lastActive = clock.Elapsed;
                int running, ops = Volatile.Read(ref ui.Context.Operations);
                if (ops < abandoned) abandoned = ops;
                lock (dialogs) running = Math.Max(0, ops - dialogs.Count - abandoned);
                if (running > 0 && !busy && clock.Elapsed - lastActive > TimeSpan.FromSeconds(10))
                {
                    Event("STILL RUNNING " + running + " handler(s) waiting on something");
                    abandoned += running;
                    return;
                }
                if (busy || running > 0) quiet = 0;
                else if (++quiet >= 3) return;
            }
        }

        // The renderers' pass after the queue drains: pages that became current get enabled and Appearing.
        static void Render()
        {
            var chain = Chain();
            foreach (var page in shown.Where(p => !chain.Contains(p)).Reverse().ToList())
            {
                shown.Remove(page);
                page.SendDisappearing();
            }
            foreach (var page in chain)
            {
                page.IsPlatformEnabled = true;
                foreach (var e in All(page)) Hook(e);
                if (shown.Contains(page)) continue;
                shown.Add(page);
                page.SendAppearing();
            }
        }

        static List<Page> Chain()
        {
            var chain = new List<Page>();
            var page = Application.Current?.MainPage;
            if (page == null) return chain;
            var modals = page.Navigation.ModalStack;
            if (modals.Count > 0) page = modals[modals.Count - 1];
            for (; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
                chain.Add(page);
            return chain;
        }

        static IEnumerable<Element> Children(Element e)
        {
            var list = new List<Element>();
            if (e is Page page && NavigationPage.GetTitleView(page) is View title) list.Add(title);
            list.AddRange(e.LogicalChildren.Where(c => !(c is Page) && !list.Contains(c)));
            return list;
        }

        // The element and its descendants, invisible ones too, not entering other pages or list rows.
        static IEnumerable<Element> All(Element e) => new[] { e }.Concat(Children(e).SelectMany(All));

        static void Hook(Element e)
        {
            if (!(e is VisualElement v) || hooked.TryGetValue(v, out _)) return;
            hooked.Add(v, null);
            v.FocusChangeRequested += (s, a) =>
            {
                if (a.Focus && focused != null && focused != v) SetFocus(focused, false);
                SetFocus(v, a.Focus);
                a.Result = true;
            };
        }

        static void SetFocus(VisualElement v, bool focus)
        {
            focused = focus ? v : focused == v ? null : focused;
            if (v.IsFocused != focus) v.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focus);
        }

        static bool Visible(Element e)
        {
            for (; e != null && !(e is Page); e = e.Parent)
                if (e is VisualElement v && !v.IsVisible) return false;
            return true;
        }

        static string Name(Element e) => string.IsNullOrEmpty(e.StyleId) ? "-" : e.StyleId;

        static Element Find(string name)
        {
            foreach (var page in Enumerable.Reverse(Chain()))
            {
                var found = All(page).Where(e => e.StyleId == name).OrderBy(e => Visible(e) ? 0 : 1).FirstOrDefault()
                    ?? page.FindByName(name) as Element;
                if (found != null) return found;
            }
            Event("NOT FOUND " + name);
            return null;
        }

        static Cell Row(string name, string index)
        {
            var list = Usable(Find(name)) as ListView;
            if (list == null) return null;
            var items = list.TemplatedItems;
            if (int.TryParse(index, out var i) && i >= 0 && i < items.Count) return Show(list, items[i]);
            Event("NOT FOUND " + name + "#" + index);
            return null;
        }

        // A list row as its renderer makes it: the ListView's own cell, hooked, Appearing sent once.
        static Cell Show(ListView list, Cell cell)
        {
            if (hooked.TryGetValue(cell, out _)) return cell;
            hooked.Add(cell, null);
            if (cell is ViewCell vc && vc.View != null) foreach (var e in All(vc.View)) Hook(e);
            cell.SendAppearing();
            list.SendCellAppearing(cell);
            return cell;
        }

        static List<ToolbarItem> Toolbar() => Chain().SelectMany(p => p.ToolbarItems).ToList();

        static void Do(string verb, string rest)
        {
            object dialog;
            lock (dialogs) dialog = dialogs.LastOrDefault();
            if (dialog != null && verb != "show" && verb != "answer")
            {
                // A dialog is modal: touches go nowhere, the back button cancels it.
                if (verb != "back") { Event("BLOCKED by the dialog: answer it first"); return; }
                lock (dialogs) dialogs.Remove(dialog);
                if (dialog is AlertArguments alert) alert.SetResult(false);
                else ((ActionSheetArguments)dialog).SetResult(null);
                return;
            }
            var args = rest.Split(' ', 2);
            int.TryParse(args.Length > 1 ? args[1].Split(' ')[0] : "", out var number);
            switch (verb)
            {
                case "show": break;
                case "tap": Tap(Find(rest)); break;
                case "toolbar":
                    var items = Toolbar();
                    if (int.TryParse(rest, out var t) && t >= 0 && t < items.Count) ((IMenuItemController)items[t]).Activate();
                    else Event("NOT FOUND toolbar#" + rest);
                    break;
                case "type":
                    var text = args.Length > 1 ? args[1] : "";
                    switch (Usable(Find(args[0])))
                    {
                        // The whole text is set in one assignment, so the input raises one
                        // TextChanged from the old text to the new; on a real device the renderer
                        // updates Text as each key is typed, giving a change per character. The
                        // field is also not focused first, so no Focused or Unfocused events come
                        // with the typing.
                        case InputView input: input.Text = text; break;
                        case Element e: Event("NOT INPUT " + args[0]); break;
                    }
                    break;
                case "focus":
                    if (Usable(Find(rest)) is VisualElement target) { Hook(target); target.Focus(); }
                    break;
                case "pick":
                    if (!(Usable(Find(args[0])) is Picker picker)) break;
                    if (number < 0 || number >= picker.Items.Count || args.Length < 2) Event("NOT FOUND " + rest);
                    else
                    {
                        picker.SelectedIndex = number;
                        if (picker.IsFocused) SetFocus(picker, false);
                    }
                    break;
                case "row":
                    if (Row(args[0], args.Length > 1 ? args[1] : "") is Cell row) ((ListView)row.Parent).NotifyRowTapped(number, row);
                    break;
                case "rowtap":
                    var parts = rest.Split(' ');
                    if (parts.Length < 3) { Event("NOT FOUND " + rest); break; }
                    if (Row(parts[0], parts[1]) is Cell cell)
                    {
                        var child = (NameScope.GetNameScope(cell)?.FindByName(parts[2]) as Element)
                            ?? (cell is ViewCell v && v.View != null ? All(v.View).FirstOrDefault(e => e.StyleId == parts[2]) : null);
                        if (child == null) Event("NOT FOUND " + parts[2]);
                        else Tap(child);
                    }
                    break;
                case "check":
                    if (Usable(Find(rest)) is RadioButton radio) radio.SetValueFromRenderer(RadioButton.IsCheckedProperty, true);
                    break;
                case "answer": Answer(rest); break;
                case "tab":
                    var tabs = Chain().OfType<TabbedPage>().LastOrDefault();
                    if (tabs != null && int.TryParse(rest, out var n) && n >= 0 && n < tabs.Children.Count) tabs.CurrentPage = tabs.Children[n];
                    else Event("NOT FOUND tab#" + rest);
                    break;
                case "back": Back(); break;
                default: Event("UNKNOWN COMMAND " + verb); break;
            }
        }

        // A user can touch only what is shown and enabled.
        static Element Usable(Element e)
        {
            if (e == null || Visible(e) && !(e is VisualElement v && !v.IsEnabled)) return e;
            Event("CANNOT USE " + Name(e) + " (hidden or disabled)");
            return null;
        }

        static void Tap(Element e)
        {
            switch (e = Usable(e))
            {
                case null: return;
                case Button button: button.SendClicked(); return;
                case ImageButton image: image.SendClicked(); return;
                case RadioButton radio: radio.SetValueFromRenderer(RadioButton.IsCheckedProperty, true); return;
            }
            for (var x = e; x != null && !(x is Page); x = x.Parent)
            {
                var tap = (x as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap == null) continue;
                tap.SendTapped((View)x);
                return;
            }
            Event("NOTHING TO TAP " + Name(e));
        }

        static void Answer(string text)
        {
            object dialog;
            lock (dialogs)
            {
                dialog = dialogs.LastOrDefault(d => Buttons(d).Contains(text));
                dialogs.Remove(dialog);
            }
            switch (dialog)
            {
                case AlertArguments alert: alert.SetResult(text == alert.Accept); break;
                case ActionSheetArguments sheet: sheet.SetResult(text); break;
                default: Event("NOT FOUND " + text); break;
            }
        }

        static string[] Buttons(object dialog) => (dialog is AlertArguments a ? new[] { a.Accept, a.Cancel }
            : dialog is ActionSheetArguments s ? s.Buttons.Concat(new[] { s.Destruction, s.Cancel }) : new string[0])
            .Where(b => b != null).ToArray();

        // The hardware back button, as the Android platform handles it.
        static void Back()
        {
            var main = Application.Current?.MainPage;
            if (main == null) return;
            var modals = main.Navigation.ModalStack;
            // When no page handles the back button, a real Android device finishes the app's
            // activity and leaves the app; this stub only records an EXIT event, and the pages,
            // their state and any later commands carry on as before.
            if (modals.Count > 0)
            {
                var top = modals[modals.Count - 1];
                if (!top.SendBackButtonPressed()) _ = top.Navigation.PopModalAsync();
            }
            else if (!main.SendBackButtonPressed()) Event("EXIT");
        }

        static string Draw()
        {
            var chain = Chain();
            var pages = chain.Where(p => !(p is NavigationPage)).ToList();
            if (pages.Count == 0) return "PAGE -";
            var lines = new List<string> { "PAGE " + pages[0].GetType().Name };
            if (pages[0] is TabbedPage tabbed)
            {
                if (pages.Count > 1) lines.Add("TAB " + pages[1].GetType().Name);
                lines.AddRange(tabbed.Children.Select((p, i) => "tab#" + i + " " + p.GetType().Name + ": " + p.Title));
            }
            if (!string.IsNullOrEmpty(pages[0].Title)) lines.Add("- Title: " + pages[0].Title);
            lines.AddRange(Toolbar().Select((t, i) => "toolbar#" + i + " ToolbarItem: " + (string.IsNullOrEmpty(t.Text) ? Source(t.IconImageSource) : t.Text)));
            var inner = chain[chain.Count - 1];
            if (inner != pages[0] && NavigationPage.GetTitleView(pages[0]) is View title) Walk(title, lines);
            Walk(inner, lines);
            lock (dialogs)
                lines.AddRange(dialogs.Select(d => (d is AlertArguments a ? "ALERT " + a.Title + ": " + a.Message : "SHEET " + ((ActionSheetArguments)d).Title + ":")
                    .Replace("\r", "").Replace("\n", " ") + " [" + string.Join("|", Buttons(d)) + "]"));
            return string.Join("\n", lines);
        }

        static void Walk(Element e, List<string> lines)
        {
            if (e is VisualElement v && !v.IsVisible) return;
            var text = Describe(e);
            if (text != null) lines.Add(Name(e) + " " + e.GetType().Name + ": " + text);
            // Every templated row is realized and sent Appearing as soon as the list is drawn,
            // since there is no screen size or scrolling here; a real Android ListView realizes
            // and raises ItemAppearing only for the rows that come on screen, and for others as
            // they are scrolled in.
            if (e is ListView list)
            {
                var items = list.TemplatedItems;
                for (int i = 0; i < items.Count; i++)
                    lines.Add(Name(list) + "#" + i + " " + string.Join(" | ", Texts(Show(list, items[i]))));
            }
            foreach (var child in Children(e)) Walk(child, lines);
        }

        static IEnumerable<string> Texts(Cell cell)
        {
            switch (cell)
            {
                case TextCell t: return new[] { t.Text, t.Detail }.Where(s => !string.IsNullOrEmpty(s));
                case ViewCell v when v.View != null:
                    var lines = new List<string>();
                    Walk(v.View, lines);
                    return lines.Select(l =>
                    {
                        var text = l.Substring(l.IndexOf(": ") + 2);
                        return l.StartsWith("- ") ? text : l.Substring(0, l.IndexOf(' ')) + "=" + text;
                    });
            }
            return new string[0];
        }

        static string Describe(Element e)
        {
            switch (e)
            {
                case Label l: var s = l.FormattedText?.ToString() ?? l.Text; return string.IsNullOrEmpty(s) ? null : s;
                case Button b: return b.Text ?? "";
                case ImageButton ib: return Source(ib.Source);
                case InputView input: return input.Text ?? "";
                case Picker p:
                    return p.Title + ": " + (p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "") + " [" + string.Join("|", p.Items) + "]";
                case RadioButton r: return (r.IsChecked ? "(x) " : "( ) ") + r.Content;
                case WebView w: return w.Source is UrlWebViewSource u ? u.Url : w.Source is HtmlWebViewSource h ? "html " + h.Html : "";
                case ActivityIndicator a: return a.IsRunning ? "running" : null;
                case Image i when e.StyleId != null || i.GestureRecognizers.Count > 0: return Source(i.Source);
            }
            return null;
        }

        static string Source(ImageSource s) => s is FileImageSource f ? f.File : s is UriImageSource u ? u.Uri?.ToString() : s == null ? "" : s.GetType().Name;

        // Lines the app prints (the Xamarin.Essentials stand-in's OPEN and SHARE) become events; the rest goes on.
        sealed class CaptureWriter : TextWriter
        {
            readonly TextWriter inner;
            readonly StringBuilder line = new StringBuilder();

            public CaptureWriter(TextWriter inner) { this.inner = inner; }

            public override Encoding Encoding => Encoding.UTF8;

            public override void Write(char c)
            {
                if (c != '\n') { line.Append(c); return; }
                var text = line.ToString().TrimEnd('\r');
                line.Clear();
                if (text.StartsWith("OPEN ") || text.StartsWith("SHARE ")) Event(text);
                else inner.WriteLine(text);
            }
        }
    }
}
