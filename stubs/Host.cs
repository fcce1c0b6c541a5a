// Stand-in for the macOS window server and a person at the screen: loads Main.storyboard, runs one
// main thread, and takes clicks and typing as commands on standard input (see README.md).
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
    /// <summary>
    /// Plays the macOS main run loop as the synchronization context. Awaited work and
    /// BeginInvokeOnMainThread post to one queue and lines from standard input to another, and both
    /// run only on the thread inside Run. There are no run-loop modes or event sources as in Cocoa.
    /// </summary>
    internal class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> posted = new BlockingCollection<Action>();
        internal readonly BlockingCollection<Action> Commands = new BlockingCollection<Action>();
        int operations;

        public override void Post(SendOrPostCallback d, object state)
        {
            posted.Add(() => d(state));
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref operations);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operations);
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        internal void Run()
        {
            while (true)
            {
                // Never returns. The process ends only when the quit command calls
                // Environment.Exit, which is also queued once standard input closes.
                BlockingCollection<Action>.TakeFromAny(new[] { posted, Commands }, out Action action);
                action();
            }
        }

        internal void Pump(TimeSpan time)
        {
            DateTime end = DateTime.Now + time;
            while (posted.TryTake(out Action action, (int)Math.Max(0, (end - DateTime.Now).TotalMilliseconds)))
            {
                action();
            }
        }

        /// <summary>
        /// Returns once no background operation runs and the posted work has been done; timers
        /// that keep posting do not hold it.
        /// </summary>
        internal void Wait()
        {
            // The wait ends after three 50 ms takes in a row find nothing posted while no
            // operation is counted, so about 150 ms of calm. Any posted action, or an operation
            // still running, sets the count back to zero.
            int calm = 0;
            while (calm < 3)
            {
                if (posted.TryTake(out Action action, 50))
                {
                    action();
                }
                else
                {
                    calm = Volatile.Read(ref operations) == 0 ? calm + 1 : 0;
                }
            }
        }
    }

    internal static class Host
    {
        class Scene
        {
            public NSViewController Controller;
            public NSView Root;
            public Dictionary<string, NSObject> Objects = new Dictionary<string, NSObject>();
        }

        class UsageException : Exception
        {
            public UsageException(string message) : base(message)
            {
            }
        }

        static XElement document;
        static Scene window;
        static Scene sheet;
        static string answer;
        static string[] openPaths;

        internal static string TakeAnswer()
        {
            string taken = answer;
            answer = null;
            return taken;
        }

        internal static string[] TakeOpenPaths()
        {
            string[] taken = openPaths;
            openPaths = null;
            return taken;
        }

        internal static void Run()
        {
            SynchronizationContext.SetSynchronizationContext(NSApplication.MainLoop);
            document = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Main.storyboard")).Root;
            XElement windowController = Find((string)document.Attribute("initialViewController"));
            NSWindow mainWindow = new NSWindow { Title = (string)windowController.Element("window").Attribute("title") };
            window = Load((string)windowController.Element("connections").Element("segue").Attribute("destination"), mainWindow);
            window.Controller.ViewDidLoad();
            window.Controller.ViewWillAppear();
            foreach (XElement custom in document.Descendants("customObject"))
            {
                NSApplicationDelegate appDelegate = (NSApplicationDelegate)Activator.CreateInstance(Registered((string)custom.Attribute("customClass")));
                appDelegate.DidFinishLaunching(new NSNotification());
            }
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string command = line;
                    NSApplication.MainLoop.Commands.Add(() => Execute(command));
                }
                NSApplication.MainLoop.Commands.Add(() => Execute("quit"));
            });
            reader.IsBackground = true;
            reader.Start();
            NSApplication.MainLoop.Run();
        }

        static XElement Find(string id)
        {
            return document.Descendants().First(e => (string)e.Attribute("id") == id);
        }

        static Type Registered(string name)
        {
            return Assembly.GetEntryAssembly().GetTypes().First(t => t.GetCustomAttribute<RegisterAttribute>(false)?.Name == name);
        }

        static Scene Load(string id, NSWindow mainWindow)
        {
            XElement element = Find(id);
            Type type = Registered((string)element.Attribute("customClass"));
            Scene scene = new Scene();
            scene.Controller = (NSViewController)Activator.CreateInstance(type, new object[] { IntPtr.Zero });
            scene.Root = (NSView)Build(element.Element("view"), scene);
            scene.Root.Window = mainWindow;
            scene.Controller.View = scene.Root;
            foreach (XElement outlet in element.Element("connections")?.Elements("outlet") ?? Enumerable.Empty<XElement>())
            {
                PropertyInfo property = type.GetProperty((string)outlet.Attribute("property"), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                property.SetValue(scene.Controller, scene.Objects[(string)outlet.Attribute("destination")]);
            }
            return scene;
        }

        static NSObject Build(XElement element, Scene scene)
        {
            NSObject made;
            switch (element.Name.LocalName)
            {
                case "view": made = new NSView(); break;
                case "tabView": made = new NSTabView(); break;
                case "tabViewItem": made = new NSTabViewItem(); break;
                case "box": made = new NSBox(); break;
                case "button": made = new NSButton(); break;
                case "buttonCell": made = new NSButtonCell(); break;
                case "popUpButton": made = new NSPopUpButton(); break;
                case "textField": made = new NSTextField(); break;
                case "secureTextField": made = new NSSecureTextField(); break;
                case "progressIndicator": made = new NSProgressIndicator(); break;
                case "tableView": made = new NSTableView(); break;
                case "outlineView": made = new NSOutlineView(); break;
                case "tableColumn": made = new NSTableColumn(); break;
                // Storyboard elements of any other kind give null, so they and everything under
                // them are left out of the scene, whereas AppKit builds every element of a
                // storyboard.
                default: return null;
            }
            string id = (string)element.Attribute("id");
            string title = (string)element.Attribute("title") ?? "";
            if (id != null)
            {
                scene.Objects[id] = made;
            }
            switch (made)
            {
                case NSTabViewItem item:
                    item.Identifier = id;
                    item.View = (NSView)Build(element.Element("view"), scene);
                    return item;
                case NSTableColumn column:
                    column.Identifier = id;
                    column.Title = title;
                    return column;
                case NSButton button:
                    button.Title = title;
                    button.State = (string)element.Attribute("state") == "on" ? NSCellStateValue.On : NSCellStateValue.Off;
                    string kind = (string)element.Attribute("type");
                    button.Type = kind == "check" ? NSButtonType.Switch : kind == "radio" ? NSButtonType.Radio : (NSButtonType?)null;
                    break;
                case NSTextField field:
                    field.StringValue = title;
                    break;
            }
            if (made is NSView view)
            {
                view.Identifier = id;
                view.Hidden = (string)element.Attribute("hidden") == "YES";
                if (view is NSControl control)
                {
                    control.Enabled = (string)element.Attribute("enabled") != "NO";
                    Connect(element, control, scene);
                }
                foreach (XElement child in element.Elements())
                {
                    NSObject built = Build(child, scene);
                    if (built is NSView subview)
                    {
                        subview.Superview = view;
                        view.Children.Add(subview);
                    }
                    else if (built is NSTabViewItem item)
                    {
                        item.View.Superview = view;
                        ((NSTabView)view).Add(item);
                    }
                    else if (built is NSTableColumn column)
                    {
                        ((NSTableView)view).Columns.Add(column);
                    }
                }
            }
            return made;
        }

        static void Connect(XElement element, NSControl control, Scene scene)
        {
            foreach (XElement action in element.Element("connections")?.Elements("action") ?? Enumerable.Empty<XElement>())
            {
                string selector = (string)action.Attribute("selector");
                MethodInfo method = scene.Controller.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .First(m => m.GetCustomAttribute<ActionAttribute>()?.Selector == selector);
                control.Action += sender => method.Invoke(scene.Controller, new object[] { sender });
            }
            foreach (XElement segue in element.Element("connections")?.Elements("segue") ?? Enumerable.Empty<XElement>())
            {
                control.Action += sender => OpenSheet((string)segue.Attribute("destination"), (string)segue.Attribute("identifier"), scene.Controller, sender);
            }
        }

        static void OpenSheet(string destination, string identifier, NSViewController source, NSObject sender)
        {
            // The sheet shares the source controller's window and replaces any sheet already open.
            // PrepareForSegue sees the destination controller before that controller's ViewDidLoad
            // runs.
            Scene opened = Load(destination, source.View.Window);
            NSStoryboardSegue segue = new NSStoryboardSegue { Identifier = identifier, SourceController = source, DestinationController = opened.Controller };
            source.PrepareForSegue(segue, sender);
            sheet = opened;
            opened.Controller.ViewDidLoad();
            opened.Controller.ViewWillAppear();
        }

        internal static void CloseSheet(NSViewController controller)
        {
            if (sheet?.Controller == controller)
            {
                sheet = null;
            }
        }

        static void Execute(string line)
        {
            Console.WriteLine("> " + line);
            string[] words = line.Trim().Split(' ', 2);
            string rest = words.Length > 1 ? words[1] : "";
            string[] named = rest.Split(' ', 2);
            string argument = named.Length > 1 ? named[1] : "";
            try
            {
                switch (words[0])
                {
                    case "quit":
                        Console.Out.Flush();
                        Environment.Exit(0);
                        break;
                    case "wait":
                        NSApplication.MainLoop.Wait();
                        break;
                    case "show":
                        Show();
                        break;
                    case "open":
                        openPaths = rest.Split(';');
                        break;
                    case "answer":
                        answer = rest;
                        break;
                    case "close":
                        sheet = null;
                        break;
                    case "click":
                        if (argument.Length > 0)
                        {
                            NSTableView table = Usable<NSTableView>(named[0]);
                            Draw(table);
                            int row = int.TryParse(argument, out int parsed) ? parsed : throw new UsageException("no row " + argument);
                            Press(row < table.Rows.Count ? table.Rows[row].Cells.OfType<NSButton>().FirstOrDefault() : null, named[0] + " row " + row);
                        }
                        else
                        {
                            Press(Usable<NSButton>(named[0]), named[0]);
                        }
                        break;
                    case "type":
                        Usable<NSTextField>(named[0]).StringValue = argument;
                        break;
                    case "choose":
                        NSPopUpButton popUp = Usable<NSPopUpButton>(named[0]);
                        int index = popUp.Items.FindIndex(i => i.Title == argument);
                        if (index < 0)
                        {
                            throw new UsageException(named[0] + " has no item " + argument);
                        }
                        popUp.IndexOfSelectedItem = index;
                        popUp.Fire();
                        break;
                    case "select":
                        Usable<NSTableView>(named[0]).SelectedRows = new NSIndexSet(argument.Split(',').Select(r => nuint.TryParse(r, out nuint row) ? row : throw new UsageException("no row " + r)));
                        break;
                    default:
                        throw new UsageException("unknown command " + words[0]);
                }
            }
            catch (UsageException e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }

        static T Usable<T>(string name) where T : NSObject
        {
            NSObject found = null;
            // The sheet's objects are searched first, so a sheet control shadows a window control
            // with the same id. Window controls stay usable while a sheet is open, unlike AppKit,
            // where a sheet blocks input to its window.
            if (!(sheet != null && sheet.Objects.TryGetValue(name, out found)) && !window.Objects.TryGetValue(name, out found) || !(found is T))
            {
                throw new UsageException("no " + typeof(T).Name + " " + name);
            }
            NSView view = found as NSView;
            if (view != null && !Visible(view))
            {
                throw new UsageException(name + " is hidden");
            }
            if (found is NSControl control && !control.Enabled)
            {
                throw new UsageException(name + " is disabled");
            }
            return (T)found;
        }

        static bool Visible(NSView view)
        {
            for (NSView v = view; v != null; v = v.Superview)
            {
                // A view inside a tab view counts as visible only if it is the selected item's
                // view, and any hidden ancestor hides it too.
                if (v.Hidden || v.Superview is NSTabView tabs && tabs.Selected?.View != v)
                {
                    return false;
                }
            }
            return true;
        }

        static void Press(NSButton button, string name)
        {
            if (button == null || !button.Enabled)
            {
                throw new UsageException("no usable button at " + name);
            }
            if (button.Type == NSButtonType.Switch)
            {
                button.State = button.State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
            }
            else if (button.Type == NSButtonType.Radio)
            {
                // A radio button is only turned on here, and other radios beside it stay on,
                // unlike AppKit, which turns off sibling radio buttons that share the superview
                // and action.
                button.State = NSCellStateValue.On;
            }
            button.Fire();
        }

        static void Draw(NSTableView table)
        {
            if (table.Dirty)
            {
                table.Dirty = false;
                table.Draw();
            }
        }

        static void Show()
        {
            Console.WriteLine("window: " + window.Root.Window.Title);
            ShowView(window.Root, "  ");
            if (sheet != null)
            {
                Console.WriteLine("sheet: " + sheet.Controller.GetType().Name);
                ShowView(sheet.Root, "  ");
            }
        }

        static void ShowView(NSView view, string indent)
        {
            if (view.Hidden)
            {
                return;
            }
            string line = view.Identifier == null ? null : indent + view.Identifier + " " + Describe(view);
            if (view is NSControl control && !control.Enabled)
            {
                line += " disabled";
            }
            if (line != null && view.GetType() != typeof(NSView))
            {
                Console.WriteLine(line);
            }
            if (view is NSTabView tabs)
            {
                Console.WriteLine(indent + "tab: " + tabs.Selected.Identifier);
                ShowView(tabs.Selected.View, indent + "  ");
            }
            else if (view is NSTableView table)
            {
                Draw(table);
                Console.WriteLine(indent + "  columns: " + string.Join(" | ", table.Columns.Select(c => c.Title)));
                for (int row = 0; row < table.Rows.Count; row++)
                {
                    string selected = table.SelectedRows.Contains((nuint)row) ? "*" : " ";
                    // A selected row prints as "*2: ", and each outline level adds two spaces
                    // before the cells.
                    Console.WriteLine(indent + "  " + selected + row + ": " + new string(' ', 2 * table.Rows[row].Level) + string.Join(" | ", table.Rows[row].Cells.Select(Cell)));
                }
            }
            foreach (NSView child in view.Children)
            {
                ShowView(child, view.GetType() == typeof(NSView) ? indent : indent + "  ");
            }
        }

        static string Describe(NSView view)
        {
            switch (view)
            {
                case NSPopUpButton popUp:
                    return "popup \"" + popUp.SelectedItem?.Title + "\" of [" + string.Join(", ", popUp.Items.Select(i => i.Title)) + "]";
                case NSButton button:
                    return (button.Type == NSButtonType.Switch ? "checkbox" : button.Type == NSButtonType.Radio ? "radio" : "button")
                        + " \"" + button.Title + "\"" + (button.Type == null ? "" : button.State == NSCellStateValue.On ? " on" : " off");
                case NSSecureTextField secure:
                    return "secure \"" + new string('*', secure.StringValue.Length) + "\"";
                case NSTextField field:
                    return "text \"" + field.StringValue + "\"";
                case NSProgressIndicator progress:
                    return "progress " + progress.DoubleValue + "/" + progress.MaxValue;
                case NSOutlineView _:
                    return "outline";
                case NSTableView _:
                    return "table";
                case NSTabView _:
                    return "tabs";
                default:
                    return "box";
            }
        }

        static string Cell(NSView cell)
        {
            switch (cell)
            {
                case NSButton button:
                    return (button.Type == NSButtonType.Switch ? (button.State == NSCellStateValue.On ? "[x] " : "[ ] ") : "") + button.Title;
                case NSTextField field:
                    return field.StringValue;
                default:
                    return "";
            }
        }
    }
}
