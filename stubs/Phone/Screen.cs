// Stands in for Xamarin.Forms' renderers: shows pages (IsPlatformEnabled, Appearing/Disappearing as
// navigation happens), builds list rows from their templates, loads WebViews, and writes what is on
// screen as text: "== <Title> (<PageClass>)", then one "<Kind> [<x:Name>] <text>" line per visible element.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Phone
{
    /// <summary>Something on screen a command can reach: tapped by any of its keys (x:Name or shown text).</summary>
    sealed class Target
    {
        public List<string> Keys = new List<string>();
        public Action Tap;
    }

    /// <summary>One look at the screen: its lines, what can be tapped, and the named elements.</summary>
    sealed class Frame
    {
        public readonly List<string> Lines = new List<string>();
        public readonly List<Target> Targets = new List<Target>();
        public readonly Dictionary<string, Element> Named = new Dictionary<string, Element>();
        public string Text => string.Join("\n", Lines);
    }

    static class Screen
    {
        static List<Page> shown = new List<Page>();

        /// <summary>The page on top: the last modal page, else the app's MainPage.</summary>
        public static Page Root(Application app)
        {
            var modals = app.MainPage.Navigation.ModalStack;
            return modals.Count > 0 ? modals[modals.Count - 1] : app.MainPage;
        }

        /// <summary>The pages from the root to the one whose content is on screen (the drawer's when it is open).</summary>
        public static List<Page> Path(Page page)
        {
            var path = new List<Page>();
            // With the drawer open, only the Flyout's branch is followed and written, though on a
            // device the Detail stays partly visible behind the drawer.
            for (; page != null; page = page is FlyoutPage f ? (f.IsPresented ? f.Flyout : f.Detail) : (page as IPageContainer<Page>)?.CurrentPage)
                path.Add(page);
            return path;
        }

        static void AddShown(Page page, List<Page> into)
        {
            if (page == null) return;
            into.Add(page);
            if (page is FlyoutPage f)
            {
                if (f.IsPresented) AddShown(f.Flyout, into);
                AddShown(f.Detail, into);
            }
            else AddShown((page as IPageContainer<Page>)?.CurrentPage, into);
        }

        /// <summary>A new MainPage replaces the whole window, modal pages included, as it is set (a modal pushed after it stays).</summary>
        public static void Watch(Application app) => app.PropertyChanging += (_, e) =>
        {
            if (e.PropertyName == nameof(Application.MainPage))
                for (int n = app.MainPage.Navigation.ModalStack.Count; n > 0; n--) app.MainPage.Navigation.PopModalAsync(false);
        };

        /// <summary>Sends Disappearing and Appearing as the shown pages changed; true if they did.</summary>
        public static bool Sync(Application app)
        {
            var now = new List<Page>();
            AddShown(Root(app), now);
            bool changed = !now.SequenceEqual(shown);
            foreach (var page in Enumerable.Reverse(shown).Where(p => !now.Contains(p)).ToList()) page.SendDisappearing();
            var before = shown;
            shown = now;
            foreach (var page in now)
            {
                page.IsPlatformEnabled = true;
                if (!before.Contains(page)) page.SendAppearing();
            }
            return changed;
        }

        public static Frame Render(Application app)
        {
            var r = new Renderer();
            var path = Path(Root(app));
            var leaf = path[path.Count - 1];
            r.Frame.Lines.Add($"== {leaf.Title} ({leaf.GetType().Name})");
            foreach (var page in path) r.NameFields(page);
            foreach (var item in path.SelectMany(p => p.ToolbarItems))
            {
                var name = r.NameOf(item);
                var text = string.IsNullOrEmpty(item.Text) ? File(item.IconImageSource) : item.Text;
                if (Badges.Values.TryGetValue(item, out var badge) && !string.IsNullOrEmpty(badge)) text += $" ({badge})";
                r.Line("ToolbarItem", name, text, item);
                r.Target(() => ((IMenuItemController)item).Activate(), name, item.Text, File(item.IconImageSource));
            }
            if (NavigationPage.GetTitleView(leaf) is View titleView) r.Walk(titleView, null);
            foreach (var child in leaf.LogicalChildren) r.Walk(child, null);
            return r.Frame;
        }

        static BindableProperty Property(object o, string name) =>
            o.GetType().GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) as BindableProperty;

        /// <summary>The bindable IsChecked (or a Switch's IsToggled) of a control that has one.</summary>
        public static BindableProperty Checked(Element e) => Property(e, "IsChecked") ?? Property(e, "IsToggled");

        /// <summary>The bindable Text of a control that has one.</summary>
        public static string TextOf(Element e) => Property(e, "Text") is BindableProperty text ? e.GetValue(text) as string : null;

        public static string File(ImageSource source) => source is FileImageSource f ? f.File : (source as UriImageSource)?.Uri?.ToString();

        sealed class Renderer
        {
            public readonly Frame Frame = new Frame();
            readonly Dictionary<Element, string> fieldNames = new Dictionary<Element, string>();
            readonly List<string> texts = new List<string>();  // every text shown so far, for a tap gesture's keys
            static readonly Assembly Forms = typeof(Element).Assembly;
            static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> ItemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
            // A RecycleElement list makes a new cell at each TemplatedItems[i]: a row's cell is kept.
            static readonly ConditionalWeakTable<ListView, Dictionary<object, Cell>> ListCells = new ConditionalWeakTable<ListView, Dictionary<object, Cell>>();

            /// <summary>Code-built views declare their controls as fields: the field name is the x:Name.</summary>
            public void NameFields(Page page)
            {
                for (var type = page.GetType(); type != null && type.Assembly != Forms; type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(page) is Element e && !fieldNames.ContainsKey(e))
                            fieldNames[e] = field.Name.StartsWith("<") ? field.Name.Substring(1, field.Name.IndexOf('>') - 1) : field.Name;
            }

            public string NameOf(Element e) => e.StyleId ?? (fieldNames.TryGetValue(e, out var n) ? n : null);

            public void Line(string kind, string name, string text, Element e)
            {
                if (name != null && e != null && !Frame.Named.ContainsKey(name)) Frame.Named[name] = e;
                Frame.Lines.Add($"{kind} [{name}] {text}".TrimEnd());
                if (!string.IsNullOrEmpty(text)) texts.Add(text);
            }

            public void Target(Action tap, params string[] keys) =>
                Frame.Targets.Add(new Target { Tap = tap, Keys = keys.Where(k => !string.IsNullOrEmpty(k)).ToList() });

            /// <summary>The element's kind: its own class, or the first one above it that is not the app's.</summary>
            static string Kind(Element e)
            {
                var type = e.GetType();
                var app = Application.Current?.GetType().Assembly;
                while (type.Assembly == app && type.Assembly != Forms) type = type.BaseType;
                return type.Name;
            }

            /// <summary>Walks a visible element; inside a list row (rowTexts set) labels go into the row's line.</summary>
            public void Walk(Element e, List<string> rowTexts)
            {
                if (e is VisualElement ve && !ve.IsVisible) return;
                var name = NameOf(e);
                if (name != null && !Frame.Named.ContainsKey(name)) Frame.Named[name] = e;
                int firstText = texts.Count;
                var check = Checked(e);
                switch (e)
                {
                    case ListView list:
                        if (list.Header is View header) Walk(header, rowTexts);
                        var cells = ListCells.GetValue(list, _ => new Dictionary<object, Cell>(ReferenceEqualityComparer.Instance));
                        var rows = list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                        foreach (var gone in cells.Keys.Except(rows, ReferenceEqualityComparer.Instance).ToList()) cells.Remove(gone);
                        // Every row gets a cell here, however long the list is, whereas a device's
                        // ListView builds cells only for the rows that come into view.
                        for (int i = 0; i < list.TemplatedItems.Count; i++)
                        {
                            var item = i < rows.Count ? rows[i] : null;
                            if (item == null || !cells.TryGetValue(item, out var cell))
                            {
                                cell = list.TemplatedItems[i];
                                if (item != null) cells[item] = cell;
                            }
                            int index = i;
                            var cellTexts = cell is TextCell tc ? new List<string> { tc.Text, tc.Detail } : new List<string>();
                            Row(name, (cell as ViewCell)?.View, cellTexts, () => list.NotifyRowTapped(index, cell));
                        }
                        if (list.Footer is View footer) Walk(footer, rowTexts);
                        break;
                    case ItemsView items:
                        ItemRows(items, name);
                        break;
                    case TableView table:
                        foreach (var cell in table.Root.SelectMany(section => section).OfType<ViewCell>()) Walk(cell.View, rowTexts);
                        break;
                    case WebView web:
                        Line("WebView", name, WebViews.Url(web), web);
                        break;
                    case ProgressBar bar:
                        Line("ProgressBar", name, (int)Math.Round(bar.Progress * 100) + "%", bar);
                        break;
                    case Picker picker:
                        Line("Picker", name, picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : $"({picker.Title})", picker);
                        break;
                    case ImageButton imageButton:
                        Line("ImageButton", name, File(imageButton.Source), imageButton);
                        Target(() => imageButton.SendClicked(), name, File(imageButton.Source));
                        break;
                    case Button button:
                        Line(Kind(button), name, button.Text, button);
                        Target(() => button.SendClicked(), name, button.Text);
                        break;
                    case Label label:
                        var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                        if (string.IsNullOrEmpty(text)) break;
                        if (rowTexts != null) { rowTexts.Add(text); texts.Add(text); }
                        else Line(Kind(label), name, text, label);
                        foreach (var span in label.FormattedText?.Spans.Where(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) ?? Enumerable.Empty<Span>())
                            Target(() => { foreach (var tap in span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) tap.SendTapped(label); }, span.Text);
                        break;
                    case InputView input:
                        var shown = string.IsNullOrEmpty(input.Text) ? (string.IsNullOrEmpty(input.Placeholder) ? "" : $"({input.Placeholder})")
                            : input is Entry { IsPassword: true } ? new string('*', input.Text.Length) : input.Text;
                        Line(Kind(input), name, shown, input);
                        break;
                    case Element _ when check != null:
                        Line(Kind(e), name, $"{TextOf(e)} ({((bool)e.GetValue(check) ? "on" : "off")})".TrimStart(), e);
                        break;
                    case Layout layout when BindableLayout.GetItemsSource(layout) != null:
                        foreach (var child in layout.LogicalChildren.OfType<View>()) Row(name, child, new List<string>(), null);
                        break;
                    default:
                        if (e is Image image && image.GestureRecognizers.Count > 0) Line("Image", name, File(image.Source), image);
                        foreach (var child in e.LogicalChildren) Walk(child, rowTexts);
                        break;
                }
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    Target(() => { foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) tap.SendTapped(view); },
                        texts.Skip(firstText).Prepend(name).ToArray());
            }

            /// <summary>One list row: a line with its labels' text; its other controls follow as their own lines.</summary>
            void Row(string listName, View view, List<string> rowTexts, Action tap)
            {
                int at = Frame.Lines.Count;
                Frame.Lines.Add(null);
                if (view != null) Walk(view, rowTexts);
                rowTexts.RemoveAll(string.IsNullOrEmpty);
                Frame.Lines[at] = $"Row [{listName}] {string.Join(" | ", rowTexts)}".TrimEnd();
                if (tap != null) Target(tap, rowTexts.ToArray());
            }

            /// <summary>CollectionView and CarouselView rows: each item's template built once, with the item as its BindingContext.</summary>
            void ItemRows(ItemsView items, string name)
            {
                var views = ItemViews.GetOrCreateValue(items);
                var list = items.ItemsSource?.Cast<object>().Where(i => i != null).ToList() ?? new List<object>();
                foreach (var gone in views.Keys.Except(list, ReferenceEqualityComparer.Instance).ToList())
                {
                    items.RemoveLogicalChild(views[gone]);
                    views.Remove(gone);
                }
                // Each item's view is built and walked whatever the list's length, whereas a
                // device's CollectionView creates views only for the items near the visible area.
                foreach (var item in list)
                {
                    if (!views.TryGetValue(item, out var view))
                    {
                        var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                        var content = template?.CreateContent();
                        view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item.ToString() };
                        view.BindingContext = item;
                        items.AddLogicalChild(view);
                        views[item] = view;
                    }
                    var selectable = items as SelectableItemsView;
                    Row(name, view, new List<string>(), selectable == null || selectable.SelectionMode == SelectionMode.None ? (Action)null : () =>
                    {
                        // In Multiple mode a tap here only adds an item, while a device's
                        // CollectionView also deselects an item that is tapped again.
                        if (selectable.SelectionMode == SelectionMode.Single) selectable.SelectedItem = item;
                        else if (!selectable.SelectedItems.Contains(item)) selectable.SelectedItems.Add(item);
                    });
                }
                if (list.Count == 0 && items.EmptyView is View empty) Walk(empty, null);
                else if (list.Count == 0 && items.EmptyView is string emptyText) Line("Label", null, emptyText, null);
            }
        }
    }

    /// <summary>A WebView shows its URL; loading raises Navigating (cancellable) for it and each redirect, then Navigated.</summary>
    static class WebViews
    {
        sealed class State { public string Requested, Shown; }

        static readonly ConditionalWeakTable<WebView, State> States = new ConditionalWeakTable<WebView, State>();
        public static readonly CookieContainer Cookies = new CookieContainer();
        static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = Cookies });
        public static int Loading;

        public static string Url(WebView web)
        {
            var state = States.GetOrCreateValue(web);
            var url = (web.Source as UrlWebViewSource)?.Url;
            if (url != null && url != state.Requested)
            {
                state.Requested = url;
                _ = Load(web, state, url);
            }
            return state.Shown;
        }

        static async Task Load(WebView web, State state, string url)
        {
            Loading++;
            try
            {
                var source = web.Source;
                for (var requested = url; ;)
                {
                    var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
                    web.SendNavigating(navigating);
                    if (navigating.Cancel) return;
                    state.Shown = url;
                    var result = WebNavigationResult.Success;
                    try
                    {
                        // Only the status code and Location header are used; the body is never
                        // shown, unlike a device's WebView, which renders the page.
                        using (var response = await Http.GetAsync(url))
                        {
                            if (state.Requested != requested) return;
                            if ((int)response.StatusCode / 100 == 3 && response.Headers.Location != null)
                            {
                                url = new Uri(new Uri(url), response.Headers.Location).ToString();
                                continue;
                            }
                        }
                    }
                    catch (Exception e) when (e is HttpRequestException || e is InvalidOperationException || e is TaskCanceledException || e is NotSupportedException)
                    {
                        result = WebNavigationResult.Failure;
                    }
                    web.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, result));
                    return;
                }
            }
            finally { Loading--; }
        }
    }
}
