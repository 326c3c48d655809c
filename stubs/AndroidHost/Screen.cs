// Part of the host that stands in for Android: reads the screen the way a user sees it (the top page,
// then each visible element in reading order with a number) and presses what a user would press.
using System;
using System.Collections.Generic;
using System.Linq;
using DORDARIO_UI_Kit;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    public class Screen
    {
        private class Item
        {
            public Element Element;
            public Action Press;
            public string Text;
        }

        private readonly List<Item> mItems = new List<Item>();

        public void Print()
        {
            mItems.Clear();
            var main = Application.Current?.MainPage;
            var navigation = main as DordarioNavigationPage;
            Console.WriteLine("page: " + (navigation?.CurrentPage ?? main)?.GetType().Name);
            if (main != null)
            {
                var found = new List<(Point At, Item Item)>();
                Collect(main, found);
                mItems.AddRange(found.OrderBy(f => Math.Round(f.At.Y)).ThenBy(f => f.At.X).Select(f => f.Item));
            }
            foreach (var window in Android.Views.WindowManagerImpl.Views.ToList())
            {
                var text = (window as Android.Widget.TextView)?.Text ?? window.ContentDescription ?? window.GetType().Name;
                mItems.Add(new Item { Text = "window " + Quote(text), Press = () => window.PerformClick() });
            }
            for (int i = 0; i < mItems.Count; i++)
            {
                Console.WriteLine($"{i + 1}. {mItems[i].Text}");
            }
            foreach (var overlay in navigation?.Overlays ?? new IDordarioOverlay[0])
            {
                Console.WriteLine("overlay: " + overlay.GetType().Name);
            }
            foreach (var dialog in Dialogs.Open)
            {
                if (dialog is AlertArguments alert)
                    Console.WriteLine($"alert: {alert.Title} | {alert.Message} | [{alert.Cancel}]" + (alert.Accept == null ? "" : $" [{alert.Accept}]"));
                else if (dialog is ActionSheetArguments sheet)
                    Console.WriteLine($"sheet: {sheet.Title} | " + string.Join(" ", new[] { sheet.Cancel, sheet.Destruction }.Concat(sheet.Buttons).Where(b => b != null).Select(b => $"[{b}]")));
            }
        }

        public void Tap(string target)
        {
            var dialog = Dialogs.Top;
            if (dialog is AlertArguments alert && (target == alert.Accept || target == alert.Cancel)
                || dialog is ActionSheetArguments sheet && (target == sheet.Cancel || target == sheet.Destruction || sheet.Buttons.Contains(target)))
            {
                Dialogs.Answer(target);
                return;
            }
            if (dialog != null)
                throw new InvalidOperationException("an alert is on top");
            var item = int.TryParse(target, out var number) ? mItems[number - 1]
                : mItems.FirstOrDefault(i => i.Text.Contains('"' + target + '"')) ?? throw new ArgumentException("nothing shows " + target);
            if (item.Press == null || item.Text.EndsWith("(disabled)"))
                throw new InvalidOperationException("nothing to press at " + target);
            // While the app has switched input off (during its animations) a touch on its pages reaches nothing.
            if (item.Element != null && (Application.Current.MainPage as DordarioNavigationPage)?.IsUserInteractionEnable == false)
                throw new InvalidOperationException("the app takes no input now");
            item.Press();
        }

        // "N VALUE": a finger drags slider N to VALUE, so its drag and value events run as on the phone.
        public void Slide(string argument)
        {
            if (Dialogs.Top != null)
                throw new InvalidOperationException("an alert is on top");
            var parts = argument.Split(' ');
            var slider = mItems[int.Parse(parts[0]) - 1].Element as Slider ?? throw new ArgumentException("no slider at " + parts[0]);
            ((ISliderController)slider).SendDragStarted();
            ((IElementController)slider).SetValueFromRenderer(Slider.ValueProperty, double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture));
            ((ISliderController)slider).SendDragCompleted();
        }

        public void Type(string text)
        {
            // On a phone, keys reach only the focused entry. Here the text goes to the focused
            // entry if there is one, and otherwise to the first listed entry. It replaces the
            // whole text at once, so TextChanged runs once rather than once per key, and Completed
            // follows straight after.
            var entry = mItems.Select(i => i.Element).OfType<Entry>().OrderByDescending(e => e.IsFocused).First();
            entry.Text = text;
            ((IEntryController)entry).SendCompleted();
        }

        // Inside a list row (inRow) nothing is laid out, so a press is looked for from the element up to its row.
        private static void Collect(Element element, List<(Point, Item)> found, bool inRow = false)
        {
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0))
                return;
            string text = null;
            switch (element)
            {
                case Label label: text = Quote(label.Text ?? label.FormattedText?.ToString()); break;
                case Button button: text = "button " + Quote(button.Text); break;
                case Image image: text = image.Source is FileImageSource file && file.File != null ? "image " + file.File : null; break;
                case Switch toggle: text = "switch " + (toggle.IsToggled ? "on" : "off"); break;
                case DordarioCheckbox checkbox: text = "checkbox " + (checkbox.IsChecked ? "[x] " : "[ ] ") + Quote(checkbox.Label.Text); break;
                case Entry entry: text = "entry " + Quote(entry.Text ?? entry.Placeholder); break;
                case Slider slider: text = "slider " + slider.Value; break;
                case WebView web: text = "web"; break;
                case Picker picker: text = "picker " + Quote(picker.SelectedItem?.ToString()); break;
            }
            if (text != null)
            {
                var at = Position(element);
                var size = ((VisualElement)element).Bounds.Size;
                var centre = new Point(at.X + size.Width / 2, at.Y + size.Height / 2);
                var press = FindPress(inRow ? element : HitTest(Application.Current.MainPage, centre) ?? element, centre, out var enabled);
                found.Add((at, new Item { Element = element, Press = press, Text = text + (press != null && !enabled ? " (disabled)" : "") }));
                if (element is DordarioCheckbox)
                    return;
            }
            if (element is ListView list)
            {
                CollectCells(list, found);
                return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                Collect(child, found, inRow);
            }
        }

        private static void CollectCells(ListView list, List<(Point, Item)> found)
        {
            var origin = Position(list);
            int row = 0;
            void Add(Cell cell, int group, int index)
            {
                var texts = new List<(Point, Item)>();
                if (cell is ViewCell viewCell && viewCell.View != null)
                    Collect(viewCell.View, texts, true);
                else if (cell is TextCell textCell)
                    texts.Add((Point.Zero, new Item { Text = Quote(textCell.Text) }));
                var label = string.Join(" ", texts.Where(t => t.Item2.Press == null).Select(t => t.Item2.Text));
                var at = new Point(origin.X, origin.Y + row++);
                found.Add((at, new Item { Element = cell, Text = "cell " + label, Press = () => list.NotifyRowTapped(group, index, cell) }));
                // A control inside the row takes its own tap and gets its own number, listed after the row.
                found.AddRange(texts.Where(t => t.Item2.Press != null).Select(t => (at, t.Item2)));
            }
            var templated = list.TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < templated.Count; g++)
                {
                    var group = ((ITemplatedItemsList<Cell>)templated).GetGroup(g);
                    for (int i = 0; i < group.Count; i++)
                        Add(group[i], g, i);
                }
            }
            else
            {
                for (int i = 0; i < templated.Count; i++)
                    Add(templated[i], 0, i);
            }
        }

        // The element a finger at that point touches: the topmost visible one there that takes
        // input (a control, a view with a tap gesture, or a plain box laid over others as a cover);
        // labels, images and layouts let the touch through to what lies beneath.
        private static Element HitTest(Element element, Point point)
        {
            if (element is VisualElement visual)
            {
                if (!visual.IsVisible || visual.Opacity <= 0 || visual.InputTransparent)
                    return null;
                var at = Position(element);
                if (!(element is Page) && !new Rectangle(at, visual.Bounds.Size).Contains(point))
                    return null;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.Reverse())
            {
                var hit = HitTest(child, point);
                if (hit != null)
                    return hit;
            }
            var takesInput = element is IDordarioTappable || element is Button || element is BoxView || element is InputView
                || element is Switch || element is Slider || element is WebView || element is Picker || element is EvtaBex.CardNavigationControl
                || (element as View)?.GestureRecognizers.Count > 0;
            return takesInput ? element : null;
        }

        // The nearest control that takes the tap: a kit control, a Forms button, a tap gesture, an entry
        // (focused, as its renderer does), or the home cards, which take the touch at that point in
        // their own coordinates.
        private static Action FindPress(Element element, Point point, out bool enabled)
        {
            for (var e = element; e != null && !(e is Page) && !(e is Cell); e = e.Parent)
            {
                var visual = e as VisualElement;
                enabled = visual == null || visual.IsEnabled;
                if (e is IDordarioTappable tappable)
                    return tappable.SendTap;
                if (e is Button button)
                    return ((IButtonController)button).SendClicked;
                if (e is Picker picker)
                    return () => Choose(picker);
                var gesture = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (gesture != null)
                    return () => gesture.SendTapped((View)e);
                if (e is Entry entry)
                    return () => ((IElementController)entry).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                if (e is EvtaBex.CardNavigationControl cards)
                {
                    var p = point.Offset(-Position(cards).X, -Position(cards).Y);
                    return () => { cards.OnDown(p); cards.OnClick(p, p); };
                }
            }
            enabled = true;
            return null;
        }

        // A picker opens its list as a sheet; the item chosen becomes its selection.
        private static void Choose(Picker picker)
        {
            var items = picker.Items.ToList();
            // The Forms picker renderer on Android opens a dialog with a scrolling number picker.
            // Here the list is shown as an action sheet with a Cancel button instead. A choice
            // sets SelectedIndex at once; Cancel, or any answer not among the items, finds index
            // -1 and leaves the selection unchanged.
            var sheet = new ActionSheetArguments(picker.Title, "Cancel", null, items);
            sheet.Result.Task.ContinueWith(t => { var index = items.IndexOf(t.Result); if (index >= 0) picker.SelectedIndex = index; }, System.Threading.Tasks.TaskContinuationOptions.ExecuteSynchronously);
            Dialogs.Open.Add(sheet);
        }

        private static Point Position(Element element)
        {
            double x = 0, y = 0;
            for (var e = element as VisualElement; e != null; e = e.Parent as VisualElement)
            {
                x += e.Bounds.X + e.TranslationX;
                y += e.Bounds.Y + e.TranslationY;
            }
            return new Point(x, y);
        }

        private static string Quote(string text) => '"' + (text ?? "").Replace("\n", " ") + '"';
    }
}
