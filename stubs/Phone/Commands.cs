// Stands in for the user's finger: the typed commands (type, enter, tap, row, pull, pick, segment, date, slide, draw, answer, back, tab, sleep, resume, push, wait, show, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Acr.UserDialogs;
using Plugin.Segmented.Control;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs.Phone
{
    public class CommandException : Exception
    {
        public CommandException(string message) : base(message) { }
    }

    public static class Commands
    {
        // Commands the app part adds (push, draw), each given the rest of the line.
        public static readonly Dictionary<string, Action<string>> Verbs = new Dictionary<string, Action<string>>();
        // What quitting does besides stopping the loop (the app goes to sleep, its properties are saved).
        public static Action OnQuit;

        // Runs one command line, then the phone until idle; returns the screen.
        public static string Run(string line)
        {
            lock (PhonePlatform.Notices) PhonePlatform.Notices.Clear();
            lock (MainThread.Errors) MainThread.Errors.Clear();
            lock (UserDialogsImpl.Toasts) UserDialogsImpl.Toasts.Clear();
            using (MainThread.Enter())
            {
                try { Execute(line.Trim()); }
                catch (CommandException e) { PhonePlatform.Show("? " + e.Message); }
                catch (Exception e) { MainThread.Fail(e); }
            }
            PhonePlatform.RunUntilIdle();
            return Screen.Render();
        }

        // Reads commands until quit or the end of the input, printing the screen after each.
        public static void Loop(TextReader input, TextWriter output)
        {
            string line;
            while (!PhonePlatform.QuitRequested && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                output.WriteLine("> " + line);
                output.WriteLine(Run(line));
                output.Flush();
            }
            if (!PhonePlatform.QuitRequested)
                Run("quit");
        }

        static void Execute(string line)
        {
            string verb = Word(ref line).ToLowerInvariant();
            switch (verb)
            {
                case "type":
                    Type(Find(Word(ref line), IsInput, "text field"), Unquote(line));
                    break;
                case "enter":
                    Enter(line.Length > 0 ? Find(Word(ref line), IsInput, "text field").Element : PhonePlatform.Focused);
                    break;
                case "tap":
                    Tap(Find(Word(ref line), CanTap, "tappable element"), line);
                    break;
                case "row":
                    RowCommand(line);
                    break;
                case "pull":
                    var list = (ListView)Find(Word(ref line), i => i.Kind == "list", "list").Element;
                    // Pulling a list whose pull-to-refresh is off does nothing on a phone; here
                    // the command fails with a message instead.
                    if (!list.IsPullToRefreshEnabled)
                        throw new CommandException("the list does not refresh by pulling");
                    ((IListViewController)list).SendRefreshing();
                    break;
                case "pick":
                    Pick(Find(Word(ref line), i => i.Element is Picker, "picker"), Unquote(line));
                    break;
                case "segment":
                    Segment(Find(Word(ref line), i => i.Element is SegmentedControl, "segmented control"), Unquote(line));
                    break;
                case "date":
                    var picker = (DatePicker)Find(Word(ref line), i => i.Element is DatePicker, "date picker").Element;
                    if (!DateTime.TryParseExact(Unquote(line), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                        throw new CommandException("the date is yyyy-MM-dd");
                    PhonePlatform.Focus(picker);
                    // The date is assigned in one step and no date dialog is shown, unlike the
                    // platform date picker, which opens one when tapped.
                    picker.Date = date;
                    PhonePlatform.Focus(null);
                    break;
                case "slide":
                    var slider = Find(Word(ref line), i => i.Element is Slider || i.Element is Stepper, "slider").Element;
                    if (!double.TryParse(Unquote(line), NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                        throw new CommandException("slide <target> <number>");
                    // The value jumps to the number in one assignment, while a finger dragging a
                    // slider passes through the values in between.
                    if (slider is Slider s) s.Value = value; else ((Stepper)slider).Value = value;
                    break;
                case "answer":
                    Answer(Unquote(line));
                    break;
                case "back":
                    if (!Dismiss())
                        PhonePlatform.Back();
                    break;
                case "tab":
                    Tab(Unquote(line));
                    break;
                case "sleep":
                    Application.Current.SendSleep();
                    break;
                case "resume":
                    Application.Current.SendResume();
                    break;
                case "wait":
                    if (!double.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
                        throw new CommandException("wait <seconds>");
                    PhonePlatform.Wait(TimeSpan.FromSeconds(seconds));
                    break;
                case "show":
                    break;
                case "quit":
                    OnQuit?.Invoke();
                    PhonePlatform.QuitRequested = true;
                    break;
                default:
                    if (!Verbs.TryGetValue(verb, out var action))
                        throw new CommandException($"unknown command \"{verb}\" (type, enter, tap, row, pull, pick, segment, date, slide, draw, answer, back, tab, sleep, resume, push, wait, show, quit)");
                    action(line);
                    break;
            }
        }

        // The first word of the line (or a quoted phrase); the line keeps the rest.
        public static string Word(ref string line)
        {
            line = line.TrimStart();
            if (line.Length == 0)
                throw new CommandException("a target is missing");
            int end;
            string word;
            if (line[0] == '"' && (end = line.IndexOf('"', 1)) > 0)
            {
                word = line.Substring(1, end - 1);
                line = line.Substring(end + 1).Trim();
                return word;
            }
            end = line.IndexOf(' ');
            word = end < 0 ? line : line.Substring(0, end);
            line = end < 0 ? "" : line.Substring(end + 1).Trim();
            return word;
        }

        static string Unquote(string text)
        {
            text = text.Trim();
            return text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;
        }

        static string Norm(string s) => string.IsNullOrWhiteSpace(s) ? null : s.Trim().TrimEnd(':', '*').Trim().ToLowerInvariant();

        // The element a target names: by x:Name, visible text, placeholder, the label beside it, then by part of a text.
        public static Item Find(string target, Func<Item, bool> accept, string what)
        {
            var items = Screen.Walk();
            string t = Norm(target);
            var levels = new Func<Item, bool>[]
            {
                i => Norm(i.Name) == t,
                i => i.Texts.Any(x => Norm(x) == t),
                i => Norm(i.Placeholder) == t,
                i => Norm(i.Beside) == t,
                i => i.Texts.Append(i.Placeholder).Append(i.Beside).Any(x => Norm(x)?.Contains(t) == true),
            };
            foreach (var level in levels)
            {
                var hit = items.FirstOrDefault(i => level(i) && accept(i));
                if (hit != null)
                    return hit;
            }
            throw new CommandException($"no {what} \"{target}\" on the screen");
        }

        static bool IsInput(Item i) => i.Element is Entry || i.Element is Editor || i.Element is SearchBar || i.Element is EntryCell;

        static bool CanTap(Item i) => i.Tool != null || i.Kind == "row" || i.Kind == "group" || i.Kind == "web" || Tappable(i.Element) != null;

        // The element a finger on e reaches: e or the nearest ancestor that reacts to a tap.
        static Element Tappable(Element e)
        {
            for (; e != null && !(e is Page); e = e.Parent)
                if (e is Button || e is ImageButton || e is Switch || e is CheckBox || e is InputView || e is SearchBar
                    || e is Picker || e is DatePicker || e is TimePicker || e is SegmentedControl || e is SwitchCell
                    || e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()
                    || e is Cell && e.Parent is ListView)
                    return e;
            return null;
        }

        static void Type(Item item, string text)
        {
            if (item.Element is EntryCell cell)
            {
                // An EntryCell takes the whole text in one assignment, with no focus and none of
                // the per-key changes a keyboard would send, unlike the other text fields, which
                // are typed key by key below.
                cell.Text = text;
                return;
            }
            var input = (VisualElement)item.Element;
            // A disabled field cannot be focused on a phone, so typing into it there does nothing;
            // here the command fails with a message instead.
            if (!input.IsEnabled)
                throw new CommandException($"\"{item.Name ?? item.Text}\" is disabled");
            PhonePlatform.Focus(input);
            // Key by key, as a keyboard does: the app may reformat the text after each one.
            SetText(input, "");
            foreach (char c in text)
            {
                if (input is InputView iv && iv.MaxLength >= 0 && (GetText(input)?.Length ?? 0) >= iv.MaxLength)
                    break;
                SetText(input, (GetText(input) ?? "") + c);
                MainThread.RunPending();
            }
        }

        static string GetText(VisualElement e) => e is InputView iv ? iv.Text : ((SearchBar)e).Text;

        static void SetText(VisualElement e, string text)
        {
            if (e is InputView iv) iv.Text = text; else ((SearchBar)e).Text = text;
        }

        static void Enter(Element e)
        {
            switch (e)
            {
                case Entry entry: entry.SendCompleted(); break;
                case Editor editor: editor.SendCompleted(); break;
                case SearchBar search: ((ISearchBarController)search).OnSearchButtonPressed(); break;
                case EntryCell cell: cell.SendCompleted(); break;
                default: throw new CommandException("no text field to press Return on");
            }
        }

        static void Tap(Item item, string rest)
        {
            if (item.Tool != null)
            {
                if (!item.Tool.IsEnabled)
                    throw new CommandException($"\"{item.Text}\" is disabled");
                ((IMenuItemController)item.Tool).Activate();
                return;
            }
            if (item.Kind == "row" || item.Kind == "group")
            {
                TapRow(item);
                return;
            }
            if (item.Element is WebView web)
            {
                var link = Screen.Links(web.Source).FirstOrDefault(l => item.Texts.Contains(l.text));
                if (link.href != null)
                    PhonePlatform.Navigate(web, link.href);
                return;
            }
            var target = Tappable(item.Element);
            // A tap on a disabled control does nothing on a phone; here the command fails with a
            // message instead.
            if (target is VisualElement ve && !ve.IsEnabled)
                throw new CommandException($"\"{item.Name ?? item.Text}\" is disabled");
            switch (target)
            {
                case Button b: b.SendClicked(); break;
                case ImageButton ib: ib.SendClicked(); break;
                case Switch sw: sw.IsToggled = !sw.IsToggled; break;
                case CheckBox cb: cb.IsChecked = !cb.IsChecked; break;
                case SwitchCell sc: sc.On = !sc.On; break;
                case Cell cell: TapRow(Screen.Walk().First(i => i.Element == cell)); break;
                case View v when v.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    foreach (var g in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        g.SendTapped(v);
                    break;
                case VisualElement input: PhonePlatform.Focus(input); break;
            }
        }

        // A row tap: the gesture on the cell's view if it has one, else the list's ItemTapped / ItemSelected.
        static void TapRow(Item item)
        {
            var cell = (Cell)item.Element;
            if (!cell.IsEnabled || !item.List.IsEnabled)
                throw new CommandException("the row is disabled");
            if (cell is ViewCell vc && vc.View != null && vc.View.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer g)
                g.SendTapped(vc.View);
            else if (item.Kind == "group")
            {
                var inner = Screen.Walk().FirstOrDefault(i => i.Element != null && i.Element != cell && IsInside(i.Element, cell) && Tappable(i.Element) != null);
                if (inner != null) Tap(inner, "");
            }
            else if (item.Group >= 0)
                item.List.NotifyRowTapped(item.Group, item.Row, cell);
            else
                item.List.NotifyRowTapped(item.Row, cell);
        }

        static bool IsInside(Element e, Element ancestor)
        {
            for (; e != null; e = e.Parent)
                if (e == ancestor)
                    return true;
            return false;
        }

        // row <list> <index>, or row <index> when the screen has one list.
        static void RowCommand(string line)
        {
            var items = Screen.Walk();
            string first = Word(ref line);
            Item list;
            string index = line;
            if (line.Length == 0)
            {
                index = first;
                list = items.FirstOrDefault(i => i.Kind == "list") ?? throw new CommandException("no list on the screen");
            }
            else
                list = Find(first, i => i.Kind == "list", "list");
            if (!int.TryParse(index.Trim(), out int n))
                throw new CommandException("row <list> <index>");
            var row = items.Where(i => i.Kind == "row" && i.List == list.Element).ElementAtOrDefault(n)
                ?? throw new CommandException($"the list has no row {n}");
            TapRow(row);
        }

        static void Pick(Item item, string option)
        {
            var picker = (Picker)item.Element;
            var items = picker.Items.ToList();
            int index = items.FindIndex(o => string.Equals(o?.Trim(), option, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                index = items.FindIndex(o => o?.IndexOf(option, StringComparison.OrdinalIgnoreCase) >= 0);
            if (index < 0)
                throw new CommandException($"no option \"{option}\"; the options are: {string.Join(", ", items)}");
            PhonePlatform.Focus(picker);
            // The option is selected in one step and no option list is shown, unlike the platform
            // picker, which opens its list when tapped.
            picker.SelectedIndex = index;
            PhonePlatform.Focus(null);
        }

        static void Segment(Item item, string option)
        {
            var control = (SegmentedControl)item.Element;
            var options = control.Children.Select(o => o.Text).ToList();
            if (!int.TryParse(option, out int index))
                index = options.FindIndex(o => string.Equals(o, option, StringComparison.OrdinalIgnoreCase));
            if (index < 0 || index >= options.Count)
                throw new CommandException($"no segment \"{option}\"; the segments are: {string.Join(", ", options)}");
            control.SelectedSegment = index;
        }

        // answer <button>: the newest Forms dialog that has the button, else Acr.UserDialogs' dialog.
        static void Answer(string button)
        {
            var dialog = PhonePlatform.Dialogs.LastOrDefault();
            var acr = UserDialogsImpl.Current;
            bool Is(string b) => b != null && (string.Equals(b, button, StringComparison.OrdinalIgnoreCase) || button.Length == 0);
            if (dialog is AlertArguments a && (Is(a.Accept) || Is(a.Cancel)))
            {
                PhonePlatform.Dialogs.Remove(a);
                a.SetResult(Is(a.Accept) && !(button.Length == 0 && a.Cancel != null));
            }
            else if (dialog is ActionSheetArguments s && s.Buttons.Append(s.Destruction).Append(s.Cancel).FirstOrDefault(Is) is string choice)
            {
                PhonePlatform.Dialogs.Remove(s);
                s.SetResult(choice);
            }
            else if (acr != null)
            {
                try { acr.Answer(button.Length == 0 && acr.Buttons.Count == 1 ? acr.Buttons[0] : button); }
                catch (ArgumentException e) { throw new CommandException(e.Message); }
            }
            else
                throw new CommandException(dialog == null ? "no dialog on the screen" : $"the dialog has no button \"{button}\"");
        }

        // The back button closes the dialog on top, as Android's does; false when there is none.
        static bool Dismiss()
        {
            var dialog = PhonePlatform.Dialogs.LastOrDefault();
            if (dialog != null)
            {
                PhonePlatform.Dialogs.Remove(dialog);
                if (dialog is AlertArguments a) a.SetResult(false);
                else ((ActionSheetArguments)dialog).SetResult(((ActionSheetArguments)dialog).Cancel);
                return true;
            }
            var acr = UserDialogsImpl.Current;
            if (acr == null || acr.Kind == "ActionSheet" && !acr.Buttons.Any(b => b.Equals("cancel", StringComparison.OrdinalIgnoreCase)))
                return false;
            acr.Answer(acr.Kind == "Confirm" ? acr.Buttons[1] : acr.Kind == "Alert" ? acr.Buttons[0] : "cancel");
            return true;
        }

        static void Tab(string which)
        {
            var tabs = PhonePlatform.Chain().OfType<MultiPage<Page>>().LastOrDefault() ?? throw new CommandException("no tabs on the screen");
            var pages = tabs.Children.ToList();
            var page = int.TryParse(which, out int n) ? pages.ElementAtOrDefault(n)
                : pages.FirstOrDefault(p => string.Equals(Screen.TabTitle(p), which, StringComparison.OrdinalIgnoreCase))
                  ?? pages.FirstOrDefault(p => Screen.TabTitle(p)?.IndexOf(which, StringComparison.OrdinalIgnoreCase) >= 0);
            tabs.CurrentPage = page ?? throw new CommandException($"no tab \"{which}\"; the tabs are: {string.Join(", ", pages.Select(Screen.TabTitle))}");
        }
    }
}
