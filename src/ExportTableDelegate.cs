/*
 * Fills export-table cells as text fields from the rows of the data source passed in.
 */
using System;
using AppKit;

namespace OLMWizardforMac
{
    public class ExportTableDelegate : NSTableViewDelegate
    {
        private readonly ExportTableDataSource DataSource;

        public ExportTableDelegate(ExportTableDataSource datasource)
        {
            DataSource = datasource;
        }

        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            ExportTable export = DataSource.ExportList[(int)row];
            string[] values = { export.File, export.Emails, export.Contacts, export.Calendars, export.Tasks, export.Status };
            // Column position, not identifier, picks the text, so the columns must stay in File,
            // Emails, Contacts, Calendars, Tasks, Status order: index 2 shows Contacts.
            return new NSTextField { StringValue = values[Array.IndexOf(tableView.TableColumns(), tableColumn)] };
        }
    }
}
