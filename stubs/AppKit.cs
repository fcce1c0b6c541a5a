// Stand-in for Xamarin.Mac's AppKit: only the members that the project calls. There is no screen:
// Host.cs reads a person's clicks and typing as commands on standard input and prints what shows.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace AppKit
{
    public enum NSCellStateValue
    {
        Mixed = -1,
        Off = 0,
        On = 1
    }

    public enum NSButtonType
    {
        Switch = 3,
        Radio = 4
    }

    public enum NSAlertStyle
    {
        Warning,
        Informational,
        Critical
    }

    public enum NSImageName
    {
        Caution
    }

    public enum NSWindowButton
    {
        CloseButton
    }

    public class NSImage : NSObject
    {
        /// <summary>
        /// Returns a blank image for any name, unlike AppKit, which gives the named system image.
        /// </summary>
        public static NSImage ImageNamed(NSImageName name)
        {
            return new NSImage();
        }
    }

    public class NSView : NSObject
    {
        public string Identifier { get; set; }
        public bool Hidden { get; set; }
        public NSView Superview { get; internal set; }
        public NSWindow Window { get; internal set; }
        internal List<NSObject> Children = new List<NSObject>();
    }

    public class NSControl : NSView
    {
        public event EventHandler Activated;
        internal Action<NSObject> Action;
        public bool Enabled { get; set; } = true;
        public virtual string StringValue { get; set; } = "";

        internal void Fire()
        {
            Activated?.Invoke(this, EventArgs.Empty);
            Action?.Invoke(this);
        }
    }

    public class NSTextField : NSControl
    {
    }

    public class NSSecureTextField : NSTextField
    {
    }

    public class NSButton : NSControl
    {
        internal NSButtonType? Type;
        public string Title { get; set; } = "";
        public NSCellStateValue State { get; set; }

        public void SetButtonType(NSButtonType type)
        {
            Type = type;
        }
    }

    public class NSButtonCell : NSObject
    {
    }

    public class NSMenuItem : NSObject
    {
        public string Title { get; set; }
    }

    public class NSPopUpButton : NSButton
    {
        internal List<NSMenuItem> Items = new List<NSMenuItem>();
        public nint IndexOfSelectedItem { get; internal set; } = -1;

        public NSMenuItem SelectedItem
        {
            get { return IndexOfSelectedItem < 0 ? null : Items[(int)IndexOfSelectedItem]; }
        }

        public void RemoveAllItems()
        {
            Items.Clear();
            IndexOfSelectedItem = -1;
        }

        public void AddItem(string title)
        {
            Items.Add(new NSMenuItem { Title = title });
            if (IndexOfSelectedItem < 0)
            {
                IndexOfSelectedItem = 0;
            }
        }
    }

    public class NSProgressIndicator : NSView
    {
        public double DoubleValue { get; set; }
        public double MaxValue { get; set; } = 100;

        /// <summary>
        /// Does nothing here, unlike AppKit, where it starts an indeterminate indicator spinning;
        /// StopAnimation likewise stops nothing.
        /// </summary>
        public void StartAnimation(NSObject sender)
        {
        }

        public void StopAnimation(NSObject sender)
        {
        }
    }

    public class NSBox : NSView
    {
    }

    public class NSTabViewItem : NSObject
    {
        public string Identifier { get; set; }
        public NSView View { get; set; }
    }

    public class NSTabView : NSView
    {
        internal List<NSTabViewItem> Items = new List<NSTabViewItem>();
        public NSTabViewItem Selected { get; private set; }

        public void Select(NSTabViewItem item)
        {
            Selected = item;
        }

        internal void Add(NSTabViewItem item)
        {
            Items.Add(item);
            Selected = Selected ?? item;
        }
    }

    public class NSTableColumn : NSObject
    {
        public string Identifier { get; set; }
        public string Title { get; set; }
    }

    public class NSTableViewDataSource : NSObject
    {
        public virtual nint GetRowCount(NSTableView tableView)
        {
            return 0;
        }
    }

    public class NSTableViewDelegate : NSObject
    {
        public virtual NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            return null;
        }
    }

    public class NSOutlineViewDataSource : NSObject
    {
        public virtual nint GetChildrenCount(NSOutlineView outlineView, NSObject item)
        {
            return 0;
        }

        public virtual NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item)
        {
            return null;
        }

        public virtual bool ItemExpandable(NSOutlineView outlineView, NSObject item)
        {
            return false;
        }
    }

    public class NSOutlineViewDelegate : NSObject
    {
        public virtual NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
        {
            return null;
        }
    }

    /// <summary>
    /// Rows and cells are asked for when the table is next drawn after a reload: here, when show
    /// or a click on a row needs them.
    /// </summary>
    public class NSTableView : NSView
    {
        NSTableViewDataSource dataSource;
        internal List<NSTableColumn> Columns = new List<NSTableColumn>();
        internal List<(int Level, NSView[] Cells)> Rows = new List<(int, NSView[])>();
        internal bool Dirty = true;

        public NSTableViewDataSource DataSource
        {
            get { return dataSource; }
            set { dataSource = value; ReloadData(); }
        }

        public NSTableViewDelegate Delegate { get; set; }
        public NSIndexSet SelectedRows { get; set; } = new NSIndexSet(new nuint[0]);

        public void ReloadData()
        {
            Dirty = true;
        }

        public NSTableColumn[] TableColumns()
        {
            return Columns.ToArray();
        }

        internal virtual void Draw()
        {
            Rows.Clear();
            nint count = dataSource == null ? 0 : dataSource.GetRowCount(this);
            for (nint row = 0; row < count; row++)
            {
                Rows.Add((0, Columns.Select(c => Delegate?.GetViewForItem(this, c, row)).ToArray()));
            }
        }
    }

    /// <summary>
    /// Every item shows as if its disclosure triangle were open, so a person can reach each row.
    /// </summary>
    public class NSOutlineView : NSTableView
    {
        NSOutlineViewDataSource dataSource;

        public new NSOutlineViewDataSource DataSource
        {
            get { return dataSource; }
            set { dataSource = value; ReloadData(); }
        }

        public new NSOutlineViewDelegate Delegate { get; set; }

        /// <summary>
        /// Has no effect, unlike AppKit, which expands the given item.
        /// </summary>
        public void ExpandItem(NSObject item)
        {
        }

        internal override void Draw()
        {
            Rows.Clear();
            if (dataSource != null)
            {
                AddRows(null, 0);
            }
        }

        void AddRows(NSObject item, int level)
        {
            nint count = dataSource.GetChildrenCount(this, item);
            for (nint i = 0; i < count; i++)
            {
                NSObject child = dataSource.GetChild(this, i, item);
                Rows.Add((level, Columns.Select(c => Delegate?.GetView(this, c, child)).ToArray()));
                if (dataSource.ItemExpandable(this, child))
                {
                    AddRows(child, level + 1);
                }
            }
        }
    }

    public class NSWindow : NSObject
    {
        public string Title { get; set; } = "";

        /// <summary>
        /// Returns a fresh button on each call, tied to no window, unlike AppKit, which returns the
        /// window's own button; hiding or disabling it changes nothing.
        /// </summary>
        public NSButton StandardWindowButton(NSWindowButton button)
        {
            return new NSButton();
        }
    }

    public class NSStoryboardSegue : NSObject
    {
        public string Identifier { get; internal set; }
        public NSObject SourceController { get; internal set; }
        public NSObject DestinationController { get; internal set; }
    }

    public class NSViewController : NSObject
    {
        public NSViewController()
        {
        }

        public NSViewController(IntPtr handle) : base(handle)
        {
        }

        public NSView View { get; set; }
        public virtual NSObject RepresentedObject { get; set; }

        public virtual void AwakeFromNib()
        {
        }

        public virtual void ViewDidLoad()
        {
        }

        public virtual void ViewWillAppear()
        {
        }

        public virtual void ViewWillDisappear()
        {
        }

        public virtual void PrepareForSegue(NSStoryboardSegue segue, NSObject sender)
        {
        }

        public void DismissViewController(NSViewController viewController)
        {
            Host.CloseSheet(viewController);
        }
    }

    /// <summary>
    /// Prints its texts and buttons and answers with the button that the last answer command named,
    /// else the first. While it shows, the main thread's posted work goes on, as in AppKit's modal
    /// loop; a person takes about a second to read it.
    /// </summary>
    public class NSAlert : NSObject
    {
        readonly List<string> buttons = new List<string>();
        public string MessageText { get; set; } = "";
        public string InformativeText { get; set; } = "";
        public NSImage Icon { get; set; }
        public NSAlertStyle AlertStyle { get; set; }

        /// <summary>
        /// The returned button is not the one the alert shows, unlike AppKit, so changing its title
        /// or other settings has no effect on the alert.
        /// </summary>
        public NSButton AddButton(string title)
        {
            buttons.Add(title);
            return new NSButton { Title = title };
        }

        public nint RunModal()
        {
            List<string> shown = buttons.Count == 0 ? new List<string> { "OK" } : buttons;
            Console.WriteLine("alert: " + MessageText);
            if (InformativeText.Length > 0)
            {
                Console.WriteLine("  " + InformativeText);
            }
            Console.WriteLine("  buttons: " + string.Join(", ", shown));
            int index = Math.Max(0, shown.IndexOf(Host.TakeAnswer()));
            Console.WriteLine("  answered: " + shown[index]);
            NSApplication.MainLoop.Pump(TimeSpan.FromMilliseconds(1200));
            return 1000 + index;
        }
    }

    /// <summary>
    /// Answers OK with the paths that the last open command gave, else Cancel.
    /// </summary>
    public class NSOpenPanel : NSObject
    {
        public static NSOpenPanel OpenPanel
        {
            get { return new NSOpenPanel(); }
        }

        public bool CanChooseFiles { get; set; } = true;
        public bool CanChooseDirectories { get; set; }
        public bool AllowsMultipleSelection { get; set; }
        public NSUrl[] Urls { get; private set; } = new NSUrl[0];

        public NSUrl Url
        {
            get { return Urls.FirstOrDefault(); }
        }

        public nint RunModal()
        {
            string[] paths = Host.TakeOpenPaths();
            Console.WriteLine("open panel: " + (paths == null ? "Cancel" : string.Join(";", paths)));
            if (paths == null)
            {
                return 0;
            }
            Urls = paths.Select(p => new NSUrl(p)).ToArray();
            return 1;
        }
    }

    public class NSNotification : NSObject
    {
    }

    public class NSApplicationDelegate : NSObject
    {
        public virtual void DidFinishLaunching(NSNotification notification)
        {
        }

        public virtual void WillTerminate(NSNotification notification)
        {
        }
    }

    public class NSApplication : NSObject
    {
        internal static MainLoop MainLoop = new MainLoop();

        public static NSApplication SharedApplication { get; } = new NSApplication();

        /// <summary>
        /// Does nothing here, unlike Xamarin.Mac, where Init must run before other AppKit calls to
        /// set up the runtime.
        /// </summary>
        public static void Init()
        {
        }

        public static void Main(string[] args)
        {
            Host.Run();
        }

        /// <summary>
        /// A no-op here, unlike AppKit, which brings the app to the front.
        /// </summary>
        public void ActivateIgnoringOtherApps(bool flag)
        {
        }
    }
}
