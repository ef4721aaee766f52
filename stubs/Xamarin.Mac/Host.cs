// Stand-in for the macOS host that Xamarin.Mac runs the program in. It draws nothing: it loads
// Info.plist and the main storyboard, builds the window's views as objects, runs the main loop
// on the main thread, and reads typed commands (show, click, set, toggle, select, quit).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Foundation;

namespace AppKit
{
    static class Host
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly BlockingCollection<object> queue = new BlockingCollection<object>();
        static readonly object endOfInput = new object();
        static readonly List<NSViewController> sheets = new List<NSViewController>();
        static bool ended;
        static Dictionary<string, XElement> elements;
        static NSWindow window;

        /// <summary>Posts callbacks of this context to the main loop, as AppKit's main queue does.</summary>
        class MainLoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Host.Post(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }

        internal static void Init()
        {
            SynchronizationContext.SetSynchronizationContext(new MainLoopContext());
        }

        internal static void Post(Action action) => queue.Add(action);

        internal static void Print(string line) => Console.WriteLine(line);

        internal static void Run(string[] args)
        {
            if (!(SynchronizationContext.Current is MainLoopContext))
                Init();
            // Where Xamarin.Mac hands control to the Cocoa run loop, this runs its own. A
            // background thread feeds stdin lines into the queue, and this thread takes them as
            // commands until quit or the end of input, then exits the process.
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    queue.Add(line);
                queue.Add(endOfInput);
            }) { IsBackground = true }.Start();

            string dir = AppContext.BaseDirectory;
            var plist = XDocument.Load(Path.Combine(dir, "Info.plist"));
            var key = plist.Descendants("key").First(k => k.Value == "NSMainStoryboardFile");
            // This reads the source .storyboard XML beside the program, named by the plist's
            // NSMainStoryboardFile value, not the compiled storyboard in an app bundle's
            // resources.
            var storyboard = XDocument.Load(Path.Combine(dir, ((XElement)key.NextNode).Value + ".storyboard"));
            elements = storyboard.Descendants().Where(e => e.Attribute("id") != null).GroupBy(e => (string)e.Attribute("id")).ToDictionary(g => g.Key, g => g.First());

            var application = storyboard.Descendants("application").First();
            var delegateElement = elements[Outlets(application).First(o => o.Property == "delegate").Destination];
            var appDelegate = (NSApplicationDelegate)Activator.CreateInstance(FindType((string)delegateElement.Attribute("customClass")));

            var windowController = elements[(string)storyboard.Root.Attribute("initialViewController")];
            window = new NSWindow { Title = (string)windowController.Element("window")?.Attribute("title") ?? "" };
            var content = windowController.Element("connections").Elements("segue").First(s => (string)s.Attribute("relationship") == "window.shadowedContentViewController");
            var controller = Instantiate(elements[(string)content.Attribute("destination")]);
            window.ContentView = controller.View;
            Safely(controller.ViewWillAppear);
            Safely(() => appDelegate.DidFinishLaunching(new NSNotification()));
            PrintWindow();

            string line;
            while ((line = NextLine()?.Trim()) != null && line != "quit")
                Safely(() => Execute(line));
            Safely(controller.ViewWillDisappear);
            Safely(() => appDelegate.WillTerminate(new NSNotification()));
            Console.Out.Flush();
            Environment.Exit(0);
        }

        /// <summary>The next input line (a command, or a modal run's answer), running posted
        /// callbacks meanwhile; null at the end of input.</summary>
        internal static string NextLine()
        {
            while (!ended)
            {
                object item = queue.Take();
                if (item is Action action)
                    Safely(action);
                else if (item == endOfInput)
                    ended = true;
                else
                    return (string)item;
            }
            return null;
        }

        static void Safely(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Print("Exception: " + e.GetType().FullName + ": " + e.Message);
            }
        }

        static Type FindType(string name)
        {
            var types = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes());
            return types.FirstOrDefault(t => t.GetCustomAttribute<RegisterAttribute>()?.Name == name)
                ?? types.First(t => t.Name == name);
        }

        static IEnumerable<(string Property, string Destination)> Outlets(XElement element) =>
            (element.Element("connections")?.Elements("outlet") ?? Enumerable.Empty<XElement>())
                .Select(o => ((string)o.Attribute("property"), (string)o.Attribute("destination")));

        /// <summary>Makes a scene's controller through its IntPtr constructor and loads its view.</summary>
        static NSViewController Instantiate(XElement element)
        {
            var type = FindType((string)element.Attribute("customClass"));
            // Controllers get IntPtr.Zero as their handle, since no native object stands behind
            // them.
            var controller = (NSViewController)Activator.CreateInstance(type, new object[] { IntPtr.Zero });
            var objects = new Dictionary<string, object> { [(string)element.Attribute("id")] = controller };
            var controls = new List<(XElement, NSControl)>();
            controller.View = (NSView)Build(element.Elements("view").First(), null, objects, controls);

            foreach (var (property, destination) in Outlets(element))
            {
                var value = objects[destination];
                type.GetProperty(property, Members).SetValue(controller, value);
                if (value is NSView view && view.Name == null)
                    view.Name = property;
            }
            foreach (var (xml, control) in controls)
            {
                var connections = xml.Element("connections");
                var action = connections?.Element("action");
                if (action != null)
                {
                    control.TargetObject = objects.TryGetValue((string)action.Attribute("target"), out var target) ? (NSObject)target : controller;
                    control.ActionSelector = (string)action.Attribute("selector");
                }
                var segue = connections?.Element("segue");
                if (segue != null)
                    control.Segue = sender => PerformSegue(controller, (string)segue.Attribute("identifier"), (string)segue.Attribute("destination"), sender);
            }
            Safely(controller.AwakeFromNib);
            Safely(controller.ViewDidLoad);
            return controller;
        }

        static string Cell(XElement element, string attribute) =>
            (string)element.Elements().FirstOrDefault(e => (string)e.Attribute("key") == "cell")?.Attribute(attribute);

        /// <summary>Builds the view of one storyboard element and those nested in it.</summary>
        static object Build(XElement xml, NSView parent, Dictionary<string, object> objects, List<(XElement, NSControl)> controls)
        {
            object made = null;
            // Only the element kinds in this switch become objects. Any other element, such as a
            // scroll or clip view, makes nothing, and its children are attached to the nearest
            // built ancestor instead.
            switch (xml.Name.LocalName)
            {
                case "view":
                    made = new NSView();
                    break;
                case "button":
                    made = new NSButton { Title = Cell(xml, "title") ?? "", Kind = Cell(xml, "type") ?? "push", State = Cell(xml, "state") == "on" ? NSCellStateValue.On : NSCellStateValue.Off };
                    break;
                case "textField":
                case "secureTextField":
                    made = new NSTextField { StringValue = Cell(xml, "title") ?? "", Editable = Cell(xml, "editable") == "YES", Secure = xml.Name.LocalName == "secureTextField" };
                    break;
                case "popUpButton":
                    var popup = new NSPopUpButton();
                    foreach (var item in xml.Descendants("menuItem"))
                        popup.AddItem((string)item.Attribute("title"));
                    made = popup;
                    break;
                case "progressIndicator":
                    made = new NSProgressIndicator { Bar = (string)xml.Attribute("style") == "bar", MaxValue = (double?)xml.Attribute("maxValue") ?? 100 };
                    break;
                case "box":
                    made = new NSBox { Title = (string)xml.Attribute("title") ?? "" };
                    break;
                case "tabView":
                    made = new NSTabView();
                    break;
                case "tableView":
                    made = new NSTableView();
                    break;
                case "outlineView":
                    made = new NSOutlineView();
                    break;
                case "tabViewItem":
                    var tabs = (NSTabView)parent;
                    var tab = new NSTabViewItem { Identifier = (string)xml.Attribute("identifier") };
                    objects[(string)xml.Attribute("id")] = tab;
                    tabs.Items.Add(tab);
                    tab.View = (NSView)Build(xml.Element("view"), null, objects, controls);
                    tab.View.Superview = tabs;
                    tab.View.TabItem = tab;
                    if (tabs.Selected == null)
                        tabs.Select(tab);
                    return tab;
                case "tableColumn":
                    var column = new NSTableColumn { Identifier = (string)xml.Attribute("identifier"), Title = (string)xml.Element("tableHeaderCell")?.Attribute("title") };
                    objects[(string)xml.Attribute("id")] = column;
                    ((NSTableView)parent).Columns.Add(column);
                    return column;
                case "connections":
                    return null;
            }
            var view = made as NSView;
            if (view != null)
            {
                objects[(string)xml.Attribute("id")] = view;
                view.Hidden = (string)xml.Attribute("hidden") == "YES";
                view.Window = window;
                parent?.AddSubview(view);
                if (view is NSControl control)
                {
                    control.Enabled = Cell(xml, "enabled") != "NO" && (string)xml.Attribute("enabled") != "NO";
                    controls.Add((xml, control));
                }
            }
            foreach (var child in xml.Elements().Where(e => (string)e.Attribute("key") != "cell"))
                Build(child, view ?? parent, objects, controls);
            return made;
        }

        static void PerformSegue(NSViewController source, string identifier, string destination, NSObject sender)
        {
            // Every segue is shown as a sheet, whatever kind the storyboard gives it.
            // PrepareForSegue runs after the destination's view has loaded and before it appears.
            var controller = Instantiate(elements[destination]);
            source.PrepareForSegue(new NSStoryboardSegue(identifier, controller), sender);
            sheets.Add(controller);
            controller.ViewWillAppear();
            PrintWindow();
        }

        internal static void DismissSheet(NSViewController controller)
        {
            if (!sheets.Remove(controller))
                return;
            controller.ViewWillDisappear();
            Print("Sheet closed: " + controller.GetType().Name);
        }

        static IEnumerable<NSView> AllViews(NSView view)
        {
            yield return view;
            var children = view is NSTabView tabs ? tabs.Items.Select(i => i.View) : view.Subviews;
            foreach (var child in children.SelectMany(AllViews))
                yield return child;
        }

        static bool Visible(NSView view)
        {
            for (; view != null; view = view.Superview)
            {
                if (view.Hidden || (view.TabItem != null && ((NSTabView)view.Superview).Selected != view.TabItem))
                    return false;
            }
            return true;
        }

        static bool Named(NSView view, string name) => view.Name == name || (view is NSButton button && button.Title == name);

        /// <summary>Finds a control by outlet name or button title: the sheet's first, visible ones first.</summary>
        static NSView Find(string name)
        {
            var roots = Enumerable.Reverse(sheets).Select(s => s.View).Append(window.ContentView);
            // With no pointer, controls are picked by name. Open sheets are searched before the
            // window, newest first, and a visible match wins over a hidden one of the same name.
            var found = roots.SelectMany(AllViews).Where(v => Named(v, name)).OrderBy(v => Visible(v) ? 0 : 1).FirstOrDefault();
            if (found == null)
                Print("No control named " + name);
            else if (!Visible(found))
                Print(name + " is hidden and can't be used");
            else if (found is NSControl control && !control.Enabled)
                Print(name + " is disabled and can't be used");
            else
                return found;
            return null;
        }

        static void Execute(string line)
        {
            string command = line.Split(' ')[0];
            string rest = line.Substring(command.Length).Trim();
            string name = rest.Split(' ')[0];
            string argument = rest.Substring(name.Length).Trim();
            switch (command)
            {
                case "":
                    return;
                case "show":
                    PrintWindow();
                    return;
                case "click":
                    if (Find(rest) is NSButton button)
                        button.PerformClick(null);
                    return;
                case "set":
                    var control = Find(name);
                    if (control is NSPopUpButton popup)
                    {
                        if (popup.Items.All(i => i.Title != argument))
                        {
                            Print(name + " has no item " + argument);
                            return;
                        }
                        // Choosing a popup item sends its action as a user's choice would. Setting
                        // a field's text below sends no action and no change notification, unlike
                        // typing into a real field.
                        popup.SelectItem(argument);
                        popup.SendAction();
                    }
                    else if (control is NSTextField field)
                        field.StringValue = argument;
                    return;
                case "toggle":
                    if (Find(name) is NSTableView table && int.TryParse(argument, out int row))
                    {
                        var rows = Rows(table);
                        if (row < 0 || row >= rows.Count)
                            Print(name + " has no row " + row);
                        else if (rows[row].Views.FirstOrDefault() is NSButton box)
                            box.PerformClick(null);
                    }
                    return;
                case "select":
                    if (Find(name) is NSTableView selected)
                        selected.SelectedRows = new NSIndexSet(argument.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(r => (nuint)uint.Parse(r)));
                    return;
                default:
                    Print("Commands: show | click NAME | set NAME TEXT | toggle NAME ROW | select NAME ROW... | quit");
                    return;
            }
        }

        /// <summary>The rows a table shows through its data source and delegate; an outline view's expanded ones.</summary>
        static List<(int Depth, List<NSView> Views)> Rows(NSTableView table)
        {
            // Every row is built on each call, asking the data source and delegate afresh, where
            // AppKit asks only for rows on screen. The outline's top level is asked for with a
            // null item, as AppKit passes nil.
            var rows = new List<(int, List<NSView>)>();
            if (table is NSOutlineView outline)
            {
                void Add(NSObject parent, int depth)
                {
                    if (outline.DataSource == null)
                        return;
                    for (nint i = 0; i < outline.DataSource.GetChildrenCount(outline, parent); i++)
                    {
                        var item = outline.DataSource.GetChild(outline, i, parent);
                        rows.Add((depth, outline.Columns.Select(c => outline.Delegate?.GetView(outline, c, item)).ToList()));
                        if (outline.Expanded.Contains(item))
                            Add(item, depth + 1);
                    }
                }
                Add(null, 0);
            }
            else if (table.DataSource != null)
            {
                for (nint i = 0; i < table.DataSource.GetRowCount(table); i++)
                    rows.Add((0, table.Columns.Select(c => table.Delegate?.GetViewForItem(table, c, i)).ToList()));
            }
            return rows;
        }

        static string Text(NSView view) => view switch
        {
            NSButton b when b.Kind == "check" => (b.State == NSCellStateValue.On ? "[x] " : "[ ] ") + b.Title,
            NSButton b => b.Title,
            NSTextField f => f.StringValue,
            _ => "",
        };

        static void PrintWindow()
        {
            Print("== Window: " + window.Title + " ==");
            PrintView(window.ContentView, "");
            foreach (var sheet in sheets)
            {
                Print("== Sheet: " + sheet.GetType().Name + " ==");
                PrintView(sheet.View, "");
            }
            Print("== end ==");
        }

        static void PrintView(NSView view, string indent)
        {
            if (view == null || view.Hidden)
                return;
            string name = view.Name != null ? view.Name + " " : "";
            string disabled = view is NSControl c && !c.Enabled ? " (disabled)" : "";
            switch (view)
            {
                case NSTabView tabs:
                    Print(indent + "tabview " + name + "- tab: " + tabs.Selected?.Identifier);
                    PrintView(tabs.Selected?.View, indent);
                    return;
                case NSBox box:
                    Print(indent + "box " + name + "\"" + box.Title + "\"");
                    indent += "  ";
                    break;
                case NSPopUpButton popup:
                    Print(indent + "popup " + name + "\"" + popup.SelectedItem?.Title + "\"" + disabled + " of: " + string.Join(" | ", popup.Items.Select(i => i.Title)));
                    return;
                case NSButton button:
                    string state = button.Kind == "push" ? "" : ": " + (button.State == NSCellStateValue.On ? "on" : "off");
                    Print(indent + (button.Kind == "push" ? "button " : button.Kind == "check" ? "checkbox " : "radio ") + name + "\"" + button.Title + "\"" + state + disabled);
                    return;
                case NSTableView table:
                    var rows = Rows(table);
                    Print(indent + (table is NSOutlineView ? "outline " : "table ") + name + "- " + rows.Count + " row(s)" + (table.Columns.Count > 1 ? ": " + string.Join(" | ", table.Columns.Select(col => col.Title)) : ""));
                    for (int i = 0; i < rows.Count; i++)
                        Print(indent + "  " + i + (table.SelectedRows.Contains((nuint)i) ? "* " : "  ") + new string(' ', 2 * rows[i].Depth) + string.Join(" | ", rows[i].Views.Select(v => v == null ? "" : Text(v))));
                    return;
                case NSTextField field:
                    Print(indent + (field.Editable ? "field " : "label ") + name + "\"" + (field.Secure ? new string('*', field.StringValue.Length) : field.StringValue) + "\"" + disabled);
                    return;
                case NSProgressIndicator progress:
                    Print(indent + (progress.Bar ? "progress " + name + progress.DoubleValue + " of " + progress.MaxValue : "spinner " + name + (progress.Animating ? "spinning" : "stopped")));
                    return;
            }
            foreach (var child in view.Subviews)
                PrintView(child, indent);
        }
    }
}
