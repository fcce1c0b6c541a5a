/*
 * Exports archives built by Wizard.Olm through the scripted wizard and reads back what lands in
 * the test home's out folder. Archive gives a shared fixture of mails, contacts and calendar
 * items, and Export replays the clicks for one export type and its options. Output finds one
 * written file by name, and Read turns PDF, PST and MSG results into searchable text. Tests that
 * export twice delete out in between.
 */
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace OLMWizard.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// Messages is the mail root inside the archive; Attachment is an archive entry that mails
        /// point to through OPFAttachmentURL.
        /// </summary>
        const string Messages = "Accounts/me@x.com/com.microsoft.__Messages/";
        const string Attachment = "Accounts/me@x.com/com.microsoft.__Attachments/att1";

        /// <summary>
        /// Builds one mail element. i sets the seconds of the sent time modulo 60, so i = 1 gives
        /// 17:55:01 and i = 65 gives 17:55:05, and any part left null is omitted.
        /// </summary>
        static string Mail(int i, string subject, string body = null, string html = null, string attachment = null)
        {
            return "<email><OPFMessageCopySubject>" + subject + "</OPFMessageCopySubject><OPFMessageCopySentTime>2022-05-26T17:55:" + (i % 60).ToString("D2")
                + "</OPFMessageCopySentTime><OPFMessageCopySenderAddress><emailAddress OPFContactEmailAddressName=\"Ann\" OPFContactEmailAddressAddress=\"ann@x.com\"/>"
                + "</OPFMessageCopySenderAddress><OPFMessageCopyToAddresses><emailAddress OPFContactEmailAddressAddress=\"bob@y.com\"/></OPFMessageCopyToAddresses>"
                + (body == null ? "" : "<OPFMessageCopyBody>" + body + "</OPFMessageCopyBody>")
                + (html == null ? "" : "<OPFMessageCopyHTMLBody>" + System.Security.SecurityElement.Escape(html) + "</OPFMessageCopyHTMLBody>")
                + (attachment == null ? "" : "<OPFMessageCopyAttachmentList><messageAttachment OPFAttachmentName=\"note.txt\" OPFAttachmentContentType=\"text/plain\" OPFAttachmentURL=\""
                    + attachment + "\"/></OPFMessageCopyAttachmentList>")
                + "</email>";
        }

        /// <summary>
        /// Mails (one with an attachment, one with only an HTML body) in Inbox, Inbox/Sub and Sent,
        /// and two contacts and two calendar items.
        /// </summary>
        internal static string Archive(Wizard wizard, string name, params string[] inbox)
        {
            // The two fixed mails come first in Inbox, with any extra mails after them.
            string[] mails = { Mail(0, "Hello: world", "Plain body", attachment: Attachment), Mail(1, "Html only", html: "<p>Bold <b>text</b></p>") };
            // Bare paths ending in / stand for folders and path=text entries for files with that
            // text. This gives Inbox with a Sub folder and Sent, one mail each in Sub and Sent.
            return wizard.Olm(name, "Accounts/", "Accounts/me@x.com/", Messages, Messages + "Inbox/", Messages + "Inbox/Sub/", Messages + "Sent/",
                "Accounts/me@x.com/Contacts/", "Accounts/me@x.com/Calendar/", Attachment + "=attached text",
                Messages + "Inbox/message_00000.xml=<emails>" + string.Concat(mails.Concat(inbox)) + "</emails>",
                Messages + "Inbox/Sub/message_00000.xml=<emails>" + Mail(5, "In sub", "sub body") + "</emails>",
                Messages + "Sent/message_00000.xml=<emails>" + Mail(6, "Sent one", "sent body") + "</emails>",
                "Accounts/me@x.com/Contacts/c.xml=<contacts><contact><OPFContactCopyDisplayName>Dan Doe</OPFContactCopyDisplayName><OPFContactCopyFirstName>Dan"
                    + "</OPFContactCopyFirstName><OPFContactCopyLastName>Doe</OPFContactCopyLastName><OPFContactCopyBusinessCompany>Acme</OPFContactCopyBusinessCompany>"
                    + "<OPFContactCopyEmailAddressList><contactEmailAddress OPFContactEmailAddressAddress=\"dan@acme.com\"/></OPFContactCopyEmailAddressList></contact>"
                    + "<contact><OPFContactCopyDisplayName>Eve</OPFContactCopyDisplayName></contact></contacts>",
                "Accounts/me@x.com/Calendar/c.xml=<appointments><appointment><OPFCalendarEventCopySummary>Standup</OPFCalendarEventCopySummary>"
                    + "<OPFCalendarEventCopyStartTime>2022-06-01T09:00:00</OPFCalendarEventCopyStartTime><OPFCalendarEventCopyEndTime>2022-06-01T09:15:00"
                    + "</OPFCalendarEventCopyEndTime><OPFCalendarEventCopyLocation>Room 1</OPFCalendarEventCopyLocation><OPFCalendarEventCopyUUID>uid-1"
                    + "</OPFCalendarEventCopyUUID></appointment><appointment><OPFCalendarEventCopySummary>Holiday</OPFCalendarEventCopySummary>"
                    + "<OPFCalendarEventGetIsAllDayEvent>1</OPFCalendarEventGetIsAllDayEvent><OPFCalendarEventCopyStartTime>2022-07-01T00:00:00"
                    + "</OPFCalendarEventCopyStartTime></appointment></appointments>",
                "Categories.xml=<categories/>");
        }

        /// <summary>
        /// Chooses the archives, ticks all, picks the type and the given options, exports into
        /// Home/out and returns what the program printed.
        /// </summary>
        static string Export(Wizard wizard, string type, string[] archives, params string[] options)
        {
            // open queues the paths the next file dialog returns, and each wait blocks until
            // background work settles. The options run after the destination is typed and before
            // the final Next.
            return wizard.Run(new[] { "open " + string.Join(";", archives), "click addFiles", "click Next", "wait", "click Next", "choose exportType " + type,
                "type destPath " + Path.Combine(wizard.Home, "out") }.Concat(options).Concat(new[] { "click Next", "wait", "show" }).ToArray());
        }

        static string Output(Wizard wizard, string path)
        {
            // Single fails when no file, or more than one, has the name, so each lookup also
            // asserts that exactly one such file was written.
            return Directory.GetFiles(Directory.GetDirectories(Path.Combine(wizard.Home, "out"))[0], path, SearchOption.AllDirectories).Single();
        }

        static string Read(string path)
        {
            if (path.EndsWith(".pdf"))
            {
                Process reader = Process.Start(new ProcessStartInfo("pdftotext", "\"" + path + "\" -") { RedirectStandardOutput = true });
                return reader.StandardOutput.ReadToEnd();
            }
            if (path.EndsWith(".pst"))
            {
                using ZipArchive zip = ZipFile.OpenRead(path);
                // A PST result is read as a zip: each entry's full name on its own line, then its
                // content.
                return string.Concat(zip.Entries.Select(e => e.FullName + "\n" + new StreamReader(e.Open()).ReadToEnd()));
            }
            // MSG text is decoded as UTF-16 little-endian, which is what Encoding.Unicode reads.
            return path.EndsWith(".msg") ? Encoding.Unicode.GetString(File.ReadAllBytes(path)) : File.ReadAllText(path);
        }

        /// <summary>
        /// File names come from subject and sent date: the colon in Hello: world becomes an
        /// underscore and 2022-05-26 is written 26-05-2022. Document.Save writes DOC as RTF, so the
        /// subject paragraph ends in \par.
        /// </summary>
        [Theory]
        [InlineData("EML", "Hello_ world 26-05-2022.eml", "Content-Disposition: attachment; filename=note.txt")]
        [InlineData("EMLx", "Hello_ world 26-05-2022.emlx", "<key>date-sent</key>")]
        [InlineData("MSG", "Hello_ world 26-05-2022.msg", "Plain body")]
        [InlineData("HTML", "Html only 26-05-2022.html", "<tr><td><b>Subject:</b></td><td>Html only</td></tr>")]
        [InlineData("MHT", "Hello_ world 26-05-2022.mht", "multipart/related")]
        [InlineData("TXT", "Html only 26-05-2022.txt", "Subject: Html only\n\nBold text")]
        [InlineData("PDF", "Hello_ world 26-05-2022.pdf", "Attachments: note.txt")]
        [InlineData("DOC", "Hello_ world 26-05-2022.doc", "Subject: Hello: world\\par")]
        [InlineData("MBOX", "Inbox.mbox", "\nFrom ann@x.com Thu May 26 17:55:01 2022\n")]
        [InlineData("CSV", "Inbox.csv", "\"\"\"Ann\"\" <ann@x.com>\",\"bob@y.com\",\"\",\"Html only\",\"26-05-2022 17:55:01\",\"Bold text\"")]
        [InlineData("Thunderbird", "Sub", "Subject: In sub")]
        [InlineData("vCard", "Dan Doe.vcf", "N:Doe;Dan;;;\r\nFN:Dan Doe\r\nORG:Acme\r\nEMAIL;TYPE=INTERNET:dan@acme.com")]
        [InlineData("ICS", "Holiday.ics", "DTSTART;VALUE=DATE:20220701")]
        [InlineData("PST", "OLMWizard.pst", "a/Accounts/me@x.com/Contacts/000002.vcf\nBEGIN:VCARD")]
        public void EachFileTypeWritesTheTickedFolders(string type, string file, string expected)
        {
            using Wizard wizard = new Wizard();
            string output = Export(wizard, type, new[] { Archive(wizard, "a.olm") });
            Assert.Contains("alert: Conversion Completed", output);
            Assert.Contains(expected, Read(Output(wizard, file)));
        }

        [Fact]
        public void ThePdfAttachmentsAreEmbeddedOrSavedBeside()
        {
            using Wizard wizard = new Wizard();
            Export(wizard, "PDF", new[] { Archive(wizard, "a.olm") });
            // pdfdetach -list prints the embedded files, so note.txt must be the first one listed.
            Process list = Process.Start(new ProcessStartInfo("pdfdetach", "-list \"" + Output(wizard, "Hello_ world 26-05-2022.pdf") + "\"") { RedirectStandardOutput = true });
            Assert.Contains("1: note.txt", list.StandardOutput.ReadToEnd());

            // Clearing out between exports keeps Output's single match to this run's file.
            Directory.Delete(Path.Combine(wizard.Home, "out"), true);
            Export(wizard, "PDF", new[] { Archive(wizard, "a.olm") }, "click extractAttach");
            Assert.Equal("attached text", File.ReadAllText(Output(wizard, "note.txt")));
            // With extractAttach the attachment is written as a file, holding its archive text, in
            // a folder named after the mail plus _Attachments.
            Assert.EndsWith("Hello_ world 26-05-2022_Attachments", Path.GetDirectoryName(Output(wizard, "note.txt")));
        }

        [Fact]
        public void TheNamingOptionNamesTheFilesAndATakenNameGetsANumber()
        {
            using Wizard wizard = new Wizard();
            // A second Hello: world mail forces a taken name, and Broken points at an entry the
            // archive does not have.
            string a = Archive(wizard, "a.olm", Mail(7, "Hello: world", "again"), Mail(8, "Broken", "x", attachment: "no/such/entry"));
            Export(wizard, "EML", new[] { a }, "choose fileNames From + Subject + Date (yyyy-mm-dd)");
            // The later Hello: world mail gets the (1) suffix under From + Subject + Date naming.
            Assert.Contains("again", File.ReadAllText(Output(wizard, "ann@x.com Hello_ world 2022-05-26 (1).eml")));
            // Broken writes no file, and its failure lands in ErrorLog.txt on the desktop.
            Assert.Empty(Directory.GetFiles(Path.Combine(wizard.Home, "out"), "*Broken*", SearchOption.AllDirectories));
            Assert.Contains("in Export.ExportFolder01", File.ReadAllText(Path.Combine(wizard.Desktop, "BelvoTo", "OLMWizard", "ErrorLog.txt")));

            Directory.Delete(Path.Combine(wizard.Home, "out"), true);
            Export(wizard, "EML", new[] { a }, "choose fileNames Date (yyyy-mm-dd hh:mm:ss) + From + Subject");
            // Output throws when the file is missing, so this line is the check; the colons of
            // 17:55:01 appear as underscores.
            Output(wizard, "2022-05-26 17_55_01 ann@x.com Html only.eml");

            Directory.Delete(Path.Combine(wizard.Home, "out"), true);
            Export(wizard, "EML", new[] { a }, "choose fileNames Auto Increment");
            // Html only, the second mail of Inbox, is written as 2.eml.
            Assert.Contains("Subject: Html only", File.ReadAllText(Output(wizard, "2.eml")));
        }

        [Fact]
        public void TheDemoEditionWrites25MailsOfAFolderAndTheTableCountsThem()
        {
            using Wizard wizard = new Wizard();
            // Inbox gets 2 + 28 = 30 mails. The demo limit writes 25 of them, and with one each
            // from Sub and Sent that gives the 27 counted for a.olm.
            string output = Export(wizard, "EML", new[] { Archive(wizard, "a.olm", Enumerable.Range(10, 28).Select(i => Mail(i, "Bulk " + i, "b")).ToArray()) });
            Assert.Contains("Demo version will convert upto 25 emails", output);
            Assert.Equal(25, Directory.GetFiles(Path.GetDirectoryName(Output(wizard, "Html only 26-05-2022.eml"))).Length);
            Assert.Contains("0: a.olm | 27 | 0 | 0 | 0 | Completed", output);
            Assert.Contains("totalFiles text \"Total file(s) exported : 1\"", output);
            string log = File.ReadAllText(Path.Combine(wizard.Desktop, "BelvoTo", "OLMWizard", "SavingLog.txt"));
            Assert.Contains("Folder : Accounts/me@x.com/com.microsoft.__Messages/Inbox, Emails : 25", log);
            Assert.Contains("File : a.olm, Emails : 27, Contacts : 0, Calendars : 0, Status : Completed", log);
            // The saving log's path is handed to the opener after the export.
            Assert.Contains(Path.Combine(wizard.Desktop, "BelvoTo", "OLMWizard", "SavingLog.txt"), File.ReadAllText(Path.Combine(wizard.Home, "opened.txt")));
        }

        [Fact]
        public void SingleVCardSingleIcsAndSeparatePstGroupTheItems()
        {
            using Wizard wizard = new Wizard();
            string[] archives = { Archive(wizard, "a.olm"), Archive(wizard, "b.olm") };
            Export(wizard, "vCard", archives.Take(1).ToArray(), "click singleVCF");
            // Splitting on the marker gives one more piece than there are markers, hence the - 1;
            // both contacts of a.olm land in one Contacts.vcf.
            Assert.Equal(2, Read(Output(wizard, "Contacts.vcf")).Split("BEGIN:VCARD").Length - 1);

            Directory.Delete(Path.Combine(wizard.Home, "out"), true);
            Export(wizard, "ICS", archives.Take(1).ToArray(), "click singleICS");
            string calendar = Read(Output(wizard, "Calendar.ics"));
            Assert.Equal(2, calendar.Split("BEGIN:VEVENT").Length - 1);
            Assert.Single(calendar.Split("BEGIN:VCALENDAR").Skip(1));

            Directory.Delete(Path.Combine(wizard.Home, "out"), true);
            // sepPst writes one PST per archive, named after it. Entries in a.pst start at
            // Accounts/, without the a/ prefix seen in the combined OLMWizard.pst.
            Export(wizard, "PST", archives, "click sepPst");
            Assert.StartsWith("Accounts/", Read(Output(wizard, "a.pst")));
            Assert.Contains("Accounts/me@x.com/com.microsoft.__Messages/Sent/000001.eml\n", Read(Output(wizard, "b.pst")));
        }

        [Fact]
        public void StopEndsTheArchiveInHandAndBeginsNoOther()
        {
            using Wizard wizard = new Wizard();
            string mails = "<emails>" + string.Concat(Enumerable.Range(0, 25).Select(i => Mail(i, "m" + i, "b"))) + "</emails>";
            // 600 folders of 25 mails, 15,000 in all, keep the export running long enough for the
            // stop request to arrive.
            string big = wizard.Olm("big.olm", Enumerable.Range(0, 600).SelectMany(f => new[] { "Accounts/F" + f + "/", "Accounts/F" + f + "/m.xml=" + mails }).ToArray());
            // answer Yes is stored before the second click Next, so the question that click raises
            // gets Yes when the program takes the answer.
            string output = Export(wizard, "EML", new[] { big, Archive(wizard, "a.olm") }, "answer Yes", "click Next");
            Assert.Contains("alert: Aborted\n  Conversion process is aborted.", output);
            // The email count is whatever was done before the stop.
            Assert.Matches("0: big.olm \\| [0-9]+ \\| 0 \\| 0 \\| 0 \\| Stopped", output);
            // The second archive never gets a row with counts.
            Assert.DoesNotContain("a.olm |", output);
        }
    }
}
