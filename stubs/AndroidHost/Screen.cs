// Stands in for the phone's screen and touch: reads the page in front (its title, visible labels, buttons
// and entries, the commands of its binding context) and runs a command or sets a property as a touch would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Android.App;
using Xamarin.Forms;

namespace AndroidHost
{
    internal static class Screen
    {
        public static Page CurrentPage()
        {
            return Front(Xamarin.Forms.Application.Current?.MainPage);
        }

        private static Page Front(Page page)
        {
            if (page == null)
                return null;
            var modal = page.Navigation.ModalStack.LastOrDefault();
            if (modal != null && modal != page)
                return Front(modal);
            switch (page)
            {
                case NavigationPage navigation:
                    return Front(navigation.CurrentPage);
                case MasterDetailPage masterDetail:
                    return Front(masterDetail.IsPresented ? masterDetail.Master : masterDetail.Detail);
                case TabbedPage tabbed:
                    return tabbed.CurrentPage == null ? tabbed : Front(tabbed.CurrentPage);
                default:
                    return page;
            }
        }

        public static void Print(Activity activity, int? pendingPick)
        {
            var page = CurrentPage();
            Console.WriteLine();
            if (page == null)
            {
                Console.WriteLine("=== (no page)");
                return;
            }

            Console.WriteLine($"=== {page.GetType().Name}" + (string.IsNullOrEmpty(page.Title) ? string.Empty : $" \"{page.Title}\""));
            Walk(page, 1);
            var commands = CommandNames(page.BindingContext).ToList();
            if (commands.Any())
                Console.WriteLine("  commands: " + string.Join(", ", commands));
            foreach (var dialog in AlertDialog.Showing)
                Console.WriteLine($"  [dialog] {dialog.Title}: {dialog.Message}  answer with one of: " + string.Join(" | ", dialog.Choices));
            if (pendingPick.HasValue)
                Console.WriteLine($"  [file picker {pendingPick}] type the path of a file (or cancel)");
            Console.Write("> ");
        }

        private static void Walk(Element element, int depth)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;

            var indent = new string(' ', depth * 2);
            switch (element)
            {
                case Label label:
                    var text = label.Text ?? label.FormattedText?.ToString();
                    if (!string.IsNullOrWhiteSpace(text))
                        Console.WriteLine($"{indent}label: {text}");
                    return;
                case Button button:
                    Console.WriteLine($"{indent}button: {button.Text}" + CommandOf(button.Command, button.CommandParameter));
                    return;
                case Entry entry:
                    Console.WriteLine($"{indent}entry: \"{entry.Text}\"" + (string.IsNullOrEmpty(entry.Placeholder) ? string.Empty : $" ({entry.Placeholder})"));
                    return;
                case SearchBar search:
                    Console.WriteLine($"{indent}entry: \"{search.Text}\"" + (string.IsNullOrEmpty(search.Placeholder) ? string.Empty : $" ({search.Placeholder})"));
                    return;
                case Switch toggle:
                    Console.WriteLine($"{indent}switch: " + (toggle.IsToggled ? "on" : "off"));
                    return;
                case Picker picker:
                    Console.WriteLine($"{indent}picker: {picker.SelectedItem}");
                    return;
                case ListView list:
                    WalkList(list, depth);
                    return;
                case TextCell textCell:
                    Console.WriteLine($"{indent}item: {textCell.Text} {textCell.Detail}");
                    return;
                case ViewCell viewCell:
                    if (viewCell.View != null)
                        Walk(viewCell.View, depth);
                    // A long press shows the cell's context actions.
                    if (viewCell.ContextActions.Any())
                        Console.WriteLine($"{indent}long press: " + string.Join(" | ", viewCell.ContextActions.Select(m => m.Text)));
                    return;
            }

            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, depth);
        }

        /// <summary>
        /// What a finger can touch: buttons, and views with a tap gesture, each with its text, command and parameter.
        /// </summary>
        private static IEnumerable<Tuple<string, ICommand, object>> Touchables(Element element)
        {
            if (element == null || (element is VisualElement visual && !visual.IsVisible))
                yield break;
            if (element is Button button)
            {
                // Only a button with a command counts as touchable. The touch runs that command
                // directly, so Clicked and Pressed are not raised and IsEnabled is not checked,
                // unlike a tap on a phone.
                if (button.Command != null)
                    yield return Tuple.Create(button.Text?.Trim(), button.Command, button.CommandParameter);
                yield break;
            }
            if (element is Cell withActions)
            {
                foreach (var action in withActions.ContextActions.Where(m => m.Command != null))
                    yield return Tuple.Create(action.Text?.Trim(), action.Command, action.CommandParameter);
            }
            if (element is View view)
            {
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.Command != null))
                    yield return Tuple.Create(FirstText(view) ?? IconName(view), tap.Command, tap.CommandParameter);
            }
            var children = element is ListView list ? list.TemplatedItems.Cast<Element>()
                : element is ViewCell cell ? new Element[] { cell.View }
                : ((IElementController)element).LogicalChildren;
            foreach (var child in children.ToList())
                foreach (var t in Touchables(child))
                    yield return t;
        }

        /// <summary>A touchable without text is named by its image file (`ic_edit 2` = the 2nd visible edit icon).</summary>
        private static string IconName(Element element)
        {
            var image = new[] { element }.Concat(element.Descendants()).OfType<Image>().FirstOrDefault();
            return image?.Source is FileImageSource file ? System.IO.Path.GetFileNameWithoutExtension(file.File) : null;
        }

        private static bool Shown(Element element)
        {
            for (; element != null; element = element.Parent)
                if (element is VisualElement visual && !visual.IsVisible)
                    return false;
            return true;
        }

        private static string FirstText(Element element)
        {
            if (element is Label label)
                return (label.Text ?? label.FormattedText?.ToString())?.Trim();
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                var text = FirstText(child);
                if (!string.IsNullOrEmpty(text))
                    return text;
            }
            return null;
        }

        private static void WalkList(ListView list, int depth)
        {
            var indent = new string(' ', depth * 2);
            var index = 0;
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < list.TemplatedItems.Count; g++)
                {
                    var group = ((ITemplatedItemsList<Cell>)list.TemplatedItems).GetGroup(g);
                    Console.WriteLine($"{indent}group {g}: {group.HeaderContent?.BindingContext}");
                    foreach (var cell in group.ToList())
                    {
                        Console.WriteLine($"{indent} #{index++}");
                        Walk(cell, depth + 1);
                    }
                }
                return;
            }

            foreach (var cell in list.TemplatedItems.ToList())
            {
                Console.WriteLine($"{indent}#{index++}");
                Walk(cell, depth + 1);
            }
        }

        /// <summary>
        /// The input line that runs a button's command, when the command is one of the page's.
        /// </summary>
        private static string CommandOf(ICommand command, object parameter)
        {
            if (command == null)
                return string.Empty;
            var context = CurrentPage()?.BindingContext;
            var name = CommandNames(context).FirstOrDefault(n => ReferenceEquals(Resolve(context, n, out _), command));
            if (name == null)
                return string.Empty;
            return parameter is string || (parameter != null && parameter.GetType().IsPrimitive)
                ? $"  [{name} {parameter}]"
                : $"  [{name}]";
        }

        /// <summary>
        /// The commands of the binding context, and of the part view models it holds (as Part.Command).
        /// </summary>
        private static IEnumerable<string> CommandNames(object context)
        {
            if (context == null)
                yield break;
            foreach (var property in Properties(context))
            {
                if (typeof(ICommand).IsAssignableFrom(property.PropertyType))
                    yield return property.Name;
            }

            foreach (var property in Properties(context))
            {
                if (!typeof(INotifyPropertyChanged).IsAssignableFrom(property.PropertyType) || typeof(ICommand).IsAssignableFrom(property.PropertyType))
                    continue;
                object part;
                try
                {
                    part = property.GetValue(context);
                }
                catch
                {
                    continue;
                }
                if (part == null)
                    continue;
                foreach (var inner in Properties(part).Where(p => typeof(ICommand).IsAssignableFrom(p.PropertyType)))
                    yield return property.Name + "." + inner.Name;
            }
        }

        private static IEnumerable<PropertyInfo> Properties(object o)
        {
            return o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0 && p.CanRead);
        }

        private static object Resolve(object context, string path, out PropertyInfo last)
        {
            last = null;
            object current = context;
            object owner = null;
            foreach (var name in path.Split('.'))
            {
                if (current == null)
                    return null;
                last = current.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (last == null)
                    return null;
                owner = current;
                current = last.GetValue(current);
            }
            return current;
        }

        public static void RunCommand(Activity activity, string name, string argument)
        {
            // `#n` touches the n-th row of the page's list (as printed): the list selects its item.
            var list = CurrentPage()?.Descendants().OfType<ListView>().FirstOrDefault(l => l.IsVisible && !l.IsGroupingEnabled);
            if (list != null && name.StartsWith("#", StringComparison.Ordinal) && int.TryParse(name.Substring(1), out var row)
                && row >= 0 && row < list.TemplatedItems.Count)
            {
                // Setting SelectedItem raises ItemSelected but not ItemTapped, while a tap on a
                // phone raises both.
                list.SelectedItem = list.TemplatedItems[row].BindingContext;
                return;
            }

            var context = CurrentPage()?.BindingContext;
            // A command of the binding context runs by name even when no control on the page is
            // bound to it, which a touch on a phone cannot do.
            var command = context == null ? null : Resolve(context, name, out _) as ICommand;
            if (command == null)
            {
                // Else a touch on the visible button of that text (the n-th one of several, counted from 1).
                // (or the touchable view, e.g. a tab header, around a label of that text).
                var line = argument == null ? name : name + " " + argument;
                var touchables = Touchables(CurrentPage()).ToList();
                var matches = touchables.Where(t => string.Equals(t.Item1, line, StringComparison.OrdinalIgnoreCase)).ToList();
                var nth = 0;
                if (!matches.Any() && argument != null && int.TryParse(argument, out var n))
                {
                    matches = touchables.Where(t => string.Equals(t.Item1, name, StringComparison.OrdinalIgnoreCase)).ToList();
                    nth = n - 1;
                }
                if (nth < 0 || nth >= matches.Count)
                {
                    Console.WriteLine($"[host] no command or button {line} on this page; touchable: "
                        + string.Join(", ", touchables.Select(t => t.Item1 ?? "(no text)").Distinct()));
                    return;
                }
                if (matches[nth].Item2.CanExecute(matches[nth].Item3))
                    matches[nth].Item2.Execute(matches[nth].Item3);
                return;
            }

            var parameterType = command.GetType().IsGenericType ? command.GetType().GetGenericArguments()[0] : typeof(string);
            var parameter = argument == null ? null : Convert(context, parameterType, argument);
            if (command.CanExecute(parameter))
                command.Execute(parameter);
            else
                Console.WriteLine($"[host] {name} cannot run now");
        }

        public static void SetProperty(Activity activity, string path, string value)
        {
            var context = CurrentPage()?.BindingContext;
            if (context == null)
            {
                Console.WriteLine("[host] the page has no binding context");
                return;
            }

            var ownerPath = path.Contains('.') ? path.Substring(0, path.LastIndexOf('.')) : null;
            var owner = ownerPath == null ? context : Resolve(context, ownerPath, out _);
            var property = owner?.GetType().GetProperty(path.Split('.').Last(), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            // `set entry text` (`set entry#2 text`): types into the (n-th) visible entry, as the keyboard does.
            var entry = property == null && path.StartsWith("entry", StringComparison.Ordinal)
                ? CurrentPage().Descendants().OfType<Entry>().Where(Shown).ElementAtOrDefault(path.Contains('#') ? int.Parse(path.Substring(6)) - 1 : 0)
                : null;
            if (entry != null)
            {
                // The whole text is set at once, so TextChanged is raised once rather than once
                // per key, and Completed is not raised as the keyboard's return key would raise
                // it.
                entry.Text = value;
                return;
            }
            if (property == null || !property.CanWrite)
            {
                Console.WriteLine($"[host] no settable property {path}");
                return;
            }

            property.SetValue(owner, Convert(context, property.PropertyType, value));
        }

        /// <summary>
        /// Text to the type wanted; an object type is picked from the lists of the binding context by its index
        /// (#n or n) or by its text.
        /// </summary>
        private static object Convert(object context, Type type, string text)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(string) || target == typeof(object))
                return text;
            var converter = TypeDescriptor.GetConverter(target);
            if (converter.CanConvertFrom(typeof(string)) && target != typeof(object))
            {
                try
                {
                    return converter.ConvertFromString(null, CultureInfo.InvariantCulture, text);
                }
                catch (Exception)
                {
                    if (target.IsPrimitive || target.IsEnum || target == typeof(DateTime) || target == typeof(Guid))
                        throw;
                }
            }

            var items = Properties(context)
                .Where(p => typeof(IEnumerable).IsAssignableFrom(p.PropertyType) && p.PropertyType != typeof(string))
                .SelectMany(p => (p.GetValue(context) as IEnumerable)?.Cast<object>().Where(target.IsInstanceOfType) ?? Enumerable.Empty<object>())
                .Distinct()
                .ToList();
            if (int.TryParse(text.TrimStart('#'), out var index) && index >= 0 && index < items.Count)
                return items[index];
            var match = items.FirstOrDefault(i => string.Equals(i.ToString(), text, StringComparison.OrdinalIgnoreCase)
                || Properties(i).Where(p => p.PropertyType == typeof(string)).Any(p => string.Equals((string)p.GetValue(i), text, StringComparison.OrdinalIgnoreCase)));
            if (match == null)
                throw new ArgumentException($"no {target.Name} \"{text}\" on this page");
            return match;
        }
    }
}
