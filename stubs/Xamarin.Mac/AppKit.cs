// Stand-in for Xamarin.Mac's AppKit controls and controllers: only the members that the program
// calls, with Xamarin.Mac's signatures. It draws nothing; Host.cs shows them as text.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace AppKit
{
    public enum NSAlertStyle : ulong { Informational = 1, Critical = 2 }

    public enum NSCellStateValue : long { Off = 0, On = 1 }

    public enum NSWindowButton : ulong { CloseButton }

    public enum NSImageName { Caution }

    public class NSImage : NSObject
    {
        public static NSImage ImageNamed(NSImageName name) => new NSImage();
    }

    public class NSView : NSObject
    {
        internal readonly List<NSView> Subviews = new List<NSView>();
        internal string Name;
        internal NSTabViewItem TabItem;

        public NSView() { }

        public virtual bool Hidden { get; set; }

        public NSView Superview { get; internal set; }

        public NSWindow Window { get; internal set; }

        internal void AddSubview(NSView view)
        {
            view.Superview = this;
            Subviews.Add(view);
        }
    }

    public class NSControl : NSView
    {
        internal NSObject TargetObject;
        internal string ActionSelector;
        internal Action<NSObject> Segue;

        public virtual bool Enabled { get; set; } = true;

        public virtual string StringValue { get; set; } = "";

        public event EventHandler Activated;

        /// <summary>Sends the control's action to its target, or performs its segue.</summary>
        internal void SendAction()
        {
            Activated?.Invoke(this, EventArgs.Empty);
            if (Segue != null)
            {
                Segue(this);
                return;
            }
            if (TargetObject == null || ActionSelector == null)
                return;
            // The target's method is found by reflection, as the first one carrying an Action
            // attribute with this selector, not through the Objective-C runtime. An exception
            // thrown inside it is rethrown as itself rather than wrapped.
            var method = TargetObject.GetType()
                .GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                .FirstOrDefault(m => m.GetCustomAttributes(typeof(ActionAttribute), true).Cast<ActionAttribute>().Any(a => a.Selector == ActionSelector));
            if (method == null)
                throw new MissingMethodException(TargetObject.GetType().Name, ActionSelector);
            try
            {
                method.Invoke(TargetObject, new object[] { this });
            }
            catch (System.Reflection.TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    public class NSButton : NSControl
    {
        internal string Kind = "push";

        public virtual string Title { get; set; } = "";

        public virtual NSCellStateValue State { get; set; }

        public static NSButton CreateCheckbox(string title, Action action)
        {
            var button = new NSButton { Kind = "check", Title = title };
            button.Activated += (sender, e) => action();
            return button;
        }

        /// <summary>A click: a check box flips, a radio button turns on, then the action goes.</summary>
        public void PerformClick(NSObject sender)
        {
            if (Kind == "check")
                State = State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
            else if (Kind == "radio")
                State = NSCellStateValue.On;
            SendAction();
        }
    }

    public class NSTextField : NSControl
    {
        public bool Editable { get; set; }

        internal bool Secure;

        public static NSTextField CreateLabel(string text) => new NSTextField { StringValue = text ?? "" };
    }

    public class NSMenuItem : NSObject
    {
        public NSMenuItem(string title) { Title = title; }

        public string Title { get; }
    }

    public class NSPopUpButton : NSButton
    {
        internal readonly List<NSMenuItem> Items = new List<NSMenuItem>();
        int selected = -1;

        public NSMenuItem SelectedItem => selected >= 0 && selected < Items.Count ? Items[selected] : null;

        public nint IndexOfSelectedItem => selected;

        public void RemoveAllItems()
        {
            Items.Clear();
            selected = -1;
        }

        public void AddItem(string title)
        {
            // A repeated title is added again here, whereas AppKit's addItemWithTitle first
            // removes an existing item with that title.
            Items.Add(new NSMenuItem(title));
            if (selected < 0)
                selected = 0;
        }

        public void SelectItem(string title) => selected = Items.FindIndex(i => i.Title == title);
    }

    public class NSProgressIndicator : NSView
    {
        internal bool Bar;
        internal bool Animating;

        public double DoubleValue { get; set; }

        public double MaxValue { get; set; } = 100;

        public void StartAnimation(NSObject sender) => Animating = true;

        public void StopAnimation(NSObject sender) => Animating = false;
    }

    public class NSBox : NSView
    {
        public string Title { get; set; } = "";
    }

    public class NSTabViewItem : NSObject
    {
        public string Identifier { get; set; }

        public NSView View { get; set; }
    }

    public class NSTabView : NSView
    {
        internal readonly List<NSTabViewItem> Items = new List<NSTabViewItem>();

        public NSTabViewItem Selected { get; private set; }

        public void Select(NSTabViewItem item) => Selected = item;
    }

    public class NSTableColumn : NSObject
    {
        public string Identifier { get; set; }

        public string Title { get; set; }
    }

    public class NSTableViewDataSource : NSObject
    {
        public virtual nint GetRowCount(NSTableView tableView) => 0;
    }

    public class NSTableViewDelegate : NSObject
    {
        public virtual NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row) => null;
    }

    public class NSTableView : NSControl
    {
        internal readonly List<NSTableColumn> Columns = new List<NSTableColumn>();

        public NSTableViewDataSource DataSource { get; set; }

        public NSTableViewDelegate Delegate { get; set; }

        public NSIndexSet SelectedRows { get; internal set; } = new NSIndexSet();

        /// <summary>
        /// Nothing is cached, so there is nothing to reload: Host reads every row from the data
        /// source and delegate each time it prints the table.
        /// </summary>
        public virtual void ReloadData() { }
    }

    public class NSOutlineViewDataSource : NSObject
    {
        public virtual nint GetChildrenCount(NSOutlineView outlineView, NSObject item) => 0;

        public virtual NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item) => null;

        public virtual bool ItemExpandable(NSOutlineView outlineView, NSObject item) => false;
    }

    public class NSOutlineViewDelegate : NSObject
    {
        public virtual NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) => null;
    }

    public class NSOutlineView : NSTableView
    {
        internal readonly HashSet<NSObject> Expanded = new HashSet<NSObject>();

        public new NSOutlineViewDataSource DataSource { get; set; }

        public new NSOutlineViewDelegate Delegate { get; set; }

        /// <summary>Expands the item, and with expandChildren every item below it.</summary>
        public void ExpandItem(NSObject item, bool expandChildren)
        {
            if (item == null || DataSource == null)
                return;
            Expanded.Add(item);
            if (!expandChildren)
                return;
            for (nint i = 0; i < DataSource.GetChildrenCount(this, item); i++)
                ExpandItem(DataSource.GetChild(this, i, item), true);
        }
    }

    public class NSWindow : NSObject
    {
        public string Title { get; set; } = "";

        public NSView ContentView { get; internal set; }

        /// <summary>
        /// Each call gives a new button attached to no window, unlike AppKit, which returns the
        /// window's own button.
        /// </summary>
        public NSButton StandardWindowButton(NSWindowButton button) => new NSButton();
    }

    public class NSViewController : NSObject
    {
        public NSViewController(IntPtr handle) : base(handle) { }

        public NSView View { get; set; }

        public virtual NSObject RepresentedObject { get; set; }

        public virtual void ViewDidLoad() { }

        public virtual void ViewWillAppear() { }

        public virtual void ViewWillDisappear() { }

        public virtual void PrepareForSegue(NSStoryboardSegue segue, NSObject sender) { }

        /// <summary>
        /// Only controllers that Host opened as sheets through a segue are closed; any other
        /// controller is ignored.
        /// </summary>
        public void DismissViewController(NSViewController controller) => Host.DismissSheet(controller);
    }

    public class NSStoryboardSegue : NSObject
    {
        public NSStoryboardSegue(string identifier, NSObject destination)
        {
            Identifier = identifier;
            DestinationController = destination;
        }

        public string Identifier { get; }

        public NSObject DestinationController { get; }
    }

    public class NSApplicationDelegate : NSObject
    {
        public virtual void DidFinishLaunching(NSNotification notification) { }

        public virtual void WillTerminate(NSNotification notification) { }
    }

    public class NSApplication : NSObject
    {
        /// <summary>Sets the calling thread up as the main thread, with its synchronization context.</summary>
        public static void Init() => Host.Init();

        /// <summary>Loads the main storyboard, shows the window and runs the main loop.</summary>
        public static void Main(string[] args) => Host.Run(args);
    }

    /// <summary>A modal alert: printed, and answered from the next input line.</summary>
    public class NSAlert : NSObject
    {
        readonly List<string> buttons = new List<string>();

        public string MessageText { get; set; } = "";

        public string InformativeText { get; set; } = "";

        public NSImage Icon { get; set; }

        public NSAlertStyle AlertStyle { get; set; }

        public NSButton AddButton(string title)
        {
            buttons.Add(title);
            return new NSButton { Title = title };
        }

        /// <summary>
        /// As in AppKit, the first button returns 1000 (NSAlertFirstButtonReturn) and each later
        /// button adds one. With buttons Save and Cancel, typing cancel gives 1001, and an empty
        /// line gives 1000.
        /// </summary>
        public nint RunModal()
        {
            var titles = buttons.Count > 0 ? buttons : new List<string> { "OK" };
            Host.Print("Alert: " + MessageText);
            if (!string.IsNullOrEmpty(InformativeText))
                Host.Print("  " + InformativeText);
            Host.Print("  Buttons: " + string.Join(" | ", titles) + "  (type a title; empty line: " + titles[0] + ")");
            while (true)
            {
                string answer = Host.NextLine();
                if (string.IsNullOrWhiteSpace(answer))
                    return 1000;
                int index = titles.FindIndex(t => string.Equals(t, answer.Trim(), StringComparison.OrdinalIgnoreCase));
                if (index >= 0)
                    return 1000 + index;
                Host.Print("  The alert is waiting: answer " + string.Join(" or ", titles));
            }
        }
    }

    /// <summary>A modal open panel: asks for paths on the next input line, separated by ';'.</summary>
    public class NSOpenPanel : NSObject
    {
        public static NSOpenPanel OpenPanel => new NSOpenPanel();

        public bool CanChooseFiles { get; set; } = true;

        public bool CanChooseDirectories { get; set; }

        public bool AllowsMultipleSelection { get; set; }

        public NSUrl[] Urls { get; private set; } = Array.Empty<NSUrl>();

        public NSUrl Url => Urls.FirstOrDefault();

        public nint RunModal()
        {
            string what = CanChooseDirectories && !CanChooseFiles ? "folder" : "file";
            Host.Print("Open panel: choose " + (AllowsMultipleSelection ? what + "s (paths separated by ';')" : "a " + what) + "; empty line cancels");
            // Paths are taken as typed, with no check that they exist or are files or folders as
            // the flags ask, which AppKit's panel enforces. The result is 1 (NSModalResponseOK)
            // when at least one path is given, else 0 (cancel).
            string answer = Host.NextLine();
            Urls = (answer ?? "").Split(';').Select(p => p.Trim()).Where(p => p.Length > 0).Select(NSUrl.FromFilename).ToArray();
            return Urls.Length == 0 ? 0 : 1;
        }
    }
}
