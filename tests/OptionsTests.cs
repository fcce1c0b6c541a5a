/*
 * Checks the options tab: which boxes each export type shows, how Thunderbird finds its
 * destination, and how an unreadable product config is handled. ToOptions makes a one-account
 * archive and steps through to the options tab. Shows cuts the program's output into one piece per
 * show command, so each assertion looks at one screen state.
 */
using System.IO;
using System.Linq;

namespace OLMWizard.Tests
{
    public class OptionsTests
    {
        static string[] ToOptions(Wizard wizard)
        {
            string a = wizard.Olm("a.olm", "Accounts/", "Accounts/me/", "Accounts/me/Inbox/");
            return new[] { "open " + a, "click addFiles", "click Next", "wait", "click Next" };
        }

        static string[] Shows(string output)
        {
            // The output is split at every "> show" echo and the text before the first is dropped,
            // so element 0 is what the first show printed, up to the next show.
            return output.Split("> show").Skip(1).ToArray();
        }

        [Fact]
        public void EachExportTypeShowsItsBoxesAndBrowseSetsTheDestination()
        {
            using Wizard wizard = new Wizard();
            // Seven shows result: the default type first, then vCard, ICS, PDF, Gmail, IMAP and
            // EML, the last one after browse has taken the folder given by open.
            string[] shows = Shows(wizard.Run(ToOptions(wizard).Concat(new[]
            {
                "show", "choose exportType vCard", "show", "choose exportType ICS", "show", "choose exportType PDF", "show",
                "choose exportType Gmail", "show", "choose exportType IMAP", "show", "choose exportType EML", "open " + wizard.Home,
                "click browse", "show",
            }).ToArray()));
            Assert.Contains("sepPst checkbox", shows[0]);
            Assert.Contains("fileNames popup \"Subject + Date (dd-mm-yyyy)\"", shows[0]);
            Assert.Contains("singleVCF checkbox", shows[1]);
            Assert.DoesNotContain("sepPst", shows[1]);
            Assert.Contains("singleICS checkbox", shows[2]);
            Assert.DoesNotContain("singleVCF", shows[2]);
            Assert.Contains("embedAttach radio \"Embed attachments in PDF\" on", shows[3]);
            Assert.DoesNotContain("pstBox", shows[3]);
            Assert.Contains("accounDetails text \"Enter Gmail Account Details :\"", shows[4]);
            Assert.Contains("appPassHelp button", shows[4]);
            Assert.DoesNotContain("destBox", shows[4]);
            Assert.Contains("imapHost text", shows[5]);
            Assert.DoesNotContain("appPassHelp", shows[5]);
            Assert.DoesNotContain("loginBox", shows[6]);
            // The EML fileNames popup line must end in ']' right before its line break.
            Assert.Matches("fileNames popup [^\n]*\\]\n", shows[6]);
            Assert.Contains("destPath text \"" + wizard.Home + "\"", shows[6]);
        }

        [Fact]
        public void ThunderbirdTakesTheProfilesLocalFoldersOrAlerts()
        {
            using Wizard wizard = new Wizard();
            string output = wizard.Run(ToOptions(wizard).Concat(new[] { "choose exportType Thunderbird", "show" }).ToArray());
            // With no Thunderbird folder under HOME, the wizard alerts and leaves the destination
            // empty.
            Assert.Contains("alert: Thunderbird Not Found", output);
            Assert.Contains("destPath text \"\"", Shows(output)[0]);

            string profiles = Path.Combine(wizard.Home, "Library", "Thunderbird");
            Directory.CreateDirectory(Path.Combine(profiles, "Profiles", "named.default"));
            Directory.CreateDirectory(Path.Combine(profiles, "Profiles", "chosen"));
            // profiles.ini names the chosen profile as Default, so it wins over the folder ending
            // in .default.
            File.WriteAllText(Path.Combine(profiles, "profiles.ini"), "[Profile0]\nDefault=Profiles/chosen\n");
            output = wizard.Run(ToOptions(wizard).Concat(new[] { "choose exportType Thunderbird", "show" }).ToArray());
            Assert.DoesNotContain("alert:", output);
            Assert.Contains("destPath text \"" + Path.Combine(profiles, "Profiles", "chosen", "Mail", "Local Folders") + "\"", output);

            // Without profiles.ini, the wizard takes the profile folder whose name ends in
            // .default.
            File.Delete(Path.Combine(profiles, "profiles.ini"));
            output = wizard.Run(ToOptions(wizard).Concat(new[] { "choose exportType Thunderbird", "show" }).ToArray());
            Assert.Contains("destPath text \"" + Path.Combine(profiles, "Profiles", "named.default", "Mail", "Local Folders") + "\"", output);
        }

        [Fact]
        public void AnUnreadableProductConfigAlertsAndKeepsTheDemoEdition()
        {
            using Wizard wizard = new Wizard();
            string config = Path.Combine(wizard.Home, ".BelvoTo", "OLMWizard");
            Directory.CreateDirectory(config);
            // A line that is not a config line makes the file unreadable; the wizard alerts and
            // keeps the demo title and the Activate button.
            File.WriteAllText(Path.Combine(config, "OLMWizard.cfg"), "not a config line\n");
            string output = wizard.Run("show");
            Assert.Contains("alert: Error in reading product config file.", output);
            Assert.Contains("window: OLM Wizard (Demo Version)", output);
            Assert.Contains("ActLic button \"Activate\"", output);
        }
    }
}
