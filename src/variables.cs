/*
 * Holds app-wide state as static fields: config names and paths, the user's selections, the export
 * target and its connections, and the counters and lists an export fills. Nothing here locks; only
 * the two stop flags are volatile, so a write on one thread is seen by a loop that reads them on
 * another.
 */
using System.Collections.Generic;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients.Imap;

namespace OLMWizardforMac
{
    /// <summary>
    /// State shared between the wizard, the tree and the export engine.
    /// </summary>
    public static class variables
    {
        public static string configdir = ".BelvoTo/OLMWizard";
        public static string configfile = "OLMWizard.cfg";
        public static string encdeckey = "<ENCDECKEY>";
        public static string demoProductName = "OLM Wizard (Demo Version)";
        public static string personalProductName = "OLM Wizard (Personal Version)";
        public static string businessProductName = "OLM Wizard (Business Version)";
        // The licence server that activates a key; the setting OLMWIZARD_ACTIVATION_URL points it
        // elsewhere.
        public static string activationUrl = System.Environment.GetEnvironmentVariable("OLMWIZARD_ACTIVATION_URL") ?? "https://www.belvoto.com/activation/";
        /// <summary>
        /// These four stay null until they are set at run time; nothing here builds them from
        /// configdir or configfile.
        /// </summary>
        public static string configbasepath;
        public static string configfilepath;
        public static string configfilepathwithname;
        public static string productType;

        /// <summary>
        /// Every list here starts empty rather than null, so code can add to it without creating it
        /// first.
        /// </summary>
        public static List<SelectedPath> selectedPaths = new List<SelectedPath>();
        public static List<Node> selectedFiles = new List<Node>();
        public static List<string> selectedPST = new List<string>();
        public static string currentPST;
        public static bool olmdir;
        public static volatile bool stopLoad;

        public static string exportType;
        public static string emailId;
        public static string password;
        public static string destination;
        public static string rootname;
        public static int nameType;
        public static bool separatePST;
        public static bool singleVCF;
        public static bool singleICS;
        /// <summary>
        /// This is the only bool here that starts true; every other flag starts false.
        /// </summary>
        public static bool embedAttach = true;
        public static bool connected;
        /// <summary>
        /// The clients and the mailbox info are null until assigned, so code must set them before
        /// use.
        /// </summary>
        public static ImapClient imapClient;
        public static IEWSClient backupeWSClient;
        public static ExchangeMailboxInfo mailboxInfo;

        public static volatile bool stopExport;
        /// <summary>
        /// All counts start at zero, and nothing here resets them between exports.
        /// </summary>
        public static int fileCount;
        public static int fileCountdisp;
        public static int emailCount;
        public static int contactCount;
        public static int calendarCount;
        public static int emailperfolderCount;
        public static int contactperfolderCount;
        public static int calendarperfolderCount;
        public static bool email;
        public static bool contact;
        public static bool calendar;
        public static string pst;
        public static string folder;
        public static string item;
        public static List<string> mboxfilesList = new List<string>();
        public static List<int> totExportedCountlist = new List<int>();
        public static List<int> totContactCountlist = new List<int>();
        public static List<int> totCalendarCountlist = new List<int>();
        public static List<int> totItenCountlist = new List<int>();
        public static List<string> exportStatlist = new List<string>();
    }
}
