using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace OLMWizard.Tests
{
    public class OnlineTests
    {
        /// <summary>
        /// Login commands go after the export type is chosen, because the login boxes only appear
        /// for that type. They go before the last Next, which starts the upload, and the first wait
        /// lets the archive scan finish.
        /// </summary>
        static string[] Upload(Wizard wizard, string type, params string[] login)
        {
            return new[] { "open " + ExportTests.Archive(wizard, "a.olm"), "click addFiles", "click Next", "wait", "click Next", "choose exportType " + type }
                .Concat(login).Concat(new[] { "click Next", "wait", "show" }).ToArray();
        }

        /// <summary>
        /// Runs the commands against the dovecot stand-in, started and stopped through the script
        /// in stubs/, with the user me@x.com and the password secret.
        /// </summary>
        static string WithImapServer(Wizard wizard, Func<int, string[]> commands)
        {
            int port = Wizard.FreePort();
            string script = Wizard.Stub("imap-server.sh");
            string server = Path.Combine(wizard.Home, "imap");
            Process.Start("bash", new[] { script, "start", server, port.ToString(), "me@x.com", "secret" }).WaitForExit();
            try
            {
                // The port is passed to commands so the IMAP port typed into the wizard is the one
                // the server was just started on.
                return wizard.Run(commands(port));
            }
            finally
            {
                // Stopping in finally ends the server even when the run throws or an assertion
                // inside it fails.
                Process.Start("bash", new[] { script, "stop", server }).WaitForExit();
            }
        }

        [Fact]
        public void ImapUploadPutsTheMailsInTheirFoldersUnderTheBelvoToFolder()
        {
            using Wizard wizard = new Wizard();
            string output = WithImapServer(wizard, port => Upload(wizard, "IMAP", "type emailAddress me@x.com", "type passWord secret", "type imapHost 127.0.0.1",
                "type imapPort " + port));
            Assert.Contains("0: a.olm | 4 | 0 | 0 | 0 | Completed", output);
            // Single fails if the upload made no BelvoTo_ folder or more than one; mails sit in
            // the Maildir new subfolders.
            string root = Directory.GetDirectories(Path.Combine(wizard.Home, "imap", "mail", "me@x.com", "Maildir"), "BelvoTo_*").Single();
            string[] inbox = Directory.GetFiles(Path.Combine(root, "Accounts", "me@x.com", "com.microsoft.__Messages", "Inbox", "new"));
            Assert.Equal(2, inbox.Length);
            Assert.Contains(inbox, mail => File.ReadAllText(mail).Contains("Content-Disposition: attachment; filename=note.txt"));
            // The nested Sub folder holds exactly one mail, kept apart from the two in the Inbox.
            Assert.Single(Directory.GetFiles(Path.Combine(root, "Accounts", "me@x.com", "com.microsoft.__Messages", "Inbox", "Sub", "new")));
        }

        [Fact]
        public void ARefusedImapLoginIsLoggedAndTheArchiveFails()
        {
            using Wizard wizard = new Wizard();
            string output = WithImapServer(wizard, port => Upload(wizard, "IMAP", "type emailAddress me@x.com", "type passWord wrong", "type imapHost 127.0.0.1",
                "type imapPort " + port));
            Assert.Contains("0: a.olm | 0 | 0 | 0 | 0 | Failed", output);
            // The refusal is written to ErrorLog.txt in the BelvoTo/OLMWizard folder on the
            // Desktop, not to standard output.
            Assert.Contains("Authentication failed. in Export.save01", File.ReadAllText(Path.Combine(wizard.Desktop, "BelvoTo", "OLMWizard", "ErrorLog.txt")));
        }

        [Fact]
        public void Office365SignsInAndUploadsToTheExchangeMailbox()
        {
            using Wizard wizard = new Wizard();
            string output = wizard.Run(Upload(wizard, "Office 365"));
            Assert.Contains("0: a.olm | 4 | 0 | 0 | 0 | Completed", output);
            // No login commands are typed here; the mailbox shows up as a folder named for the
            // current user under ExchangeStandIn in HOME.
            string root = Directory.GetDirectories(Path.Combine(wizard.Home, "ExchangeStandIn", Environment.UserName), "BelvoTo_*").Single();
            string[] inbox = Directory.GetFiles(Path.Combine(root, "Accounts", "me@x.com", "com.microsoft.__Messages", "Inbox"), "*.eml");
            Assert.Equal(2, inbox.Length);
            Assert.Contains(inbox, mail => File.ReadAllText(mail).Contains("Subject: Html only"));
        }
    }
}
