/*
 * Reports one table row per entry in ExportList; the export table's delegate reads the same list
 * by row index.
 */
using System.Collections.Generic;
using AppKit;

namespace OLMWizardforMac
{
    public class ExportTableDataSource : NSTableViewDataSource
    {
        public List<ExportTable> ExportList = new List<ExportTable>();

        public override nint GetRowCount(NSTableView tableView)
        {
            return ExportList.Count;
        }
    }
}
