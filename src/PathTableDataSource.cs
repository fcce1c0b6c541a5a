/*
 * Reports one row per entry in Paths, which the path-table delegate reads by the same row index.
 */
using System.Collections.Generic;
using AppKit;

namespace OLMWizardforMac
{
    public class PathTableDataSource : NSTableViewDataSource
    {
        public List<SelectedPath> Paths = new List<SelectedPath>();

        public override nint GetRowCount(NSTableView tableView)
        {
            return Paths.Count;
        }
    }
}
