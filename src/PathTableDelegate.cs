/*
 * Fills the path table's cells as text fields from the shared data source.
 */
using AppKit;

namespace OLMWizardforMac
{
    public class PathTableDelegate : NSTableViewDelegate
    {
        private readonly PathTableDataSource DataSource;

        public PathTableDelegate(PathTableDataSource datasource)
        {
            DataSource = datasource;
        }

        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            SelectedPath path = DataSource.Paths[(int)row];
            // Only a column whose identifier is exactly "Name" shows the name; any other column
            // shows the full path.
            return new NSTextField { StringValue = tableColumn.Identifier == "Name" ? path.Name : path.MBOXPath };
        }
    }
}
