/*
 * Drives the wizard through scripted commands to check the edition. Activation first with no
 * server listening, then against a local licence server that refuses the key, must leave the demo
 * title and Activate button in place. The About sheet must show edition and version, and its help,
 * support and buy buttons must hand links to the opener.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace OLMWizard.Tests
{
    public class EditionTests
    {
        [Fact]
        public void ActivationIsRefusedAndTheEditionStaysDemo()
        {
            using Wizard wizard = new Wizard();
            // A free port with nothing listening yet makes the first run hit the
            // unreachable-server alert.
            int port = Wizard.FreePort();
            wizard.Settings["OLMWIZARD_ACTIVATION_URL"] = "http://127.0.0.1:" + port + "/";
            // The first activate has no key typed and must stop at the key prompt; the second
            // sends the typed key.
            string[] commands = { "click ActLic", "click activate", "type licenseKey ABCD-1234", "click activate", "click cancelActivation", "show" };
            string output = wizard.Run(commands);
            Assert.Contains("alert: Please enter the licence key.", output);
            Assert.Contains("alert: Unable to reach the activation server.", output);

            using Process server = Process.Start("python3", new[] { Wizard.Stub("licence-server.py"), port.ToString() });
            try
            {
                // Polls for up to 100 × 100 ms, about ten seconds, until the licence server
                // accepts a connection.
                for (int tries = 0; !Listens(port) && tries < 100; tries++)
                {
                    Thread.Sleep(100);
                }
                output = wizard.Run(commands);
            }
            finally
            {
                server.Kill();
            }
            Assert.Contains("alert: Activation failed. Please check the licence key.", output);
            Assert.DoesNotContain("sheet:", output);
            Assert.Contains("window: OLM Wizard (Demo Version)", output);
            Assert.Contains("ActLic button \"Activate\"", output);
            Assert.False(Directory.Exists(Path.Combine(wizard.Home, ".BelvoTo")));
        }

        static bool Listens(int port)
        {
            try
            {
                using TcpClient client = new TcpClient("127.0.0.1", port);
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        [Fact]
        public void AboutShowsTheEditionAndVersionAndTheLinksGoToTheOpener()
        {
            using Wizard wizard = new Wizard();
            string output = wizard.Run("click about", "show", "click closeAbout", "click help", "click support", "click buy", "show");
            Assert.Contains("productName text \"OLM Wizard (Demo Version)\"", output);
            Assert.Matches("version text \"Version \\d+\\.\\d+", output);
            Assert.DoesNotContain("sheet:", output.Split("> click closeAbout")[1]);
            string opened = Path.Combine(wizard.Home, "opened.txt");
            // The links reach opened.txt in the background, so this waits up to about ten seconds
            // for three lines.
            for (int tries = 0; (!File.Exists(opened) || File.ReadAllLines(opened).Length < 3) && tries < 100; tries++)
            {
                Thread.Sleep(100);
            }
            string[] links = { "https://www.belvoto.com/olm/", "https://www.belvoto.com/olm/", "https://www.belvoto.com/support/" };
            // Sorted because the test does not rely on the order in which the lines were written.
            Assert.Equal(links, File.ReadAllLines(opened).OrderBy(link => link));
        }
    }
}
