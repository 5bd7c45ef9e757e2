// Stands in for the Android renderers of Xamarin.Forms on the phone stand-in: it draws what is
// visible as text and keeps, for the commands, what can be tapped, typed into, toggled or swiped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace StandInPhone
{
    public sealed class Screen
    {
        /// <summary>Item views built from templates, kept per list so they live as on a device.</summary>
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> s_ItemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        readonly List<string> m_Lines = new List<string>();

        /// <summary>Tap targets in screen order: their text and what a tap does.</summary>
        public List<(string Text, Action Tap)> Targets { get; } = new List<(string, Action)>();

        /// <summary>Numbered input fields: Entry, Editor, SearchBar, Picker, Switch, CheckBox, Slider.</summary>
        public List<View> Inputs { get; } = new List<View>();

        /// <summary>Web views on the screen; the phone loads the page each one shows.</summary>
        public List<WebView> WebViews { get; } = new List<WebView>();

        public FlyoutPage Flyout { get; private set; }

        public CarouselPage Carousel { get; private set; }

        /// <summary>A carousel view on the screen: it shows the item at its position; swipe moves it.</summary>
        public CarouselView CarouselView { get; private set; }

        public string Text => string.Join(Environment.NewLine, m_Lines);

        public Screen(Page page)
        {
            WritePage(page);
        }

        public void Add(string line) => m_Lines.Add(line);

        void WritePage(Page page)
        {
            var toolbar = new List<ToolbarItem>();
            string title = null;
            string flags = "";
            string tabs = null;
            while (true)
            {
                toolbar.AddRange(page.ToolbarItems);
                if (page is FlyoutPage flyout)
                {
                    Flyout = flyout;
                    // When the menu is open, only the menu page is drawn and the detail page is
                    // skipped, along with its toolbar and targets. On an Android phone the drawer
                    // slides over the detail page, which stays partly visible behind it.
                    if (flyout.IsPresented)
                    {
                        title = "Menu";
                        page = flyout.Flyout;
                        toolbar.Clear();
                        break;
                    }
                    flags += " (menu)";
                    page = flyout.Detail;
                }
                else if (page is NavigationPage navigation)
                {
                    page = navigation.CurrentPage;
                    // The navigation bar's up arrow pops the page, whatever the page does with the
                    // back key.
                    if (navigation.StackDepth > 1 && NavigationPage.GetHasBackButton(page))
                    {
                        flags += " [Navigate up]";
                        Targets.Add(("Navigate up", () => navigation.PopAsync()));
                    }
                    title = page.Title;
                }
                else if (page is CarouselPage carousel && carousel.CurrentPage != null)
                {
                    Carousel = carousel;
                    title = string.IsNullOrEmpty(title) ? page.Title : title;
                    tabs = $"page {carousel.Children.IndexOf(carousel.CurrentPage) + 1} of {carousel.Children.Count} (swipe)";
                    page = carousel.CurrentPage;
                }
                else if (page is TabbedPage tabbed && tabbed.CurrentPage != null)
                {
                    title = string.IsNullOrEmpty(title) ? page.Title : title;
                    var names = new List<string>();
                    foreach (var tab in tabbed.Children)
                    {
                        names.Add("[" + tab.Title + "]" + (tab == tabbed.CurrentPage ? "*" : ""));
                        Targets.Add((tab.Title, () => tabbed.CurrentPage = tab));
                    }
                    tabs = "tabs: " + string.Join(" ", names);
                    page = tabbed.CurrentPage;
                }
                else
                    break;
            }
            title = string.IsNullOrEmpty(title) ? page.Title : title;
            m_Lines.Add($"=== {title} ==={flags}");
            var items = new List<string>();
            foreach (var item in toolbar)
            {
                string name = item.Text;
                if (string.IsNullOrEmpty(name))
                    name = AutomationProperties.GetName(item) ?? (item.IconImageSource as FileImageSource)?.File;
                items.Add("[" + name + "]");
                if (item.IsEnabled)
                    Targets.Add((name, ((IMenuItemController)item).Activate));
            }
            if (items.Count > 0)
                m_Lines.Add("toolbar: " + string.Join(" ", items));
            if (tabs != null)
                m_Lines.Add(tabs);
            page.IsPlatformEnabled = true;
            if (page is ContentPage content && content.Content != null)
                Write(content.Content, null);
        }

        void Emit(string text, List<string> line)
        {
            if (line != null)
                line.Add(text);
            else
                m_Lines.Add(text);
        }

        void Write(Element element, List<string> line)
        {
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
                if (!visual.IsVisible)
                    return;
            }
            var view = element as View;
            var taps = view?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() ?? new List<TapGestureRecognizer>();
            Action tap = () => taps.ForEach(t => t.SendTapped(view));
            switch (element)
            {
                case Label label:
                    string text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    if (string.IsNullOrEmpty(text))
                        return;
                    foreach (var span in label.FormattedText?.Spans ?? Enumerable.Empty<Span>())
                    {
                        foreach (var spanTap in span.GestureRecognizers.OfType<TapGestureRecognizer>())
                            Targets.Add((span.Text, () => spanTap.SendTapped(label)));
                    }
                    if (taps.Count > 0)
                    {
                        Targets.Add((text, tap));
                        text = "<" + text + ">";
                    }
                    Emit(text, line);
                    return;
                case Button button:
                    Emit("[" + button.Text + "]" + (button.IsEnabled ? "" : " (disabled)"), line);
                    if (button.IsEnabled)
                        Targets.Add((button.Text, button.SendClicked));
                    return;
                case ImageButton imageButton:
                    string name = AutomationProperties.GetName(imageButton) ?? AutomationProperties.GetHelpText(imageButton) ?? SourceText(imageButton.Source);
                    Emit("[" + name + "]", line);
                    if (imageButton.IsEnabled)
                        Targets.Add((name, imageButton.SendClicked));
                    return;
                case Image image:
                    // The app's own icons (a bare resource name) are left out; pictures from a
                    // path or an address are shown, and the check mark of a finished item.
                    string source = SourceText(image.Source);
                    if (taps.Count > 0)
                        Targets.Add((source, tap));
                    if (taps.Count > 0 || source.Contains("/"))
                        Emit(taps.Count > 0 ? "<image: " + source + ">" : "(image: " + source + ")", line);
                    else if (source.StartsWith("Check."))
                        Emit("(check mark)", line);
                    return;
                case SearchBar search:
                    Emit(Input(search, $"search {search.Placeholder}: {search.Text}"), line);
                    return;
                case Entry entry:
                    Emit(Input(entry, $"{entry.Placeholder}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}"), line);
                    return;
                case Editor editor:
                    Emit(Input(editor, $"{editor.Placeholder}: {editor.Text}"), line);
                    return;
                case Picker picker:
                    // All the choices are written next to the selected item. Android's picker
                    // shows only the selected item and lists the choices in a dialog after a tap.
                    var choices = picker.Items.Count > 0 ? picker.Items.Cast<object>() : picker.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>();
                    Emit(Input(picker, $"{picker.Title}: {picker.SelectedItem} (choices: {string.Join(", ", choices)})"), line);
                    return;
                case Switch toggle:
                    Emit(Input(toggle, "switch: " + (toggle.IsToggled ? "on" : "off")), line);
                    return;
                case CheckBox check:
                    Emit(Input(check, "checkbox: " + (check.IsChecked ? "on" : "off")), line);
                    return;
                case Slider slider:
                    Emit(Input(slider, $"slider: {slider.Value} ({slider.Minimum} to {slider.Maximum})"), line);
                    return;
                case ProgressBar progress:
                    // Progress is printed as a whole percentage in the current culture's format,
                    // where Android draws a bar. For example, 0.456 prints as about 46 percent.
                    Emit($"progress: {progress.Progress:P0}", line);
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        Emit("(busy)", line);
                    return;
                case WebView web:
                    WebViews.Add(web);
                    // The web view shows only its address, or "html" for any other source.
                    // Android's WebView renders the page in place.
                    Emit("(web page: " + ((web.Source as UrlWebViewSource)?.Url ?? "html") + ")", line);
                    return;
                case ListView list:
                    WriteList(list, line);
                    return;
                case CarouselView carousel:
                    WriteCarousel(carousel, line);
                    return;
                case ItemsView items:
                    WriteItems(items, line);
                    return;
            }
            var children = ((IElementController)element).LogicalChildren.ToList();
            bool oneLine = (element is StackLayout stack && stack.Orientation == StackOrientation.Horizontal) || taps.Count > 0;
            if (element is Grid)
            {
                // Row and column spans are ignored. Each child is placed by its starting row only,
                // and a row with several children becomes one line ordered by column. A device
                // lays out spanning children across every cell they cover.
                foreach (var row in children.GroupBy(c => Grid.GetRow(c)).OrderBy(g => g.Key))
                {
                    if (row.Count() == 1)
                        Write(row.First(), line);
                    else
                        WriteLine(row.OrderBy(c => Grid.GetColumn(c)), line, "  ", null);
                }
            }
            else if (oneLine)
                WriteLine(children, line, "  ", taps.Count > 0 ? tap : null);
            else
                children.ForEach(child => Write(child, line));
        }

        /// <summary>Writes elements as one line; with a tap it becomes one tap target.</summary>
        void WriteLine(IEnumerable<Element> elements, List<string> line, string separator, Action tap, string prefix = "")
        {
            var parts = new List<string>();
            foreach (var element in elements)
                Write(element, parts);
            if (parts.Count == 0)
                return;
            string text = string.Join(separator, parts);
            if (tap != null)
                Targets.Add((text, tap));
            Emit(prefix + (tap != null && prefix == "" ? "<" + text + ">" : text), line);
        }

        string Input(View input, string text)
        {
            Inputs.Add(input);
            return $"({Inputs.Count}) {text}";
        }

        static string SourceText(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                case null: return "none";
                default: return source.GetType().Name;
            }
        }

        void WriteList(ListView list, List<string> line)
        {
            if (list.HeaderElement != null)
                WriteHeader(list.HeaderElement, line);
            ITemplatedItemsList<Cell> cells = list.TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < cells.Count; g++)
                {
                    var group = cells.GetGroup(g);
                    WriteCell(group.HeaderContent, line, "## ", null);
                    for (int i = 0; i < group.Count; i++)
                    {
                        int groupIndex = g, index = i;
                        Cell cell = group[i];
                        WriteCell(cell, line, "- ", () => list.NotifyRowTapped(groupIndex, index, cell));
                    }
                }
            }
            else
            {
                for (int i = 0; i < cells.Count; i++)
                {
                    int index = i;
                    Cell cell = cells[i];
                    WriteCell(cell, line, "- ", () => list.NotifyRowTapped(index, cell));
                }
            }
            if (list.FooterElement != null)
                WriteHeader(list.FooterElement, line);
        }

        void WriteHeader(Element header, List<string> line)
        {
            if (header is View view)
                Write(view, line);
            else if (header != null)
                Emit(header.ToString(), line);
        }

        void WriteCell(Cell cell, List<string> line, string prefix, Action tap)
        {
            switch (cell)
            {
                case ViewCell viewCell when viewCell.View != null:
                    WriteLine(new[] { viewCell.View }, line, " | ", tap, prefix);
                    break;
                case TextCell textCell:
                    var parts = new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t));
                    string text = string.Join(" | ", parts);
                    if (tap != null)
                        Targets.Add((text, tap));
                    Emit(prefix + text, line);
                    break;
            }
        }

        void WriteItems(ItemsView items, List<string> line)
        {
            var structured = items as StructuredItemsView;
            if (structured != null)
                WriteTemplated(items, structured.Header, structured.HeaderTemplate, line);
            var source = items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (source.Count == 0)
                WriteTemplated(items, items.EmptyView, items.EmptyViewTemplate, line);
            var groupable = items as GroupableItemsView;
            foreach (var item in source)
            {
                if (groupable != null && groupable.IsGrouped && item is IEnumerable group)
                {
                    if (groupable.GroupHeaderTemplate != null)
                        WriteLine(new[] { ItemView(items, group, groupable.GroupHeaderTemplate) }, line, " | ", null, "## ");
                    foreach (var member in group)
                        WriteItem(items, member, line);
                }
                else
                    WriteItem(items, item, line);
            }
            if (structured != null)
                WriteTemplated(items, structured.Footer, structured.FooterTemplate, line);
        }

        void WriteCarousel(CarouselView carousel, List<string> line)
        {
            var source = carousel.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            // Without an item template, the carousel is written like a collection, every item at
            // once. A device's carousel shows one item per page.
            if (source.Count == 0 || carousel.ItemTemplate == null)
            {
                WriteItems(carousel, line);
                return;
            }
            CarouselView = carousel;
            int position = Math.Max(0, Math.Min(carousel.Position, source.Count - 1));
            Emit($"item {position + 1} of {source.Count} (swipe)", line);
            Write(ItemView(carousel, source[position], carousel.ItemTemplate), line);
        }

        void WriteTemplated(ItemsView items, object content, DataTemplate template, List<string> line)
        {
            if (content is View view)
            {
                if (view.Parent == null)
                    items.AddLogicalChild(view);
                Write(view, line);
            }
            else if (template != null)
                Write(ItemView(items, content ?? template, template, content != null), line);
            else if (content != null)
                Emit(content.ToString(), line);
        }

        void WriteItem(ItemsView items, object item, List<string> line)
        {
            Action tap = null;
            if (items is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None)
            {
                tap = () =>
                {
                    if (selectable.SelectionMode == SelectionMode.Single)
                        selectable.SelectedItem = item;
                    else if (!selectable.SelectedItems.Remove(item))
                        selectable.SelectedItems.Add(item);
                };
            }
            if (items.ItemTemplate == null)
            {
                string text = item?.ToString() ?? "";
                if (tap != null)
                    Targets.Add((text, tap));
                Emit("- " + text, line);
            }
            else
                WriteLine(new[] { ItemView(items, item, items.ItemTemplate) }, line, " | ", tap, "- ");
        }

        static View ItemView(ItemsView items, object item, DataTemplate template, bool bind = true)
        {
            // Each item keeps one view for as long as its list lives. Android's RecyclerView,
            // which CollectionView uses, reuses a few views and rebinds them as rows scroll, so
            // state left on a view does not follow its item there.
            var views = s_ItemViews.GetOrCreateValue(items);
            if (!views.TryGetValue(item, out View view))
            {
                var chosen = template is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : template;
                view = (View)chosen.CreateContent();
                if (bind)
                    view.BindingContext = item;
                items.AddLogicalChild(view);
                views[item] = view;
            }
            return view;
        }
    }
}
