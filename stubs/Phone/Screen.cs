// Stands in for the phone's screen: the current page printed as text, one line per visible element, with the dialogs and what the device shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using Plugin.Segmented.Control;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs.Phone
{
    // One thing on the screen that a command can reach.
    public class Item
    {
        public string Kind, Name, Text, Placeholder, Beside, Line;
        public List<string> Texts = new List<string>();
        public Element Element;
        public ToolbarItem Tool;
        public ListView List;
        public int Group = -1, Row = -1;
        public int Depth;
    }

    public static class Screen
    {
        // The badge text the app put on a toolbar item (IToolbarItemBadgeService).
        public static readonly ConditionalWeakTable<ToolbarItem, string> Badges = new ConditionalWeakTable<ToolbarItem, string>();
        // Lines the app part draws for its own views: (kind, text, line), or null when the view is not one of them.
        public static readonly List<Func<Element, string[]>> Views = new List<Func<Element, string[]>>();
        static readonly FieldInfo ScopeValues = typeof(NameScope).GetField("_values", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly Dictionary<Type, FieldInfo[]> ElementFields = new Dictionary<Type, FieldInfo[]>();

        public static string Render()
        {
            var sb = new StringBuilder();
            var chain = PhonePlatform.Chain();
            var page = chain.LastOrDefault();
            sb.Append(page == null ? "(no page on the screen)\n" : $"== {page.GetType().Name}: {page.Title}{(page.IsBusy ? " (busy)" : "")} ==\n");
            foreach (var tabs in chain.OfType<MultiPage<Page>>())
                sb.Append("tabs: " + string.Join(" | ", tabs.Children.Select(c => c == tabs.CurrentPage ? $"[{TabTitle(c)}]" : TabTitle(c)))).Append('\n');
            var items = Walk();
            var tools = items.Where(i => i.Tool != null).ToList();
            if (tools.Count > 0)
                sb.Append("toolbar: " + string.Join(" ", tools.Select(t => $"[{t.Line}]"))).Append('\n');
            if (PhonePlatform.Status.Count > 0)
                sb.Append("status: " + string.Join(" | ", PhonePlatform.Status.Select(s => $"{s.Key} {s.Value}"))).Append('\n');
            // An x:Name is shown where it tells the element apart (cells made from one template repeat theirs).
            var unique = items.Where(i => i.Name != null).GroupBy(i => i.Name).Where(g => g.Count() == 1).Select(g => g.Key).ToHashSet();
            foreach (var item in items.Where(i => i.Tool == null))
                sb.Append(new string(' ', item.Depth * 2)).Append(unique.Contains(item.Name) && item.Line.IndexOf(':') is int at && at > 0
                    ? item.Line.Insert(at, " #" + item.Name) : item.Line).Append('\n');
            foreach (var dialog in PhonePlatform.Dialogs)
                if (dialog is AlertArguments a)
                    sb.Append(Dialog("alert", a.Title, a.Message, a.Accept, a.Cancel));
                else if (dialog is ActionSheetArguments s)
                    sb.Append(Dialog("action sheet", s.Title, null, s.Buttons.Concat(new[] { s.Destruction, s.Cancel }).ToArray()));
            var acr = UserDialogsImpl.Current;
            if (acr != null)
                sb.Append(Dialog(acr.Kind == "ActionSheet" ? "action sheet" : acr.Kind.ToLowerInvariant(), acr.Title, acr.Message, acr.Buttons.ToArray()));
            if (UserDialogsImpl.Loading != null)
                sb.Append($"! loading: {UserDialogsImpl.Loading}\n");
            lock (UserDialogsImpl.Toasts)
                foreach (var toast in UserDialogsImpl.Toasts)
                    sb.Append($"! toast: {toast}\n");
            lock (PhonePlatform.Notices)
                foreach (var notice in PhonePlatform.Notices)
                    sb.Append(notice).Append('\n');
            lock (MainThread.Errors)
                foreach (var error in MainThread.Errors)
                    sb.Append($"! error: {error.GetType().Name}: {error.Message}\n");
            return sb.ToString();
        }

        public static string TabTitle(Page tab)
            => !string.IsNullOrEmpty(tab.Title) ? tab.Title : (tab as NavigationPage)?.RootPage?.Title ?? FileOf(tab.IconImageSource);

        static string Dialog(string kind, string title, string message, params string[] buttons)
            => $"! {kind}{(string.IsNullOrEmpty(title) ? "" : $" \"{title}\"")}: {(string.IsNullOrEmpty(message) ? "" : message + " ")}"
               + string.Join(" ", buttons.Where(b => b != null).Select(b => $"[{b}]")) + "\n";

        // Everything visible on the current page, in order; visit sees every visible element on the way.
        public static List<Item> Walk(Action<Element> visit = null, bool names = true)
        {
            var w = new Walker { Visit = visit ?? (e => { }), Names = names };
            var chain = PhonePlatform.Chain();
            foreach (var page in chain)
            {
                w.Visit(page);
                foreach (var tool in page.ToolbarItems)
                {
                    var texts = new List<string> { tool.Text, FileOf(tool.IconImageSource) };
                    foreach (var view in tool.GetType().GetProperties().Where(p => typeof(View).IsAssignableFrom(p.PropertyType)).Select(p => p.GetValue(tool) as View))
                        if (view != null)
                            texts.AddRange(Walk(view).Select(i => i.Text));
                    texts = texts.Where(t => !string.IsNullOrEmpty(t)).ToList();
                    string line = texts.FirstOrDefault() + (Badges.TryGetValue(tool, out var badge) && !string.IsNullOrEmpty(badge) ? $" ({badge})" : "");
                    w.Items.Add(new Item { Kind = "tool", Tool = tool, Element = tool, Text = texts.FirstOrDefault(), Texts = texts, Line = line, Name = names ? NameOf(tool) : null });
                }
            }
            var leaf = chain.LastOrDefault();
            if (leaf != null)
            {
                var titleView = NavigationPage.GetTitleView(leaf);
                if (titleView != null)
                    w.Element(titleView, 0);
                foreach (var child in Children(leaf))
                    w.Element(child, 0);
            }
            return w.Items;
        }

        static List<Item> Walk(View view)
        {
            var w = new Walker { Visit = e => { } };
            w.Element(view, 0);
            return w.Items;
        }

        class Walker
        {
            public Action<Element> Visit;
            public bool Names = true;
            public List<Item> Items = new List<Item>();
            Item _last;

            Item Add(Element e, string kind, string text, string line, int depth, string placeholder = null)
            {
                var item = new Item { Element = e, Kind = kind, Text = text, Placeholder = placeholder, Depth = depth, Name = Names ? NameOf(e) : null };
                item.Texts.Add(text);
                if (kind != "label" && _last?.Kind == "label")
                    item.Beside = _last.Text;
                string off = e is VisualElement ve && !ve.IsEnabled ? " (disabled)" : "";
                item.Line = $"{kind}: {line}{off}";
                Items.Add(item);
                _last = item;
                return item;
            }

            public void Element(Element e, int depth)
            {
                // Only IsVisible and Opacity are checked here, so an element that is clipped,
                // sized to nothing or lies outside its parent's bounds is still listed, unlike a
                // phone's screen, which shows only what falls inside the visible area.
                if (e is VisualElement ve && (!ve.IsVisible || ve.Opacity <= 0) || e is Page)
                    return;
                Visit(e);
                foreach (var view in Views)
                    if (view(e) is string[] own)
                    {
                        Add(e, own[0], own[1], own[2], depth);
                        return;
                    }
                switch (e)
                {
                    case Label l:
                        string text = TextOf(l);
                        if (!string.IsNullOrEmpty(text))
                            Add(e, "label", text, text, depth);
                        break;
                    case Entry entry:
                        Add(e, "entry", entry.Text, Input(entry.Text, entry.Placeholder, entry.IsPassword), depth, entry.Placeholder);
                        break;
                    case Editor editor:
                        Add(e, "editor", editor.Text, Input(editor.Text, editor.Placeholder, false), depth, editor.Placeholder);
                        break;
                    case SearchBar search:
                        Add(e, "search", search.Text, Input(search.Text, search.Placeholder, false), depth, search.Placeholder);
                        break;
                    case Button button:
                        string b = button.Text ?? FileOf(button.ImageSource);
                        Add(e, "button", b, b, depth);
                        break;
                    case ImageButton ib:
                        Add(e, "button", FileOf(ib.Source), FileOf(ib.Source), depth);
                        break;
                    case Switch sw:
                        Add(e, "switch", null, sw.IsToggled ? "on" : "off", depth);
                        break;
                    case CheckBox cb:
                        Add(e, "checkbox", null, cb.IsChecked ? "[x]" : "[ ]", depth);
                        break;
                    case Picker picker:
                        string choice = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : null;
                        // The line lists every choice of the picker, unlike a phone, which shows
                        // only the selected item or the title until the picker is tapped and its
                        // choices open.
                        Add(e, "picker", choice, $"{choice ?? "(none)"}{(string.IsNullOrEmpty(picker.Title) ? "" : $" ({picker.Title})")} of {string.Join(", ", picker.Items)}", depth, picker.Title);
                        break;
                    case DatePicker date:
                        string d = date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                        Add(e, "date", d, d, depth);
                        break;
                    case TimePicker time:
                        Add(e, "time", time.Time.ToString(), time.Time.ToString(), depth);
                        break;
                    case Slider slider:
                        Add(e, "slider", null, $"{slider.Value:0.##} ({slider.Minimum:0.##}..{slider.Maximum:0.##})", depth);
                        break;
                    case Stepper stepper:
                        Add(e, "stepper", null, $"{stepper.Value:0.##}", depth);
                        break;
                    case ActivityIndicator busy:
                        if (busy.IsRunning)
                            Add(e, "busy", null, "(spinning)", depth);
                        break;
                    case ProgressBar progress:
                        Add(e, "progress", null, $"{progress.Progress:P0}", depth);
                        break;
                    case Image image:
                        Add(e, "image", FileOf(image.Source), FileOf(image.Source) ?? "(none)", depth);
                        break;
                    case WebView web:
                        var links = Links(web.Source);
                        // A web view is given as its address plus the text of each link found in
                        // its HTML, unlike a phone, which renders the page itself and runs its
                        // scripts.
                        var item = Add(e, "web", Address(web.Source), (Address(web.Source) ?? "(blank)") + string.Concat(links.Select(k => $" <{k.text}>")), depth);
                        item.Texts.AddRange(links.Select(k => k.text));
                        break;
                    case SegmentedControl seg:
                        var options = seg.Children?.Select(o => o.Text).ToList() ?? new List<string>();
                        var s = Add(e, "segments", null, string.Join(" | ", options.Select((o, i) => i == seg.SelectedSegment ? $"[{o}]" : o)), depth);
                        s.Texts.AddRange(options);
                        break;
                    case ListView list:
                        Rows(list, depth);
                        break;
                    case TableView table:
                        foreach (var section in table.Root)
                        {
                            if (!string.IsNullOrEmpty(section.Title))
                                Items.Add(_last = new Item { Kind = "section", Text = section.Title, Texts = { section.Title }, Line = "section: " + section.Title, Depth = depth });
                            foreach (var cell in section)
                                CellElements(cell, depth);
                        }
                        break;
                    default:
                        if (!Media(e, depth))
                            foreach (var child in Children(e))
                                Element(child, depth);
                        break;
                }
            }

            // A video player (LibVLCSharp's view: its MediaPlayer) or any view with a Source and a State, or an image-like view with a Source.
            bool Media(Element e, int depth)
            {
                var type = e.GetType();
                object player = type.GetProperty("MediaPlayer")?.GetValue(e);
                if (type.GetProperty("MediaPlayer") != null)
                {
                    string mrl = null, state = null;
                    try
                    {
                        var media = player?.GetType().GetProperty("Media")?.GetValue(player);
                        mrl = media?.GetType().GetProperty("Mrl")?.GetValue(media) as string;
                        state = player?.GetType().GetProperty("State")?.GetValue(player)?.ToString();
                    }
                    catch (Exception x) { state = "error: " + x.GetBaseException().Message; }
                    Add(e, "video", mrl, $"{mrl ?? "(no media)"} [{state ?? "no player"}]", depth);
                    return true;
                }
                var source = type.GetProperty("Source");
                if (source == null || !(e is View))
                    return false;
                var value = source.GetValue(e);
                var stateProp = type.GetProperty("State");
                if (stateProp != null)
                {
                    string where = Address(value);
                    Add(e, "video", where, $"{where ?? "(no source)"} [{stateProp.GetValue(e)}]", depth);
                }
                else if (value is ImageSource image)
                    Add(e, "image", FileOf(image), FileOf(image) ?? "(none)", depth);
                else
                    return false;
                return true;
            }

            void Rows(ListView list, int depth)
            {
                Add(list, "list", null, "", depth);
                int start = Items.Count;
                if (list.HeaderElement != null)
                    Element(list.HeaderElement, depth + 1);
                var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                int row = 0;
                if (list.IsGroupingEnabled)
                    for (int g = 0; g < items.Count; g++)
                    {
                        var group = items.GetGroup(g);
                        if (group.HeaderContent != null)
                            Row(list, group.HeaderContent, "group", g, -1, depth + 1);
                        for (int i = 0; i < group.Count; i++)
                            Row(list, group[i], $"row {row++}", g, i, depth + 1);
                    }
                else
                    for (int i = 0; i < items.Count; i++)
                        Row(list, items[i], $"row {row++}", -1, i, depth + 1);
                if (list.FooterElement != null)
                    Element(list.FooterElement, depth + 1);
                Items[start - 1].Line += $"{row} rows";
            }

            // A list row: its labels on one line, the other elements in it below.
            void Row(ListView list, Cell cell, string kind, int group, int index, int depth)
            {
                Visit(cell);
                var inner = new Walker { Visit = Visit, Names = Names };
                List<string> texts = new List<string>();
                switch (cell)
                {
                    case TextCell t: texts.Add(t.Text); texts.Add(t.Detail); break;
                    case SwitchCell sc: texts.Add(sc.Text); texts.Add(sc.On ? "on" : "off"); break;
                    case EntryCell ec: texts.Add(ec.Label); texts.Add(ec.Text); break;
                    case ViewCell vc when vc.View != null:
                        inner.Element(vc.View, depth + 1);
                        texts.AddRange(inner.Items.Where(i => i.Kind == "label").Select(i => i.Text));
                        if (texts.Count == 0)
                            texts.AddRange(inner.Items.Where(i => i.Kind == "image").Select(i => i.Text));
                        break;
                }
                texts = texts.Where(t => !string.IsNullOrEmpty(t)).ToList();
                var item = new Item { Element = cell, Kind = "row", List = list, Group = group, Row = index, Depth = depth, Text = string.Join(" | ", texts), Texts = texts };
                item.Line = $"{kind}: {item.Text}";
                Items.Add(item);
                Items.AddRange(inner.Items.Where(i => i.Kind != "label" && !(texts.Count > 0 && i.Kind == "image" && texts.Contains(i.Text))));
                _last = item;
            }

            // A table cell: a form field, shown element by element.
            void CellElements(Cell cell, int depth)
            {
                Visit(cell);
                switch (cell)
                {
                    case ViewCell vc when vc.View != null:
                        Element(vc.View, depth);
                        break;
                    case EntryCell ec:
                        var entry = Add(cell, "entry", ec.Text, Input(ec.Text, ec.Placeholder, false), depth, ec.Placeholder);
                        entry.Beside = ec.Label;
                        break;
                    case SwitchCell sc:
                        Add(cell, "switch", sc.Text, $"{sc.Text} {(sc.On ? "on" : "off")}", depth);
                        break;
                    case TextCell tc:
                        Add(cell, "cell", tc.Text, string.Join(" | ", new[] { tc.Text, tc.Detail }.Where(x => !string.IsNullOrEmpty(x))), depth);
                        break;
                }
            }
        }

        static string Input(string text, string placeholder, bool password)
        {
            string shown = password && !string.IsNullOrEmpty(text) ? new string('*', text.Length) : text;
            return $"\"{shown}\"" + (string.IsNullOrEmpty(placeholder) ? "" : $" ({placeholder})");
        }

        // The children in reading order (a grid's by row, then column).
        public static IEnumerable<Element> Children(Element e)
        {
            if (e is ContentPage cp)
                return cp.Content != null ? new Element[] { cp.Content } : new Element[0];
            var children = ((IElementController)e).LogicalChildren.Where(c => c is VisualElement && !(c is Page));
            // Grid children are put in order by their row and column numbers alone; row and column
            // spans and the sizes the layout gives them are not taken into account, unlike a
            // phone, where the layout decides where each child appears.
            if (e is Grid)
                children = children.OrderBy(c => Grid.GetRow(c)).ThenBy(c => Grid.GetColumn(c));
            return children.ToList();
        }

        public static string TextOf(VisualElement e) => e switch
        {
            Label l => l.Text ?? l.FormattedText?.ToString(),
            Button b => b.Text,
            Entry en => en.Text ?? en.Placeholder,
            Editor ed => ed.Text,
            SearchBar sb => sb.Text ?? sb.Placeholder,
            _ => null
        };

        public static string FileOf(ImageSource source) => source switch
        {
            FileImageSource f => f.File,
            UriImageSource u => u.Uri?.ToString(),
            FontImageSource font => font.Glyph,
            null => null,
            _ => "(" + source.GetType().Name.Replace("ImageSource", "").ToLowerInvariant() + " image)"
        };

        // The address a web view or video shows: a URL, "html", or a file.
        public static string Address(object source)
        {
            switch (source)
            {
                case null: return null;
                case UrlWebViewSource u: return u.Url;
                case HtmlWebViewSource _: return "html";
                case string s: return s;
                case Uri uri: return uri.ToString();
            }
            foreach (var name in new[] { "Uri", "Url", "File", "Path", "Mrl" })
                if (source.GetType().GetProperty(name)?.GetValue(source) is object v)
                    return v.ToString();
            return source.ToString();
        }

        // The links in a web view's HTML, which a tap can follow.
        public static List<(string text, string href)> Links(WebViewSource source)
        {
            if (!(source is HtmlWebViewSource html) || html.Html == null)
                return new List<(string, string)>();
            return Regex.Matches(html.Html, "<a\\s[^>]*href\\s*=\\s*[\"']([^\"']*)[\"'][^>]*>(.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline)
                .Select(m => (Regex.Replace(m.Groups[2].Value, "<[^>]+>", "").Trim(), m.Groups[1].Value)).ToList();
        }

        // The x:Name of an element: from the XAML name scope, the StyleId, or a field of a page or view that holds it.
        public static string NameOf(Element e)
        {
            for (Element a = e; a != null; a = a.Parent)
                if (NameScope.GetNameScope(a) is NameScope scope && ScopeValues?.GetValue(scope) is IDictionary values && values.Contains(e))
                    return (string)values[e];
            if (!string.IsNullOrEmpty(e.StyleId))
                return e.StyleId;
            for (Element a = e.Parent; a != null; a = a.Parent)
                foreach (var field in FieldsOf(a.GetType()))
                    if (ReferenceEquals(field.GetValue(a), e))
                        return field.Name;
            return null;
        }

        static FieldInfo[] FieldsOf(Type type)
        {
            lock (ElementFields)
            {
                if (!ElementFields.TryGetValue(type, out var fields))
                {
                    var list = new List<FieldInfo>();
                    for (var t = type; t != null && t.Assembly != typeof(Element).Assembly; t = t.BaseType)
                        list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .Where(f => typeof(Element).IsAssignableFrom(f.FieldType) && !f.Name.Contains('<')));
                    ElementFields[type] = fields = list.ToArray();
                }
                return fields;
            }
        }
    }
}
