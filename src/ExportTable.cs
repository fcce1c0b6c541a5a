namespace OLMWizardforMac
{
    /// <summary>
    /// One row of the export table: an archive, its counts and its status.
    /// </summary>
    public class ExportTable
    {
        public ExportTable(string file, string emails, string contacts, string calendars, string tasks, string status)
        {
            File = file;
            Emails = emails;
            Contacts = contacts;
            Calendars = calendars;
            Tasks = tasks;
            Status = status;
        }

        public string File { get; set; }
        public string Emails { get; set; }
        public string Contacts { get; set; }
        public string Calendars { get; set; }
        public string Tasks { get; set; }
        public string Status { get; set; }
    }
}
