/*
 * Covers the first two tabs: choosing and removing archives and folders, then the scan that builds
 * the ticked folder tree. Account is a shared archive layout with a nested Inbox folder, a Sent
 * folder, an attachments folder and one file entry. Shows splits the output into one piece per
 * show command, as in the options tests.
 */
using System.IO;
using System.Linq;

namespace OLMWizard.Tests
{
    public class SelectionAndTreeTests
    {
        const string Messages = "Accounts/me@x.com/com.microsoft.__Messages/";

        static readonly string[] Account =
        {
            "Accounts/", "Accounts/me@x.com/", Messages, Messages + "Inbox/", Messages + "Inbox/Sub/",
            Messages + "Sent/", "Accounts/me@x.com/com.microsoft.__Attachments/", "Accounts/me@x.com/com.microsoft.__Attachments/x/",
            "Categories.xml=<categories/>",
        };

        static string[] Shows(string output)
        {
            return output.Split("> show").Skip(1).ToArray();
        }

        [Fact]
        public void ChosenFilesAndFoldersAreListedAndRemoved()
        {
            using Wizard wizard = new Wizard();
            string a = wizard.Olm("data/a.olm", Account);
            string b = wizard.Olm("data/b.olm", Account);
            string folder = Path.GetDirectoryName(a);
            // ';' joins two file paths in one open. The first removeSelected runs with nothing
            // selected, so its alert comes after the first show and lands in shows[0]. Selecting
            // rows 0 and 2 then leaves only b.olm, renumbered to row 0.
            string[] shows = Shows(wizard.Run("open " + a + ";" + b, "click addFiles", "open " + folder, "click addFolder", "show",
                "click removeSelected", "select fileFolders 0,2", "click removeSelected", "show", "click removeAll", "show"));
            Assert.Contains("0: a.olm | " + a, shows[0]);
            Assert.Contains("1: b.olm | " + b, shows[0]);
            Assert.Contains("2: data | " + folder, shows[0]);
            Assert.Contains("alert: You have not selected any files or folders to remove", shows[0]);
            Assert.Contains("0: b.olm | " + b, shows[1]);
            Assert.DoesNotContain("1: ", shows[1]);
            Assert.DoesNotContain("0: ", shows[2]);
        }

        [Fact]
        public void NextScansChosenArchivesAndArchivesInChosenFolders()
        {
            using Wizard wizard = new Wizard();
            string a = wizard.Olm("a.olm", Account);
            wizard.Olm("data/b.olm", "Accounts/", "Accounts/you@x.com/", "Accounts/you@x.com/Drafts/");
            string output = wizard.Run("click Next", "open " + a, "click addFiles", "open " + Path.Combine(wizard.Home, "data"), "click addFolder",
                "click Next", "wait", "show");
            // Next before any choice gives this alert. After that, both the archive chosen
            // directly and b.olm found inside the chosen data folder are scanned.
            Assert.Contains("alert: You have not selected any files or folders", output);
            string tree = Shows(output)[0];
            Assert.Contains("[x] " + a, tree);
            Assert.Contains("[x] Sub", tree);
            Assert.Contains("[x] b.olm", tree);
            Assert.Contains("[x] Drafts", tree);
            // Every folder starts ticked, the attachments folder is left out of the tree, and Next
            // stays enabled.
            Assert.DoesNotContain("[ ]", tree);
            Assert.DoesNotContain("__Attachments", tree);
            Assert.Contains("Next button \"Next\"\n", tree);
        }

        [Fact]
        public void ArchiveWithNothingInItGivesTheNoValidOlmAlert()
        {
            using Wizard wizard = new Wizard();
            string empty = Path.Combine(wizard.Home, "empty.olm");
            // A zero-byte file is not a readable archive, so the scan finds nothing and Next ends
            // up disabled.
            File.WriteAllText(empty, "");
            string output = wizard.Run("open " + empty, "click addFiles", "click Next", "wait", "show");
            Assert.Contains("alert: Sorry! No valid OLM files found.", output);
            Assert.Contains("Next button \"Next\" disabled", Shows(output)[0]);
        }

        [Fact]
        public void BackDuringAScanStopsItWithoutAnAlert()
        {
            using Wizard wizard = new Wizard();
            // 3000 folder entries make the scan long enough for Back, sent before wait, to
            // interrupt it.
            string big = wizard.Olm("big.olm", Enumerable.Range(0, 3000).Select(i => "Accounts/me/folder" + i + "/").Prepend("Accounts/").ToArray());
            string output = wizard.Run("open " + big, "click addFiles", "click Next", "click Back", "wait", "show", "click Next", "wait", "show");
            string[] shows = Shows(output);
            // Back returns to selectTab with no alert, and a second Next scans the whole archive
            // again, down to its last folder.
            Assert.DoesNotContain("alert:", output);
            Assert.Contains("tab: selectTab", shows[0]);
            Assert.Contains("[x] folder2999", shows[1]);
        }

        [Fact]
        public void TickingSetsAFolderAndAllUnderItAndNextNeedsATickedArchiveFolder()
        {
            using Wizard wizard = new Wizard();
            string a = wizard.Olm("a.olm", Account);
            string output = wizard.Run("open " + a, "click addFiles", "click Next", "wait", "click Tab2Table 1", "show", "click Next",
                "click Tab2Table 4", "show", "click Tab2Table 6", "click Next", "show");
            string[] shows = Shows(output);
            Assert.Contains("1:   [ ] " + a, shows[0]);
            Assert.Contains("[ ] Sub", shows[0]);
            Assert.Contains("alert: No OLM Found", output);
            Assert.Contains("[x] com.microsoft.__Messages", shows[1]);
            Assert.Contains("[x] Sub", shows[1]);
            Assert.Contains("[ ] me@x.com", shows[1]);
            Assert.Contains("tab: optionsTab", shows[2]);
        }

        [Fact]
        public void ArchiveEntriesThatClimbOutOfTheExtractionFolderMakeNothing()
        {
            using Wizard wizard = new Wizard();
            // Entries with '..' steps point outside the extraction folder; the tree keeps only
            // Accounts, and no folder of those names is made on the Desktop or in HOME.
            string a = wizard.Olm("a.olm", "Accounts/", "../../escaped/", "Accounts/../../../escaped2/");
            string tree = Shows(wizard.Run("open " + a, "click addFiles", "click Next", "wait", "show"))[0];
            Assert.Contains("[x] Accounts", tree);
            Assert.DoesNotContain("escaped", tree);
            Assert.False(Directory.Exists(Path.Combine(wizard.Desktop, "escaped")));
            Assert.False(Directory.Exists(Path.Combine(wizard.Home, "escaped2")));
        }
    }
}
