// Stands in for what the phone's screen shows of the page on top (the pages' and views' renderers): the
// title, the toolbar, the tabs, then the visible elements in order, each list item through its own template,
// with what a finger can do on each. Reading it is also what the list renderers do as items come into view:
// cells appear, and a collection near its end asks for more.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Skeleton.Mobile.Fenrilor.Host.Forms;
using Skeleton.Mobile.Framework.Controls.Forms.Map;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Host.Screen
{
    /// <summary>
    /// One line of the screen and what can be done on it.
    /// </summary>
    public class Line
    {
        public int Indent { get; set; }

        public string Text { get; set; }

        public Action Tap { get; set; }

        /// <summary>
        /// Given the text typed, the change to make on the UI thread.
        /// </summary>
        public Func<string, Action> Type { get; set; }

        /// <summary>
        /// Given the item named, the change to make on the UI thread; throws an ArgumentException or a
        /// FormatException when the text names nothing to pick.
        /// </summary>
        public Func<string, Action> Pick { get; set; }
    }

    public class PageReader
    {
        /// <summary>
        /// The address a page shows when a renderer of the app's own draws it (a page showing web content), or
        /// null.
        /// </summary>
        public static Func<Page, string> PageAddress { get; set; } = page => null;

        private static readonly ConditionalWeakTable<Element, HashSet<object>> appearedItems = new ConditionalWeakTable<Element, HashSet<object>>();
        private static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        private static readonly ConditionalWeakTable<ItemsView, object> thresholdCounts = new ConditionalWeakTable<ItemsView, object>();
        private static readonly Regex WebHidden = new Regex(@"<(head|script|style)\b.*?</\1\s*>|<!--.*?-->", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        private static readonly Regex WebBlock = new Regex(@"<(?:br|/?(?:p|div|h[1-6]|li|ul|ol|tr|table|form|section|article|header|footer|blockquote))\b[^>]*>", RegexOptions.IgnoreCase);
        private static readonly Regex WebLink = new Regex(@"<a\b[^>]*?\bhref\s*=\s*(?:""([^""]*)""|'([^']*)')[^>]*>(.*?)</a\s*>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        private static readonly Regex WebTag = new Regex("<[^>]*>");
        private static Dictionary<char, string> glyphKeys;
        private readonly List<Line> lines = new List<Line>();
        private Page page;
        private bool changed;

        /// <summary>
        /// Reads the screen on the UI thread; changed tells that reading it set something off (a cell appeared,
        /// more items were asked for), so the screen is read again once the app has done it.
        /// </summary>
        public static IList<Line> Read(HostPlatform platform, out bool changed)
        {
            var reader = new PageReader();
            IList<Page> pages = platform.ShownPages();
            if (pages.Count > 0)
            {
                reader.ReadPages(pages);
            }
            changed = reader.changed;
            return reader.lines;
        }

        private void ReadPages(IList<Page> pages)
        {
            page = pages[pages.Count - 1];
            Page titled = pages.LastOrDefault(p => p.Parent is NavigationPage) ?? page;
            lines.Add(new Line { Text = $"== {titled.Title} ==" + (pages.Any(p => p.IsBusy) ? " (busy)" : string.Empty) });
            foreach (ToolbarItem item in pages.SelectMany(p => p.ToolbarItems))
            {
                Add(0, $"[toolbar {Icons(item.Text) ?? Image(item.IconImageSource)}]", item.IsEnabled ? () => ((IMenuItemController)item).Activate() : (Action)null);
            }
            foreach (TabbedPage tabbedPage in pages.OfType<TabbedPage>())
            {
                foreach (Page tab in tabbedPage.Children)
                {
                    Add(0, $"[tab {tab.Title}]" + (tab == tabbedPage.CurrentPage ? " *" : string.Empty), () => tabbedPage.CurrentPage = tab);
                }
            }
            string address = PageAddress(page);
            if (address != null)
            {
                Add(0, "[web] " + address, null);
            }
            Visit(page, 0, null);
        }

        private void Visit(Element element, int indent, List<string> fold)
        {
            // Only IsVisible and pages other than the top one hide anything here. An element with
            // Opacity 0 still gets its lines, and an InputTransparent one still takes taps. On a
            // device, the first is not seen and taps on the second reach what lies under it.
            if ((element is VisualElement visual && !visual.IsVisible) || (element is Page && element != page))
            {
                return;
            }
            var taps = Taps(element);
            switch (element)
            {
                case SkeletonMap map:
                    ReadMap(map, indent);
                    return;
                case WebView webView:
                    WebViewRenderer renderer = WebViewRenderer.Attach(webView);
                    Add(indent, "[web] " + renderer.Address, null);
                    ReadWebPage(renderer.Html, renderer.Address, indent, renderer.LoadUrl);
                    return;
                case ListView listView:
                    ReadList(listView, indent);
                    return;
                case ItemsView itemsView:
                    ReadItems(itemsView, indent);
                    return;
                case Button button:
                    // A tap here calls only SendClicked, which raises Clicked and runs the
                    // Command. The Pressed and Released events, which a finger on a real button
                    // raises around Clicked, never fire.
                    Add(indent, $"[{Icons(button.Text) ?? Image(button.ImageSource)}]" + Off(button), Enabled(button, button.SendClicked));
                    return;
                case ImageButton imageButton:
                    Add(indent, $"[{Image(imageButton.Source)}]" + Off(imageButton), Enabled(imageButton, imageButton.SendClicked));
                    return;
                case InputView input:
                    ReadInput(input, indent);
                    return;
                case Switch toggle:
                    Add(indent, (toggle.IsToggled ? "[switch on]" : "[switch off]") + Off(toggle), Enabled<Action>(toggle, () => toggle.IsToggled = !toggle.IsToggled));
                    return;
                case CheckBox checkBox:
                    Add(indent, (checkBox.IsChecked ? "[x]" : "[ ]") + Off(checkBox), Enabled<Action>(checkBox, () => checkBox.IsChecked = !checkBox.IsChecked));
                    return;
                case Picker picker:
                    Line line = Add(indent, $"[picker {picker.Title}: {(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : string.Empty)} | {string.Join(", ", picker.Items)}]" + Off(picker), null);
                    line.Pick = Enabled<Func<string, Action>>(picker, text =>
                    {
                        int index = Choose(picker.Items, text);
                        return () => picker.SelectedIndex = index;
                    });
                    return;
                case DatePicker datePicker:
                    Add(indent, $"[date {datePicker.Date:yyyy-MM-dd}]" + Off(datePicker), null).Pick = Enabled<Func<string, Action>>(datePicker, text =>
                    {
                        DateTime date = DateTime.Parse(text, CultureInfo.InvariantCulture);
                        return () => datePicker.Date = date;
                    });
                    return;
                case TimePicker timePicker:
                    Add(indent, $"[time {timePicker.Time:hh\\:mm}]" + Off(timePicker), null).Pick = Enabled<Func<string, Action>>(timePicker, text =>
                    {
                        TimeSpan time = TimeSpan.Parse(text, CultureInfo.InvariantCulture);
                        return () => timePicker.Time = time;
                    });
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        Add(indent, "[working]", null);
                    }
                    return;
                case RefreshView refreshView:
                    Add(indent, "[pull to refresh]" + (refreshView.IsRefreshing ? " (refreshing)" : string.Empty) + Off(refreshView), Enabled<Action>(refreshView, () => refreshView.IsRefreshing = true));
                    break;
                case Label label when taps.Count == 0:
                    string text = LabelText(label);
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        if (fold != null)
                        {
                            fold.Add(text.Trim());
                        }
                        else
                        {
                            Add(indent, text.Trim(), null);
                        }
                    }
                    return;
                case Image _ when taps.Count == 0:
                    return;
            }
            if (taps.Count > 0)
            {
                // One tap fires every tap recognizer of the element at once and ignores
                // NumberOfTapsRequired, so a double-tap recognizer fires on a single tap. For a
                // label whose taps sit on its spans, a real tap fires only the recognizers of the
                // span under the finger; here it fires those of all its spans.
                Unit(element, indent, "* ", Enabled((VisualElement)element, () => taps.ForEach(t => t.SendTapped((View)element))));
                return;
            }
            foreach (Element child in Children(element))
            {
                Visit(child, indent, fold);
            }
        }

        /// <summary>
        /// One line for an element and the plain texts inside it; what can be used inside it gets lines of its
        /// own, below it.
        /// </summary>
        private void Unit(Element element, int indent, string mark, Action tap)
        {
            mark = mark == "* " && tap == null ? "- " : mark;
            Line line = Add(indent, mark, tap);
            var fold = new List<string>();
            if (element is Label label)
            {
                fold.Add(LabelText(label)?.Trim());
            }
            else if (element is Image image)
            {
                fold.Add(Image(image.Source));
            }
            else
            {
                foreach (Element child in Children(element))
                {
                    Visit(child, indent + 1, fold);
                }
            }
            line.Text = mark + (fold.Count > 0 ? string.Join(" · ", fold) : "(tap)");
        }

        private void ReadList(ListView listView, int indent)
        {
            var controller = (IListViewController)listView;
            if (controller.HeaderElement != null)
            {
                Visit(controller.HeaderElement, indent, null);
            }
            ITemplatedItemsList<Cell> items = ((ITemplatedItemsView<Cell>)listView).TemplatedItems;
            if (listView.IsGroupingEnabled)
            {
                for (int g = 0; g < items.Count; g++)
                {
                    ITemplatedItemsList<Cell> group = items.GetGroup(g);
                    if (group.HeaderContent != null)
                    {
                        ReadCell(listView, group.HeaderContent, indent, "# ", null);
                    }
                    for (int i = 0; i < group.Count; i++)
                    {
                        int groupIndex = g, inGroupIndex = i;
                        Cell cell = group[i];
                        ReadCell(listView, cell, indent, "* ", () => controller.NotifyRowTapped(groupIndex, inGroupIndex, cell));
                    }
                }
            }
            else
            {
                for (int i = 0; i < items.Count; i++)
                {
                    int index = i;
                    Cell cell = items[i];
                    ReadCell(listView, cell, indent, "* ", () => controller.NotifyRowTapped(index, cell));
                }
            }
            if (controller.FooterElement != null)
            {
                Visit(controller.FooterElement, indent, null);
            }
        }

        private void ReadCell(ListView listView, Cell cell, int indent, string mark, Action tap)
        {
            // A cell appears only the first time its binding context is read for this list,
            // because the set per ListView is never cleared. A real ListView raises ItemAppearing
            // again each time a row scrolls back into view.
            if (tap != null && appearedItems.GetOrCreateValue(listView).Add(cell.BindingContext ?? cell))
            {
                ((IListViewController)listView).SendCellAppearing(cell);
                changed = true;
            }
            tap = cell.IsEnabled ? tap : null;
            switch (cell)
            {
                case ViewCell viewCell when viewCell.View != null:
                    Unit(viewCell.View, indent, mark, tap);
                    break;
                case TextCell textCell:
                    Add(indent, mark + string.Join(" · ", new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t))), tap);
                    break;
                case SwitchCell switchCell:
                    // The toggle ignores IsEnabled, so a disabled SwitchCell still switches here,
                    // while on a device its switch is disabled.
                    Add(indent, $"{mark}{switchCell.Text} [switch {(switchCell.On ? "on" : "off")}]", () => switchCell.On = !switchCell.On);
                    break;
                default:
                    Add(indent, mark + cell.BindingContext, tap);
                    break;
            }
        }

        /// <summary>
        /// CollectionView and CarouselView: each item through the item template (made once per item, as the
        /// renderer's holder keeps it); a tap selects the item. All items being on the screen, a threshold set
        /// asks for more once for each number of items.
        /// </summary>
        private void ReadItems(ItemsView itemsView, int indent)
        {
            var structured = itemsView as StructuredItemsView;
            Header(itemsView, structured?.Header, structured?.HeaderTemplate, indent);
            var items = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if ((itemsView as GroupableItemsView)?.IsGrouped == true)
            {
                var groupable = (GroupableItemsView)itemsView;
                foreach (object group in items)
                {
                    ItemUnit(itemsView, groupable.GroupHeaderTemplate, group, indent, "# ", null);
                    foreach (object item in (System.Collections.IEnumerable)group)
                    {
                        ItemUnit(itemsView, itemsView.ItemTemplate, item, indent, "* ", Select(itemsView, item));
                    }
                }
            }
            else
            {
                foreach (object item in items)
                {
                    ItemUnit(itemsView, itemsView.ItemTemplate, item, indent, "* ", Select(itemsView, item));
                }
            }
            if (items.Count == 0)
            {
                Header(itemsView, itemsView.EmptyView, itemsView.EmptyViewTemplate, indent);
            }
            else if (itemsView.RemainingItemsThreshold >= 0 && !(thresholdCounts.TryGetValue(itemsView, out object count) && (int)count == items.Count))
            {
                thresholdCounts.AddOrUpdate(itemsView, items.Count);
                itemsView.SendRemainingItemsThresholdReached();
                changed = true;
            }
            Header(itemsView, structured?.Footer, structured?.FooterTemplate, indent);
        }

        private void ItemUnit(ItemsView itemsView, DataTemplate template, object item, int indent, string mark, Action tap)
        {
            if (template == null)
            {
                Add(indent, mark + item, tap);
                return;
            }
            Dictionary<object, View> views = itemViews.GetOrCreateValue(itemsView);
            if (!views.TryGetValue(item, out View view))
            {
                object content = (template is DataTemplateSelector selector ? selector.SelectTemplate(item, itemsView) : template).CreateContent();
                view = content as View ?? (content as ViewCell)?.View;
                view.BindingContext = item;
                itemsView.AddLogicalChild(view);
                views[item] = view;
            }
            var taps = Taps(view);
            Unit(view, indent, mark, tap ?? (taps.Count > 0 ? Enabled<Action>(view, () => taps.ForEach(t => t.SendTapped(view))) : null));
        }

        /// <summary>
        /// A header, footer or empty view given as a view (a logical child of the list, as the renderer makes it), as text,
        /// or as a template for the object.
        /// </summary>
        private void Header(ItemsView itemsView, object header, DataTemplate template, int indent)
        {
            if (header is View view)
            {
                if (view.Parent == null)
                {
                    itemsView.AddLogicalChild(view);
                }
                Visit(view, indent, null);
            }
            else if (header != null && template != null)
            {
                var made = (View)template.CreateContent();
                made.BindingContext = header;
                Visit(made, indent, null);
            }
            else if (header != null)
            {
                Add(indent, header.ToString(), null);
            }
        }

        private static Action Select(ItemsView itemsView, object item)
        {
            if (!(itemsView is SelectableItemsView selectable) || selectable.SelectionMode == SelectionMode.None)
            {
                return null;
            }
            if (selectable.SelectionMode == SelectionMode.Single)
            {
                return () => selectable.SelectedItem = item;
            }
            return () =>
            {
                var selected = selectable.SelectedItems.ToList();
                if (!selected.Remove(item))
                {
                    selected.Add(item);
                }
                selectable.UpdateSelectedItems(selected);
            };
        }

        private void ReadMap(SkeletonMap map, int indent)
        {
            MapControl control = MapControl.Attach(map);
            string region = map.VisibleRegion == null ? string.Empty : FormattableString.Invariant($", showing {map.VisibleRegion.Center.Latitude:0.####}, {map.VisibleRegion.Center.Longitude:0.####} within {map.VisibleRegion.Radius.Meters:0} m");
            Add(indent, $"[map: {map.CustomPins.Count} pins{region}]", null);
            foreach (var pin in map.CustomPins.ToList())
            {
                Add(indent + 1, $"* pin {pin.Title}" + (string.IsNullOrEmpty(pin.Subtitle) ? string.Empty : " · " + pin.Subtitle), () => control.PinTapped(pin));
            }
            if (control.InfoWindow != null)
            {
                Add(indent + 1, $"* info window {control.InfoWindow.Title}", control.InfoWindowTapped);
            }
        }

        /// <summary>
        /// A web page as a reader sees it: its text a line a block, without the head, scripts and styles, and after
        /// each block its links, which a tap follows as a finger on the link would.
        /// </summary>
        private void ReadWebPage(string html, string address, int indent, Action<string> follow)
        {
            foreach (string block in WebBlock.Split(WebHidden.Replace(html ?? string.Empty, string.Empty)))
            {
                // A block of links alone is read as its links.
                if (PlainText(WebLink.Replace(block, string.Empty)).Length > 0)
                {
                    Add(indent, PlainText(block), null);
                }
                foreach (Match link in WebLink.Matches(block))
                {
                    string href = WebUtility.HtmlDecode(link.Groups[1].Success ? link.Groups[1].Value : link.Groups[2].Value);
                    string url = Uri.TryCreate(address, UriKind.Absolute, out Uri page) && Uri.TryCreate(page, href, out Uri target) ? target.AbsoluteUri : href;
                    Add(indent, $"* link {PlainText(link.Groups[3].Value)} → {url}", () => follow(url));
                }
            }
        }

        private static string PlainText(string html) => Regex.Replace(WebUtility.HtmlDecode(WebTag.Replace(html, string.Empty)), @"\s+", " ").Trim();

        /// <summary>
        /// Typing focuses the field, puts the text in and presses the keyboard's action key, which leaves the field.
        /// </summary>
        private void ReadInput(InputView input, int indent)
        {
            string placeholder = (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder ?? (input as SearchBar)?.Placeholder;
            Line line = Add(indent, $"[entry \"{input.Text}\"" + (string.IsNullOrEmpty(placeholder) ? "]" : $" {placeholder}]") + Off(input), null);
            line.Type = Enabled<Func<string, Action>>(input, text => () =>
            {
                ((IVisualElementController)input).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                input.Text = text;
                switch (input)
                {
                    case Entry entry:
                        entry.SendCompleted();
                        break;
                    case Editor editor:
                        editor.SendCompleted();
                        break;
                    case SearchBar searchBar:
                        searchBar.OnSearchButtonPressed();
                        break;
                }
                ((IVisualElementController)input).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            });
        }

        private Line Add(int indent, string text, Action tap)
        {
            var line = new Line { Indent = indent, Text = text, Tap = tap };
            lines.Add(line);
            return line;
        }

        private static List<TapGestureRecognizer> Taps(Element element)
        {
            var taps = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() ?? new List<TapGestureRecognizer>();
            if (taps.Count == 0 && element is Label label && label.FormattedText != null)
            {
                taps = label.FormattedText.Spans.SelectMany(s => s.GestureRecognizers.OfType<TapGestureRecognizer>()).ToList();
            }
            return taps;
        }

        /// <summary>
        /// A grid's children by row, then column; others in their order.
        /// </summary>
        private static IEnumerable<Element> Children(Element element)
        {
            IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
            return element is Grid ? children.OrderBy(c => Grid.GetRow(c)).ThenBy(c => Grid.GetColumn(c)) : children;
        }

        private static T Enabled<T>(VisualElement element, T action) where T : class => element.IsEnabled ? action : null;

        private static string Off(VisualElement element) => element.IsEnabled ? string.Empty : " (disabled)";

        private static string LabelText(Label label) => Icons(label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text);

        private static int Choose(IList<string> items, string text)
        {
            int index = items.IndexOf(items.FirstOrDefault(i => string.Equals(i, text, StringComparison.OrdinalIgnoreCase)));
            if (index < 0 && int.TryParse(text, out int number) && number >= 1 && number <= items.Count)
            {
                index = number - 1;
            }
            if (index < 0)
            {
                throw new ArgumentException($"No item {text}");
            }
            return index;
        }

        /// <summary>
        /// Icon-font glyphs (private-use characters) are shown by the key that the app's resources hold them under,
        /// or as a dot.
        /// </summary>
        private static string Icons(string text)
        {
            if (text == null)
            {
                return null;
            }
            if (glyphKeys == null && Application.Current != null)
            {
                glyphKeys = new Dictionary<char, string>();
                foreach (KeyValuePair<string, object> resource in Application.Current.Resources)
                {
                    if (resource.Value is string glyph && glyph.Length == 1 && IsGlyph(glyph[0]))
                    {
                        glyphKeys.TryAdd(glyph[0], resource.Key);
                    }
                }
            }
            return string.Concat(text.Select(c => !IsGlyph(c) ? c.ToString() : glyphKeys != null && glyphKeys.TryGetValue(c, out string key) ? key : "•"));
        }

        private static bool IsGlyph(char c) => c >= '\uE000' && c <= '\uF8FF';

        private static string Image(ImageSource source)
        {
            switch (source)
            {
                case FontImageSource font:
                    return Icons(font.Glyph);
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                default:
                    return "image";
            }
        }
    }
}
