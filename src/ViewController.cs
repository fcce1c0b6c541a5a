/*
 * Drives a tabbed macOS wizard that turns OLM archives into local files or sends them to an online
 * mailbox. The user picks files and folders, and NextButtonClick scans them on a BackgroundWorker
 * into a Node tree shown in an outline view. It then collects the archive paths under "olmdir"
 * nodes into variables.selectedPST and either starts an export worker directly or first signs in
 * on a separate thread. Most settings and progress live in the static variables class: the
 * background workers write to it, and two System.Timers.Timer handlers read it on the main thread
 * to redraw progress. Back and Next move between tabs and reset shared state; stopLoad is polled
 * by the extraction loop, and stopExport is checked when the export worker completes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Resources;
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using AppKit;
using Foundation;
using ExportAs;
using Aspose.Email;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Storage.Pst;
using Microsoft.Identity.Client;
using OLMWizardforMac;

namespace OLMWizardforMac
{
    /// <summary>
    /// Controller for the main window's tab view. Its own fields hold the tree, table sources and
    /// timers for the current run, while most options and counters sit in the static variables
    /// class, where the workers and timer handlers can also reach them.
    /// </summary>
    [Register("ViewController")]
    public class ViewController : NSViewController
    {
        /// <summary>
        /// Application ID passed to PublicClientApplicationBuilder when getEWSDestconnection signs
        /// in to the destination mailbox.
        /// </summary>
        public static string ClientId = "<CLIENT_ID>";
        /// <summary>
        /// Authority tenant for that sign-in; "common" accepts both work or school accounts and
        /// personal accounts.
        /// </summary>
        public static string Tenant = "common";
        /// <summary>
        /// Data source for the scan outline view; NextButtonClick makes a new one for each scan,
        /// holding only the root node.
        /// </summary>
        private Tab2TableDataSource Tab2DataSourceObj;
        /// <summary>
        /// Root of the current scan. NextButtonClick sets it to the same object as nodeTree, and
        /// treeload_RunWorkerCompleted checks its child count to decide whether any archive was
        /// found.
        /// </summary>
        protected Node nodeTreeRoot;
        /// <summary>
        /// Set by ViewWillDisappear so that the next ViewWillAppear skips its setup once.
        /// </summary>
        private bool downButton;
        /// <summary>
        /// Node the scan attaches top-level entries to; created by Next on the select tab and
        /// cleared by Back from the tree tab.
        /// </summary>
        protected Node nodeTree;
        private bool connect;
        string strCurrentFileName;

        string strOffice365Path;
        ExchangeFolderInfo RootFolder;

        static IPublicClientApplication clientApp;
        public static AuthenticationResult result;
        public static string at;

        static IPublicClientApplication destclientApp;
        public static AuthenticationResult destresult;
        /// <summary>
        /// Access token from the last interactive sign-in; RefreshOffice365DestToken wraps it in a
        /// new OAuthNetworkCredential on each call.
        /// </summary>
        public static string destat;

        public static NetworkCredential networkCredential = null;
        /// <summary>
        /// Credential used to build variables.backupeWSClient; replaced on every
        /// RefreshOffice365DestToken call.
        /// </summary>
        public static NetworkCredential backupnetworkCredential = null;

        string strOffice365URIName = "https://outlook.office365.com/EWS/Exchange.asmx";
        string strOffice365URINameTarget = "https://outlook.office365.com/EWS/Exchange.asmx";
        /// <summary>
        /// Overwritten with the first EWS host URL that accepts the credential during
        /// RefreshOffice365DestToken.
        /// </summary>
        string strOffice365URINameSource = "https://outlook.office365.com/EWS/Exchange.asmx";

        PersonalStorage pst;
        FolderInfo fi;
        List<FolderInfo> folds;

        /// <summary>
        /// Paths shown in the fileFolders table. Kept index-aligned with variables.selectedPaths,
        /// because remSelectedbtn removes the same index from both lists.
        /// </summary>
        PathTableDataSource DataSource = new PathTableDataSource();

        private List<string> files = new List<string>();

        /// <summary>
        /// Rows of the export progress table, rebuilt from the shared per-file lists each time
        /// exportTimer fires.
        /// </summary>
        private ExportTableDataSource exportTable = new ExportTableDataSource();

        /// <summary>
        /// Reused for every export run. System.Timers.Timer raises Elapsed on a thread-pool thread,
        /// which is why its handler hops to the main thread before touching views.
        /// </summary>
        readonly System.Timers.Timer exportTimer = new System.Timers.Timer();
        /// <summary>
        /// Redraws the scan tree while the scan worker runs. Its Interval is never set here, so it
        /// fires at the System.Timers.Timer default of 100 ms.
        /// </summary>
        readonly System.Timers.Timer treeloadTimer = new System.Timers.Timer();

        public ViewController(IntPtr handle) : base(handle)
        {
        }
        #region Load
        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
        }

        public override NSObject RepresentedObject
        {
            get
            {
                return base.RepresentedObject;
            }
            set
            {
                base.RepresentedObject = value;
            }
        }
        #endregion

        /// <summary>
        /// Progress refresh for an export run, marshalled to the main thread before it touches any
        /// view. It switches spinners from the shared counters: while fileCountdisp is 0 only
        /// ExportCursor spins; once it is positive, ExportCursor hides and Export2Cursor shows;
        /// when fileCount equals the number of selected archives, Export2Cursor is hidden too. It
        /// then rebuilds every row of the export table.
        /// </summary>
        private void exportTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            BeginInvokeOnMainThread(delegate
            {
                ShowExportCursor();
                if (variables.fileCountdisp > 0)
                {
                    HideExportCursor();
                    ShowExport2Cursor();
                }
                if (variables.fileCount == variables.selectedPST.Count)
                {
                    HideExport2Cursor();
                }
                // Each label is only overwritten when the worker has set a value, so a null leaves
                // the previous text showing.
                if (variables.pst != null)
                {
                    psttext.StringValue = variables.pst;
                }
                if (variables.folder != null)
                {
                    foldertext.StringValue = variables.folder;
                }
                if (variables.item != null)
                {
                    itemtext.StringValue = variables.item;
                }
                // exportProgress.MaxValue was set to the selected archive count when the run
                // started, so with 4 archives and fileCount 2 the bar is half full.
                exportProgress.DoubleValue = variables.fileCount;
                totalFiles.StringValue = "Total file(s) exported : " + variables.fileCount;
                // Rows are cleared and re-added on every tick rather than updated. mboxfilesList,
                // the three count lists and exportStatlist must each hold at least fileCountdisp
                // entries, or the indexer throws inside the main-thread delegate.
                exportTable.ExportList.Clear();
                for (int i = 0; i < variables.fileCountdisp; i++)
                {
                    // Here ExportTable names the row type; on the lines below the same name
                    // resolves to the outlet property, because C# picks the type in a new
                    // expression and the property in member access. The fifth column is always
                    // "0".
                    exportTable.ExportList.Add(
                        new ExportTable(
                            variables.mboxfilesList[i],
                            variables.totExportedCountlist[i].ToString(),
                            variables.totContactCountlist[i].ToString(),
                            variables.totCalendarCountlist[i].ToString(),
                            "0",
                            variables.exportStatlist[i]
                            )
                        );
                }
                // A new delegate object is attached on every tick, wrapping the same exportTable
                // list.
                ExportTable.DataSource = exportTable;
                ExportTable.Delegate = new ExportTableDelegate(exportTable);
                this.ExportTable.ReloadData();
            });
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

        /// <summary>
        /// Reports whether a path is already selected: true only when variables.selectedPaths is
        /// non-empty and some entry's MBOXPath contains path as a substring, so with "/a/b/x.olm"
        /// selected, asking about "b/x.olm" also gives true. Any exception yields false.
        /// </summary>
        public bool fileexistsinlist(string path)
        {
            try
            {
                bool ans = true;
                if (variables.selectedPaths.Count == 0)
                {
                    ans = false;
                }
                if (variables.selectedPaths.Find(x => x.MBOXPath.Contains(path)) == null)
                {
                    ans = false;
                }
                return ans;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Periodic redraw of the scan tree while treeload runs. It keeps the scan spinner and
        /// label visible, reloads the outline view and expands the root and each of its leaves; any
        /// exception is dropped, so a failed redraw just waits for the next tick.
        /// </summary>
        private void treeloadTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            BeginInvokeOnMainThread(delegate
            {
                ShowTVCursor();
                try
                {
                    this.Tab2Table.ReloadData();
                    this.Tab2Table.ExpandItem(nodeTree);
                    if (nodeTree.IsItemGroup)
                    {
                        foreach (Node n in nodeTree.leaf)
                        {
                            this.Tab2Table.ExpandItem(n);
                        }
                    }
                }
                catch
                {
                }
            });
        }

        /// <summary>
        /// Runs when the scan worker ends. With no top-level entries under the root and Back not
        /// pressed, it shows the "no valid OLM" alert and Next stays disabled. Otherwise Next is
        /// enabled and stopLoad is cleared; that path is also taken after Back set stopLoad, which
        /// resets the flag for the next scan.
        /// </summary>
        private void treeload_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The timer is stopped first so that it queues no further redraws after the scan has
            // ended.
            treeloadTimer.Stop();
            HideTVCursor();
            if (nodeTreeRoot.Tab2TableList.Count == 0 && variables.stopLoad == false)
            {
                NSAlert alert = new NSAlert()
                {
                    MessageText = "Sorry! No valid OLM files found.",
                    InformativeText = "Please press Back button and select valid OLM files",
                    Icon = NSImage.ImageNamed(NSImageName.Caution)
                };
                alert.RunModal();
            }
            else
            {
                Next.Enabled = true;
                variables.stopLoad = false;
            }
        }

        /// <summary>
        /// Worker body for the scan. It runs getTreeview off the main thread, so that method routes
        /// its view updates through BeginInvokeOnMainThread.
        /// </summary>
        private void treeload_DoWork(object sender, DoWorkEventArgs e)
        {
            getTreeview();
        }

        /// <summary>
        /// Runs after the export worker ends and reports an abort or a finish, depending on
        /// stopExport. Both branches stop the progress timer, re-enable Back, write a closing log
        /// line, open the saving log and, when one was set, the destination folder through the
        /// shell, then clear variables.destination. Afterwards it swaps Next for the report button
        /// and resets the three item flags and stopExport for the next run.
        /// </summary>
        private void Exportbgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (variables.stopExport == true)
            {
                NSAlert alert = new NSAlert()
                {
                    MessageText = "Aborted",
                    InformativeText = "Conversion process is aborted.",
                    Icon = NSImage.ImageNamed(NSImageName.Caution)
                };
                alert.RunModal();
                Back.Enabled = true;
                Back.Hidden = false;
                exportTimer.Stop();
                Log.WriteLog("\n");
                Log.WriteLog("Conversion aborted.");
                Process.Start(new ProcessStartInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "/BelvoTo/OLMWizard/SavingLog.txt") { UseShellExecute = true });
                if (variables.destination != null)
                {
                    Process.Start(new ProcessStartInfo(variables.destination) { UseShellExecute = true });
                }
                variables.destination = null;
            }
            else
            {
                NSAlert alert = new NSAlert();
                // Product type "1" is also what ReadEntryFromConfigFile returns when the config
                // file is missing or unreadable, so those cases show the limited-conversion
                // message.
                if (variables.productType == "1")
                {
                    alert.MessageText = "Conversion Completed";
                    alert.InformativeText = "Demo version will convert upto 25 emails from each folders of OLM file. To convert all emails, please purchase full version of the software.";
                    alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                    alert.RunModal();
                }
                else
                {
                    alert.MessageText = "Conversion Completed";
                    alert.InformativeText = "You have successfully converted all your OLM files.";
                    alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                    alert.RunModal();
                }
                exportTimer.Stop();
                Back.Enabled = true;
                Back.Hidden = false;
                Log.WriteLog("\n");
                Log.WriteLog("Conversion completed successfully");
                Process.Start(new ProcessStartInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "/BelvoTo/OLMWizard/SavingLog.txt") { UseShellExecute = true });
                if (variables.destination != null)
                {
                    Process.Start(new ProcessStartInfo(variables.destination) { UseShellExecute = true });
                }
                variables.destination = null;
            }

            // Export2Cursor is hidden here because the timer has stopped and will no longer hide
            // it.
            HideExport2Cursor();
            Next.Enabled = false;
            Next.Hidden = true;
            viewReport.Hidden = false;
            viewReport.Enabled = true;
            variables.email = false;
            variables.contact = false;
            variables.calendar = false;
            variables.stopExport = false;
        }

        /// <summary>
        /// Interactive OAuth sign-in for the Office 365, Outlook.com and Hotmail targets. It builds
        /// a public client with a localhost redirect URI and the AzurePublic authority for Tenant,
        /// requests the EWS AccessAsUser.All scope, and waits for the interactive flow to finish.
        /// The token goes to destat and a credential made from it to backupnetworkCredential; for
        /// any other export type nothing happens.
        /// </summary>
        public void getEWSDestconnection()
        {
            if (variables.exportType == "Office 365" || variables.exportType == "Outlook.com" || variables.exportType == "Hotmail")
            {

                IPublicClientApplication app = PublicClientApplicationBuilder.Create(ClientId)
                .WithRedirectUri("http://localhost:56648/")
                .WithAuthority(AzureCloudInstance.AzurePublic, Tenant, true).Build();

                string[] scopes = new string[] { "https://outlook.office365.com/EWS.AccessAsUser.All" };

                // GetAwaiter().GetResult() blocks the calling thread until sign-in completes; a
                // failure or cancellation comes back as an exception, which startlogin turns into
                // an alert.
                AuthenticationResult result = app.AcquireTokenInteractive(scopes).ExecuteAsync().GetAwaiter().GetResult();
                destat = result.AccessToken;
                backupnetworkCredential = new OAuthNetworkCredential(destat);
                destclientApp = app;
            }
        }

        /// <summary>
        /// Signs in, brings this app to the front, then connects to EWS. It returns 1 on failure
        /// and 0 on success, following RefreshOffice365DestToken, where 0 means connected.
        /// </summary>
        public int EWSDestLogin()
        {
            getEWSDestconnection();
            // ActivateIgnoringOtherApps(true) brings this app in front even while another app is
            // active.
            BringWindowFront();
            if (RefreshOffice365DestToken() == 1)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        public void BringWindowFront()
        {
            NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
        }
        #region "Check Login"
        /// <summary>
        /// Builds the EWS client for the destination mailbox and returns 0 when a client exists
        /// afterwards, 1 otherwise. Any exception, including one from GetMailboxInfo, is logged
        /// with the VC.ROST01 tag and gives 1. For export types outside the three cloud ones it
        /// only checks whether a client was stored earlier.
        /// </summary>
        public int RefreshOffice365DestToken()
        {
            try
            {
                if (variables.exportType == "Office 365" || variables.exportType == "Outlook.com" || variables.exportType == "Hotmail")
                {
                    backupnetworkCredential = new OAuthNetworkCredential(destat);

                    if (backupnetworkCredential != null)
                    {
                        // The validation callback accepts a server certificate only when
                        // SslPolicyErrors is None.
                        System.Net.ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(ValidateRemoteCertificate);
                        List<string> ewsHosts = new List<string>();
                        ewsHosts.Add("outlook.office365.com");
                        ewsHosts.Add("outlook.office365.us");
                        ewsHosts.Add("outlook.office365.de");
                        ewsHosts.Add("outlook-dod.office365.us");

                        System.Net.ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(ValidateRemoteCertificate);
                        // Hosts are tried in list order, and the loop stops at the first whose
                        // GetEWSClient call does not throw; that URL is kept in
                        // strOffice365URINameSource. If all four throw, the call below runs on
                        // whatever client was stored before, or null, and any exception falls
                        // through to the outer catch.
                        for (int i = 0; i < ewsHosts.Count; i++)
                        {
                            try
                            {
                                string office365Path = String.Format("https://{0}/ews/exchange.asmx", ewsHosts[i]);
                                variables.backupeWSClient = EWSClient.GetEWSClient(office365Path, backupnetworkCredential);
                                strOffice365URINameSource = office365Path;
                                break;
                            }
                            catch
                            {

                            }
                        }
                        variables.mailboxInfo = variables.backupeWSClient.GetMailboxInfo();
                    }
                    else
                    {
                        System.Net.ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(ValidateRemoteCertificate);
                        variables.backupeWSClient = EWSClient.GetEWSClient(strOffice365URINameSource, variables.emailId, variables.password);
                        variables.mailboxInfo = variables.backupeWSClient.GetMailboxInfo();
                    }
                }
                if (variables.backupeWSClient != null)
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                String msg = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + msg + " in VC.ROST01");
            }
            return 1;
        }

        /// <summary>
        /// Certificate callback: accepts a TLS connection only when the platform reports no SSL
        /// policy errors.
        /// </summary>
        static bool ValidateRemoteCertificate(object sender,
                                      X509Certificate cert,
                                      X509Chain chain,
                                      SslPolicyErrors policyErrors)
        {
            return policyErrors == SslPolicyErrors.None;
        }
        #endregion

        /// <summary>
        /// Connects to the chosen online target and, on success, starts the export run.
        /// NextButtonClick starts it on its own thread, but it queues its whole body onto the main
        /// thread at once, so the alerts and view changes run there and connected is only read
        /// inside that queued block. Each target has its own try block whose catch hides the login
        /// spinner and picks an alert by text in the exception message.
        /// </summary>
        public void startlogin()
        {
            bool connected = false;
            BeginInvokeOnMainThread(delegate
            {
                // Office 365, Outlook.com and Hotmail go through OAuth and EWS; EWSDestLogin
                // returns 1 for failure, which leaves connected false without an alert.
                if (variables.exportType == "Office 365" || variables.exportType == "Outlook.com" || variables.exportType == "Hotmail")
                {
                    try
                    {
                        if (EWSDestLogin() == 1)
                        {
                            connected = false;
                        }
                        else
                        {
                            connected = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        HideLoginCursor();
                        connected = false;
                        NSAlert alert = new NSAlert();
                        // Messages are matched by substring: "Invalid credentials" first, then
                        // "TimeoutException", and anything else gets the general connection
                        // message.
                        if (ex.Message.Contains("Invalid credentials"))
                        {
                            alert.MessageText = "Authentication failed";
                            alert.InformativeText = "Please enter valid credentials.";
                            alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            alert.RunModal();
                        }
                        else if (ex.Message.Contains("TimeoutException"))
                        {
                            alert.MessageText = "Authentication failed";
                            alert.InformativeText = "Please enter valid Office 365 host address.";
                            alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            alert.RunModal();
                        }
                        else
                        {
                            alert.MessageText = "Authentication failed";
                            alert.InformativeText = "Please check your internet connection or Office host address.";
                            alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            alert.RunModal();
                        }
                    }
                }
                else
                if (variables.exportType == "Gmail")
                {
                    try
                    {
                        int port = 993;
                        if (variables.emailId.LastIndexOf("@") == -1)
                            variables.emailId += "@" + "gmail.com";
                        // Port 993 is the standard IMAP-over-TLS port, SecurityOptions.Auto lets
                        // the library choose the TLS mode, and Timeout is 40000 ms. ListFolders
                        // needs a server exchange, so bad credentials fail inside this try rather
                        // than later.
                        variables.imapClient = new ImapClient("imap.gmail.com", port, variables.emailId, variables.password);
                        variables.imapClient.Timeout = 40000;
                        variables.imapClient.SecurityOptions = SecurityOptions.Auto;
                        variables.imapClient.ListFolders();
                        connected = true;
                    }
                    catch (Exception ex)
                    {
                        HideLoginCursor();
                        connected = false;
                        NSAlert alert = new NSAlert();
                        if (ex.Message.Contains("Invalid credentials"))
                        {
                            alert.MessageText = "Authentication failed";
                            alert.InformativeText = "Please enter valid credentials.";
                            alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            alert.RunModal();
                        }
                        else if (ex.Message.Contains("TimeoutException"))
                        {
                            alert.MessageText = "Authentication failed";
                            alert.InformativeText = "Please enter valid Gmail host address.";
                            alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            alert.RunModal();
                        }
                        else
                        {
                            alert.MessageText = "Authentication failed";
                            alert.InformativeText = "Please check your internet connection or Gmail host address.";
                            alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            alert.RunModal();
                        }
                    }
                }
                else
                if (variables.exportType == "Yahoo")
                {
                    try
                    {
                        int port = 993;
                        if (variables.emailId.LastIndexOf("@") == -1)
                            variables.emailId += "@" + "yahoo.com";
                        variables.imapClient = new ImapClient("imap.mail.yahoo.com", port, variables.emailId, variables.password);
                        variables.imapClient.Timeout = 40000;
                        variables.imapClient.SecurityOptions = SecurityOptions.Auto;
                        variables.imapClient.ListFolders();
                        connected = true;
                    }
                    catch (Exception ex)
                    {
                        HideLoginCursor();
                        connected = false;
                        NSAlert alert = new NSAlert();
                        // This branch checks for "Invalid Credentials" with a capital C, and
                        // Contains is case-sensitive, so it matches different text from the Gmail
                        // branch.
                        if (ex.Message.Contains("Invalid Credentials"))
                        {
                            alert.MessageText = "Authentication failed";
                            alert.InformativeText = "Please enter valid credentials.";
                            alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            alert.RunModal();
                        }
                        else if (ex.Message.Contains("TimeoutException"))
                        {
                            alert.MessageText = "Authentication failed";
                            alert.InformativeText = "Please enter valid Yahoo mail host address.";
                            alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            alert.RunModal();
                        }
                        else
                        {
                            alert.MessageText = "Authentication failed";
                            alert.InformativeText = "Please check your internet connection or Yahoo host address.";
                            alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            alert.RunModal();
                        }
                    }
                }
                else
                if (variables.exportType == "IMAP")
                {
                    try
                    {
                        // Host and port come straight from the IMAP fields; a non-numeric port
                        // makes int.Parse throw into the catch below. No folder listing is done
                        // here, so connected becomes true as soon as the client object is built.
                        int port = int.Parse(imapPort.StringValue.ToString());
                        variables.imapClient = new ImapClient(imapHost.StringValue, port, variables.emailId, variables.password);
                        variables.imapClient.Timeout = 40000;
                        variables.imapClient.SecurityOptions = SecurityOptions.Auto;
                        connected = true;
                    }
                    catch (Exception ex)
                    {
                        HideLoginCursor();
                        connected = false;
                        NSAlert alert = new NSAlert();
                        if (ex.Message.Contains("Invalid Credentials"))
                        {
                            alert.MessageText = "Authentication failed";
                            alert.InformativeText = "Please enter valid credentials.";
                            alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            alert.RunModal();
                        }
                        else if (ex.Message.Contains("TimeoutException"))
                        {
                            alert.MessageText = "Authentication failed";
                            alert.InformativeText = "Please enter valid IMAP host address.";
                            alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            alert.RunModal();
                        }
                        else
                        {
                            alert.MessageText = "Authentication failed";
                            alert.InformativeText = "Please check your internet connection or IMAP host address.";
                            alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            alert.RunModal();
                        }
                    }
                }
                // The result is published to variables.connected. On failure nothing else changes
                // and the options tab stays shown.
                variables.connected = connected;
                if (variables.connected)
                {
                    exportTable.ExportList.Clear();
                    ExportTable.DataSource = exportTable;
                    ExportTable.Delegate = new ExportTableDelegate(exportTable);
                    this.ExportTable.ReloadData();
                    // Same export start as the local path in NextButtonClick, except that Back
                    // stays enabled and the timer interval is set to one second.
                    tabview.Select(exportTab);

                    Back.Enabled = true;
                    Back.Hidden = false;
                    Next.Enabled = true;
                    Next.Hidden = false;
                    Next.Title = "Stop";

                    HideLoginCursor();

                    BackgroundWorker Exportbgw = new BackgroundWorker();
                    Exportbgw.DoWork += new DoWorkEventHandler(Exportbgw_DoWork);
                    Exportbgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Exportbgw_RunWorkerCompleted);
                    // Removing the handler before adding it keeps exactly one Elapsed handler
                    // attached across repeated runs.
                    exportTimer.Enabled = true;
                    exportTimer.Interval = 1000;
                    exportTimer.Elapsed -= exportTimer_Elapsed;
                    exportTimer.Elapsed += new System.Timers.ElapsedEventHandler(exportTimer_Elapsed);
                    exportTimer.Start();

                    // The progress maximum is the number of distinct selected archives, matching
                    // what exportTimer_Elapsed writes as DoubleValue.
                    exportProgress.MaxValue = variables.selectedPST.Count;
                    // The worker was just created, so IsBusy is false and RunWorkerAsync always
                    // runs here.
                    if (!Exportbgw.IsBusy)
                    {
                        Exportbgw.RunWorkerAsync();
                    }
                }
            });
        }

        /// <summary>
        /// Export worker body. It makes sure the app's folder under the Desktop exists, the same
        /// folder SavingLog.txt is later opened from, writes a header with the start time and
        /// export type, then calls Export.save. A failure while preparing the log is ignored, so
        /// the export still runs.
        /// </summary>
        private void Exportbgw_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                path = path + "/BelvoTo/OLMWizard";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                Log.WriteLog("\n");
                Log.WriteLog("----------------------------------------------");
                Log.WriteLog("Start Date & Time : " + System.DateTime.Now.ToString());
                Log.WriteLog("----------------------------------------------");
                Log.WriteLog("\n");
                Log.WriteLog("Saving Type : " + variables.exportType);
            }
            catch
            {

            }
            Export.save();
        }

        #region "Build treeview"
        /// <summary>
        /// Depth-first walk that collects archives to export. A node typed "olmdir" with State 2
        /// adds its PST path to olms and itself to variables.selectedFiles, and either way every
        /// child is visited. Every folder node from one archive carries the same PST path, which is
        /// why the caller applies Distinct.
        /// </summary>
        public void getCheckedNodes(Node n, List<string> olms)
        {
            if (n.Type == "olmdir" && n.State == 2)
            {
                olms.Add(n.PST);
                variables.selectedFiles.Add(n);
                foreach (Node n1 in n.Tab2TableList)
                {
                    getCheckedNodes(n1, olms);
                }
            }
            else
            {
                foreach (Node n1 in n.Tab2TableList)
                {
                    getCheckedNodes(n1, olms);
                }
            }
        }

        #endregion
        #region Cursors

        /// <summary>
        /// The spinner helpers show or hide a progress indicator and start or stop its animation.
        /// Each one catches and drops any exception, so a null outlet never stops the caller.
        /// </summary>
        public void ShowBusyCursor()
        {
            try
            {
                BusyCursor.Hidden = false;
                BusyCursor.StartAnimation(this);
            }
            catch (Exception e)
            {
                String msg = String.Format("{0} exception caught", e);
            }
        }

        public void HideBusyCursor()
        {
            try
            {
                BusyCursor.StopAnimation(this);
                BusyCursor.Hidden = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shows the scan spinner without its label; ShowTVCursor also shows scanningText.
        /// </summary>
        public void ShowScanCursor()
        {
            try
            {
                ScanCursor.Hidden = false;
                ScanCursor.StartAnimation(this);
            }
            catch
            {
            }
        }

        public void HideScanCursor()
        {
            try
            {
                ScanCursor.StopAnimation(this);
                ScanCursor.Hidden = true;
            }
            catch (Exception e)
            {
                String msg = String.Format("{0} exception caught", e);
            }
        }
        /// <summary>
        /// ExportCursor is the spinner shown before any file row exists; exportTimer_Elapsed swaps
        /// it for Export2Cursor once fileCountdisp is positive.
        /// </summary>
        public void ShowExportCursor()
        {
            try
            {
                ExportCursor.Hidden = false;
                ExportCursor.StartAnimation(this);
            }
            catch (Exception e)
            {
                String msg = String.Format("{0} exception caught", e);
            }
        }

        public void HideExportCursor()
        {
            try
            {
                ExportCursor.StopAnimation(this);
                ExportCursor.Hidden = true;
            }
            catch (Exception e)
            {
                String msg = String.Format("{0} exception caught", e);
            }
        }
        public void ShowExport2Cursor()
        {
            try
            {
                Export2Cursor.Hidden = false;
                Export2Cursor.StartAnimation(this);
            }
            catch (Exception e)
            {
                String msg = String.Format("{0} exception caught", e);
            }
        }

        /// <summary>
        /// Called by the timer once every archive is counted, and again by the worker completion
        /// handler.
        /// </summary>
        public void HideExport2Cursor()
        {
            try
            {
                Export2Cursor.StopAnimation(this);
                Export2Cursor.Hidden = true;
            }
            catch (Exception e)
            {
                String msg = String.Format("{0} exception caught", e);
            }
        }
        #endregion
        #region Outlook View
        /// <summary>
        /// Runs on the background worker. It fills nodeTree from the paths the user chose: folders
        /// are walked as they are, and single ".olm" files are expanded first. An exception ends
        /// the scan of that path without an error being shown, and the next path is scanned.
        /// </summary>
        public void getTreeview()
        {
            // Paths are read from DataSource, the table's list; addFilesbtn and addFoldersbtn
            // append to it and to variables.selectedPaths together, so both hold the same entries.
            foreach (SelectedPath currPath in DataSource.Paths)
            {
                try
                {
                    if (currPath.isFolder == true)
                    {
                        // A chosen folder becomes a "dir" node, and its subtree is built by
                        // walking the real directory.
                        Node n = new Node(currPath.MBOXPath, currPath.MBOXPath, "dir", "");
                        n.Parent = nodeTree;
                        n.State = 2;
                        nodeTree.Tab2TableList.Add(n);
                        addNodes(n, currPath.MBOXPath);
                    }
                    else
                    {
                        FileInfo details = new FileInfo(currPath.MBOXPath);
                        // Only non-empty files whose extension is exactly ".olm" are used; the
                        // comparison is case-sensitive, so ".OLM" is skipped.
                        if (details.Extension == ".olm" && details.Length > 0)
                        {
                            variables.currentPST = currPath.MBOXPath;
                            Node n = new Node(currPath.MBOXPath, currPath.MBOXPath, "file", variables.currentPST);
                            n.Parent = nodeTree;
                            n.State = 2;
                            nodeTree.Tab2TableList.Add(n);
                            // The archive's folder layout is rebuilt as empty directories on the
                            // Desktop and walked with olmdir set, so every node below it is typed
                            // "olmdir"; afterwards that temporary tree is deleted with all its
                            // subfolders.
                            string p = ExtractFoldersfromOLM(currPath.MBOXPath);
                            variables.olmdir = true;
                            addNodes(n, p);
                            Directory.Delete(p, true);
                            variables.olmdir = false;
                        }
                    }
                    // The worker thread may not touch the outline view, so a refresh is queued on
                    // the main thread after each path.
                    BeginInvokeOnMainThread(delegate
                    {
                        RefreshTab2();
                    });
                }
                catch
                {
                    // An archive that failed mid-walk must not tag the next path's folders.
                    variables.olmdir = false;
                }
            }
        }
        #region outlooktreeview
        /// <summary>
        /// Recursively adds one node per non-empty .olm file and one per subfolder under path. Each
        /// .olm file is expanded with ExtractFoldersfromOLM and walked in olmdir mode; each
        /// subfolder becomes an "olmdir" node while olmdir is set, else a "dir" node with an empty
        /// PST path. All nodes start with State 2, and a redraw is queued for every file and folder
        /// seen, including files that are not archives.
        /// </summary>
        public void addNodes(Node n, string path)
        {
            //Add palpables.
            foreach (string f in Directory.GetFiles(path))
            {
                FileInfo details = new FileInfo(f);
                if (details.Extension == ".olm" && details.Length > 0)
                {
                    // currentPST is read when the extracted subfolders are turned into nodes, so
                    // it must be set before the recursive call.
                    variables.currentPST = f;
                    Node nf = new Node(Path.GetFileName(f), f, "file", variables.currentPST);
                    nf.Parent = n;
                    nf.State = 2;
                    n.Tab2TableList.Add(nf);
                    string p = ExtractFoldersfromOLM(f);
                    variables.olmdir = true;
                    addNodes(nf, p);
                    Directory.Delete(p, true);
                    variables.olmdir = false;
                }
                BeginInvokeOnMainThread(delegate
                {
                    RefreshTab2();
                });
            }

            //Add dirs.
            foreach (string sd in Directory.GetDirectories(path))
            {
                Node nf = null;
                if (variables.olmdir)
                {
                    // Folder nodes from an archive carry the archive path in their PST field,
                    // which getCheckedNodes later collects.
                    nf = new Node(Path.GetFileName(sd), sd, "olmdir", variables.currentPST);
                }
                else
                {
                    nf = new Node(Path.GetFileName(sd), sd, "dir", "");
                }
                nf.Parent = n;
                nf.State = 2;
                n.Tab2TableList.Add(nf);
                addNodes(nf, sd);
                BeginInvokeOnMainThread(delegate
                {
                    RefreshTab2();
                });
            }
        }

        /// <summary>
        /// Main-thread redraw of the scan tree, queued after each step of the walk. It reloads the
        /// outline view and expands the root and its leaves; any exception is ignored.
        /// </summary>
        private void RefreshTab2()
        {
            try
            {
                this.Tab2Table.ReloadData();
                this.Tab2Table.ExpandItem(nodeTree);
                if (nodeTree.IsItemGroup)
                {
                    foreach (Node n in nodeTree.leaf)
                    {
                        this.Tab2Table.ExpandItem(n);
                    }
                }
            }
            catch
            {
            }
        }
        #endregion

        #endregion
        #region Extract Folders from OLM
        /// <summary>
        /// Rebuilds an OLM archive's folder structure on disk and returns where it went. The file
        /// is read as a ZIP stream, and the target is the app's Desktop folder plus the archive's
        /// file name, so "Mail.olm" becomes a folder named "Mail.olm" there. Only directory entries
        /// without the attachments marker in their name produce output, each created below that
        /// folder after a containment check. Setting stopLoad ends the loop early; any exception
        /// returns the path set so far, which is empty if the failure came before it was assigned.
        /// </summary>
        public string ExtractFoldersfromOLM(string strFilePath)
        {
            string strExtractDir = "";
            try
            {
                string filename = Path.GetFileName(strFilePath);
                using ICSharpCode.SharpZipLib.Zip.ZipInputStream strm = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(strFilePath));
                ICSharpCode.SharpZipLib.Zip.ZipEntry entry;

                string destFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                // Guarantees exactly one separator before the subfolder name, whether or not the
                // Desktop path already ends with "/".
                if (destFilePath.Substring(destFilePath.Length - 1, 1) != "/")
                {
                    destFilePath = destFilePath + "/";
                }
                destFilePath = destFilePath + "BelvoTo/";
                destFilePath = destFilePath + filename;
                string destPath;
                try
                {
                    if (!Directory.Exists(destFilePath))
                    {
                        Directory.CreateDirectory(destFilePath);
                    }
                    //To delete previous extracted files
                    string[] files1 = Directory.EnumerateFiles(destFilePath, ".").ToArray();
                    foreach (string file1 in files1)
                    {
                        File.Delete(file1);
                    }
                }
                catch (Exception e)
                {
                    String msg = String.Format("{0} exception caught", e);
                    // A failure to prepare the folder is logged with the VC.OlamFolderExtraction01
                    // tag, and extraction still goes on.
                    Log.WriteErrorLog(" " + msg + " in VC.OlamFolderExtraction01");
                }
                destPath = destFilePath;
                strExtractDir = destFilePath;

                // GetNextEntry returns null at the end of the archive. destFilePath and destPath
                // are reset to the base on each pass, so entry names do not pile onto the previous
                // entry's path.
                while ((entry = strm.GetNextEntry()) != null)
                {
                    if (variables.stopLoad == true)
                    {
                        break;
                    }
                    destFilePath = strExtractDir;
                    destPath = strExtractDir;
                    string fileName = entry.Name;
                    bool bIsEmail = fileName.EndsWith('/');
                    // Entry names are relative with "/" separators; for "Accounts/Inbox/" the
                    // folder created is base + "/Accounts/Inbox/". Directories whose names hold
                    // the attachments marker are skipped, compared without regard to case.
                    if (entry.IsDirectory && fileName.IndexOf("com.microsoft.__Attachments", 0, StringComparison.OrdinalIgnoreCase) == -1)
                    {
                        destPath = destPath + "/" + fileName;
                        try
                        {
                            // The containment check keeps names with ".." segments from creating
                            // folders outside the extraction base. CreateDirectory errors are
                            // ignored, so one bad entry does not end the walk.
                            if (IsWithinFolder(strExtractDir, destPath))
                            {
                                Directory.CreateDirectory(destPath);
                            }
                        }
                        catch
                        {

                        }
                    }
                    else
                    if (fileName.IndexOf("Categories.xml", 0, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                    }
                    else
                    if (fileName.IndexOf("com.microsoft.__Attachments", 0, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                    }
                    else
                    {
                    }
                }

                return strExtractDir;
            }
            catch
            {
                return strExtractDir;
            }

        }

        /// <summary>
        /// Tells whether path lies inside baseDir after both are normalised: GetFullPath resolves
        /// ".." and relative parts, and each string ends with exactly one separator before an
        /// ordinal prefix test. Base "/tmp/X" and path "/tmp/X/../Y" become "/tmp/X/" and
        /// "/tmp/Y/", so the result is false; the added separator also keeps "/tmp/X2" from
        /// matching "/tmp/X". The base itself counts as inside.
        /// </summary>
        private static bool IsWithinFolder(string baseDir, string path)
        {
            string fullBase = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(fullBase, StringComparison.Ordinal);
        }
        #endregion

        #region view
        /// <summary>
        /// When the view is about to go away, a close-button state of -1 ends the whole process at
        /// once. Otherwise downButton is set, so the following ViewWillAppear does not rebuild the
        /// menus or reread the config.
        /// </summary>
        public override void ViewWillDisappear()
        {
            if ((int)View.Window.StandardWindowButton(NSWindowButton.CloseButton).State == -1)
            {
                Process.GetCurrentProcess().Kill();
            }
            downButton = true;
        }

        /// <summary>
        /// Setup that is skipped once after each ViewWillDisappear. It registers code-page
        /// encodings, applies the library licenses, makes the Desktop the default destination,
        /// builds the config file paths, then fills the export-type menu by the product type read
        /// from the config.
        /// </summary>
        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            if (downButton)
            {
                downButton = false;
                return;
            }
            // Registering CodePagesEncodingProvider makes legacy Windows code pages available to
            // Encoding.GetEncoding for the rest of the process.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            downButton = false;
            SetDLLLicense();
            destPath.StringValue = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            variables.configbasepath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            variables.configfilepath = Path.Combine(variables.configbasepath, variables.configdir);
            variables.configfilepathwithname = Path.Combine(variables.configfilepath, variables.configfile);

            // The config paths above must be set first, because ReadEntryFromConfigFile builds its
            // path from variables.configfilepath.
            variables.productType = ReadEntryFromConfigFile(variables.configfile, "PType:");

            // Type "2" offers 13 targets, the local formats plus Yahoo, Gmail and Outlook.com;
            // type "3" and every other value, including "1" and empty, offer all 19.
            if (variables.productType == "2")
            {
                SetWindowTitle(variables.personalProductName);
                ActLic.Hidden = true;
                ActLic.Enabled = false;

                exportType.RemoveAllItems();
                exportType.AddItem("PST");
                exportType.AddItem("EML");
                exportType.AddItem("EMLx");
                exportType.AddItem("MSG");
                exportType.AddItem("HTML");
                exportType.AddItem("MHT");
                exportType.AddItem("CSV");
                exportType.AddItem("vCard");
                exportType.AddItem("ICS");
                exportType.AddItem("MBOX");
                exportType.AddItem("Yahoo");
                exportType.AddItem("Gmail");
                exportType.AddItem("Outlook.com");
            }
            else if (variables.productType == "3")
            {
                SetWindowTitle(variables.businessProductName);
                ActLic.Hidden = true;
                ActLic.Enabled = false;

                exportType.RemoveAllItems();
                exportType.AddItem("PST");
                exportType.AddItem("EML");
                exportType.AddItem("EMLx");
                exportType.AddItem("MSG");
                exportType.AddItem("HTML");
                exportType.AddItem("MHT");
                exportType.AddItem("CSV");
                exportType.AddItem("vCard");
                exportType.AddItem("ICS");
                exportType.AddItem("MBOX");
                exportType.AddItem("Yahoo");
                exportType.AddItem("Gmail");
                exportType.AddItem("Outlook.com");
                exportType.AddItem("Thunderbird");
                exportType.AddItem("PDF");
                exportType.AddItem("IMAP");
                exportType.AddItem("Office 365");
                exportType.AddItem("DOC");
                exportType.AddItem("TXT");
            }
            else
            {
                SetWindowTitle(variables.demoProductName);
                ActLic.Hidden = false;
                ActLic.Enabled = true;

                exportType.RemoveAllItems();
                exportType.AddItem("PST");
                exportType.AddItem("EML");
                exportType.AddItem("EMLx");
                exportType.AddItem("MSG");
                exportType.AddItem("HTML");
                exportType.AddItem("MHT");
                exportType.AddItem("CSV");
                exportType.AddItem("vCard");
                exportType.AddItem("ICS");
                exportType.AddItem("MBOX");
                exportType.AddItem("Yahoo");
                exportType.AddItem("Gmail");
                exportType.AddItem("Outlook.com");
                exportType.AddItem("Thunderbird");
                exportType.AddItem("PDF");
                exportType.AddItem("IMAP");
                exportType.AddItem("Office 365");
                exportType.AddItem("DOC");
                exportType.AddItem("TXT");
            }
            // NextButtonClick stores this menu's selected index in variables.nameType, so the
            // position of each item, not its text, is what gets stored; inserting or moving one
            // changes the meaning of every later index.
            fileNames.RemoveAllItems();
            fileNames.AddItem("Subject + Date (dd-mm-yyyy)");
            fileNames.AddItem("From + Subject + Date (yyyy-mm-dd)");
            fileNames.AddItem("From + Subject + Date (dd-mm-yyyy)");
            fileNames.AddItem("Date (dd-mm-yyyy) + From + Subject");
            fileNames.AddItem("Date (yyyy-mm-dd hh:mm:ss) + From + Subject");
            fileNames.AddItem("Date (yyyy-mm-dd-hhmm)");
            fileNames.AddItem("From + Date (yyyy-mm-dd-hhmm)");
            fileNames.AddItem("Date (mm-dd-yyyy) + Subject + From");
            fileNames.AddItem("Date(yyyy-mm-dd) + From + Subject");
            fileNames.AddItem("Auto Increment");
        }
        #endregion

        #region Window Title

        /// <summary>
        /// Sets the window title; any exception, for example when the view has no window yet, is
        /// ignored.
        /// </summary>
        public void SetWindowTitle(string strTitle)
        {
            try
            {
                View.Window.Title = strTitle;
            }
            catch (Exception e)
            {
                String msg = String.Format("{0} exception caught", e);
            }
        }

        #endregion

        /// <summary>
        /// Applies the two library licenses from embedded Base64 text. Each is decoded to bytes,
        /// read as UTF-8 text, encoded back to UTF-8 bytes in a MemoryStream and passed to
        /// SetLicense. Each block has its own catch, so a failure in the Email license does not
        /// keep the Words license from being applied, and neither failure is reported.
        /// </summary>
        private void SetDLLLicense()
        {
            try
            {
                string emailLicenseXML = @"<ASPOSE_LICENSE_BASE64>";
                byte[] data = Convert.FromBase64String(emailLicenseXML);
                string emailLicenseXMLString = System.Text.Encoding.UTF8.GetString(data);
                System.IO.MemoryStream emailLicenseXMLStream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(emailLicenseXMLString));
                Aspose.Email.License emailLicense = new Aspose.Email.License();
                emailLicense.SetLicense(emailLicenseXMLStream);
            }
            catch
            {

            }

            try
            {
                string wordLicenseXML = @"<ASPOSE_LICENSE_BASE64>";
                byte[] data = Convert.FromBase64String(wordLicenseXML);
                string wordLicenseXMLString = System.Text.Encoding.UTF8.GetString(data);
                System.IO.MemoryStream wordLicenseXMLStream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(wordLicenseXMLString));
                Aspose.Words.License wordLicense = new Aspose.Words.License();
                wordLicense.SetLicense(wordLicenseXMLStream);
            }
            catch
            {

            }
        }

        /// <summary>
        /// XORs each character's code with Key and joins the results. XOR is its own inverse, so
        /// calling it again with the same key returns the input: with key 1, "a" (97) becomes "`"
        /// (96) and back.
        /// </summary>
        static private string EDL(int Key, string Message)
        {
            char[] KeyCh = Message.ToCharArray();
            string Result = string.Empty;
            for (int i = 0; i < KeyCh.Length; i++)
            {
                int a = KeyCh[i];
                a = a ^ Key;
                Result = Result + ((char)a).ToString();
            }
            return Result;
        }

        #region "Show Loginview
        /// <summary>
        /// Locks the address and password fields and shows the checking label and spinner while
        /// login runs; HideLoginCursor undoes each step, and startlogin calls it in every catch and
        /// on success.
        /// </summary>
        public void ShowLoginCursor()
        {
            try
            {
                emailAddress.Enabled = false;
                passWord.Enabled = false;
                checkingText.Hidden = false;
                LoginCursor.Hidden = false;
                LoginCursor.StartAnimation(this);
            }
            catch (Exception e)
            {
                String msg = String.Format("{0} exception caught", e);
            }
        }

        public void HideLoginCursor()
        {
            try
            {
                emailAddress.Enabled = true;
                passWord.Enabled = true;
                checkingText.Hidden = true;
                LoginCursor.StopAnimation(this);
                LoginCursor.Hidden = true;
            }
            catch (Exception e)
            {
                String msg = String.Format("{0} exception caught", e);
            }
        }

        /// <summary>
        /// Shows the scanning label with the scan spinner; the scan timer calls this on every tick.
        /// </summary>
        public void ShowTVCursor()
        {
            try
            {
                scanningText.Hidden = false;
                ScanCursor.Hidden = false;
                ScanCursor.StartAnimation(this);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Hides the label and spinner together; called once when the scan worker finishes.
        /// </summary>
        public void HideTVCursor()
        {
            try
            {
                scanningText.Hidden = true;
                ScanCursor.StopAnimation(this);
                ScanCursor.Hidden = true;
            }
            catch
            {

            }
        }

        #endregion

        #region Findthunderbirdpath

        /// <summary>
        /// Looks for a mail client's local-folders directory under the user's Library and returns
        /// "Not Found" when none turns up. It reads the second line of profiles.ini and strips the
        /// "Default=Profiles/" prefix; if that folder exists it is used, else the first profile
        /// folder whose name ends in ".default". For the line "Default=Profiles/ab.default" the
        /// result is ".../Profiles/ab.default/Mail/Local Folders". If the Profiles folder itself is
        /// missing, enumeration throws and the catch returns "Not Found".
        /// </summary>
        public string FindThunderbirdPath()
        {
            string path = "Not Found";
            try
            {
                string profile = string.Empty;
                string tempPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                string Tpath = tempPath + "/Library/Thunderbird/Profiles";
                try
                {
                    tempPath = tempPath + "/Library/Thunderbird/profiles.ini";
                    using (StreamReader sr = new StreamReader(tempPath))
                    {
                        // The first line is skipped; only the second is read as the default
                        // profile entry.
                        sr.ReadLine();
                        profile = sr.ReadLine() ?? string.Empty;
                        profile = profile.Replace("Default=Profiles/", "");
                    }
                }
                catch
                {

                }

                DirectoryInfo dn = new DirectoryInfo(Tpath);
                string tempPath2 = string.Empty;
                // A missing or one-line profiles.ini leaves profile empty, and the length check then
                // sends the search to the folder scan.
                if (Directory.Exists(Tpath + "/" + profile) && profile.Length > 0)
                {
                    tempPath2 = Tpath + "/" + profile;
                }
                else
                {
                    foreach (DirectoryInfo d in dn.EnumerateDirectories())
                    {
                        if (d.Name.EndsWith(".default"))
                        {
                            tempPath2 = d.FullName;
                            break;
                        }
                    }
                }
                if (tempPath2.Length > 0)
                {
                    tempPath2 = tempPath2 + "/Mail/Local Folders";
                    path = tempPath2;
                }
                return path;
            }
            catch (Exception e)
            {
                String msg = String.Format("{0} exception caught", e);
                return path;
            }
        }
        #endregion
        #region Windows Segue Prepare
        /// <summary>
        /// Wires up the two dialogs opened by segues, giving each this controller as Presentor.
        /// After activation, the dialog's HideActButton event rereads the product type; only type
        /// "2" rebuilds the export menu, while the other branches change just the title and the
        /// activation button.
        /// </summary>
        public override void PrepareForSegue(NSStoryboardSegue segue, NSObject sender)
        {
            base.PrepareForSegue(segue, sender);
            var Identifier = segue.Identifier;
            switch (Identifier)
            {
                case "aboutus":
                    AboutUsDialogue aboutusobj = segue.DestinationController as AboutUsDialogue;
                    aboutusobj.Presentor = this;
                    break;
                case "activation":
                    ActivationDialogue actobj = segue.DestinationController as ActivationDialogue;
                    // The handler runs each time the dialog raises HideActButton, and it hides the
                    // activation button first, whatever type is read back.
                    actobj.HideActButton += (object e, EventArgs k) =>
                    {
                        ActLic.Hidden = true;
                        variables.productType = ReadEntryFromConfigFile(variables.configfile, "PType:");
                        if (variables.productType == "2")
                        {
                            SetWindowTitle(variables.personalProductName);
                            ActLic.Hidden = true;
                            ActLic.Enabled = false;
                            exportType.RemoveAllItems();
                            exportType.AddItem("PST");
                            exportType.AddItem("EML");
                            exportType.AddItem("EMLx");
                            exportType.AddItem("MSG");
                            exportType.AddItem("HTML");
                            exportType.AddItem("MHT");
                            exportType.AddItem("CSV");
                            exportType.AddItem("vCard");
                            exportType.AddItem("ICS");
                            exportType.AddItem("MBOX");
                            exportType.AddItem("Yahoo");
                            exportType.AddItem("Gmail");
                            exportType.AddItem("Outlook.com");
                        }
                        else if (variables.productType == "3")
                        {
                            SetWindowTitle(variables.businessProductName);
                            ActLic.Hidden = true;
                            ActLic.Enabled = false;
                        }
                        else
                        {
                            SetWindowTitle(variables.demoProductName);
                            ActLic.Hidden = false;
                            ActLic.Enabled = true;
                        }
                    };
                    actobj.Presentor = this;
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Reads one value from the encrypted config file. Each line is decrypted with
        /// variables.encdeckey, and the first line containing the key returns the text after the
        /// key's length, so "PType:3" gives "3". A missing file returns "1", a file without the key
        /// returns "", and any error shows an alert and returns "1".
        /// </summary>
        public string ReadEntryFromConfigFile(string strFileName, string strDataToRead)
        {
            string strVersion = "";
            try
            {
                string oPath = variables.configfilepath + "/" + strFileName;
                if (!File.Exists(oPath))
                {
                    return "1";
                }
                StreamReader sread = new StreamReader(new FileStream(oPath, FileMode.Open, FileAccess.Read));
                string line;
                while ((line = sread.ReadLine()) != null)
                {
                    string progData = Security.Decrypt(line, variables.encdeckey);
                    if (progData.Contains(strDataToRead))
                    {
                        // Substring skips exactly the key's length, so the key is expected at the
                        // start of the line.
                        return progData.Substring(strDataToRead.Length);
                    }
                }
                return strVersion;
            }
            catch (Exception e)
            {
                String msg = String.Format("{0} exception caught", e);
                NSAlert alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Critical,
                    MessageText = "Error in reading product config file. ",
                    Icon = NSImage.ImageNamed(NSImageName.Caution)
                };
                alert.RunModal();
                return "1";
            }
        }

        #region Actions

        /// <summary>
        /// Adds the chosen files to both path lists, skipping any that fileexistsinlist reports as
        /// present, then reloads the table. RunModal returns 1 when the user confirms the panel.
        /// </summary>
        [Action("addFilesbtn:")]
        private void addFilesbtn(NSObject sender)
        {
            NSOpenPanel openPanel = NSOpenPanel.OpenPanel;
            openPanel.CanChooseFiles = true;
            openPanel.CanChooseDirectories = false;
            openPanel.AllowsMultipleSelection = true;
            if (openPanel.RunModal() == 1)
            {
                foreach (NSUrl url in openPanel.Urls)
                {
                    if (!fileexistsinlist(url.RelativePath))
                    {
                        string name = Path.GetFileName(url.RelativePath);
                        // Both lists get a new SelectedPath in the same order, which keeps their
                        // indexes aligned for remSelectedbtn.
                        variables.selectedPaths.Add(new SelectedPath(url.RelativePath, name, false));
                        DataSource.Paths.Add(new SelectedPath(url.RelativePath, name, false));
                    }
                }
                fileFolders.DataSource = DataSource;
                fileFolders.Delegate = new PathTableDelegate(DataSource);
                fileFolders.ReloadData();
            }
        }

        /// <summary>
        /// Adds the chosen folder to both lists with isFolder true; no duplicate check is made
        /// here. Multiple selection is left at its default of off, so one folder is added per
        /// click.
        /// </summary>
        [Action("addFoldersbtn:")]
        private void addFoldersbtn(NSObject sender)
        {
            NSOpenPanel openPanel = NSOpenPanel.OpenPanel;
            openPanel.CanChooseFiles = false;
            openPanel.CanChooseDirectories = true;
            if (openPanel.RunModal() == 1)
            {
                foreach (NSUrl url in openPanel.Urls)
                {
                    string name = Path.GetFileName(url.RelativePath);
                    variables.selectedPaths.Add(new SelectedPath(url.RelativePath, name, true));
                    DataSource.Paths.Add(new SelectedPath(url.RelativePath, name, true));
                }
                fileFolders.DataSource = null;
                fileFolders.DataSource = DataSource;
                fileFolders.Delegate = new PathTableDelegate(DataSource);
            }
        }

        [Action("appPassClick:")]
        private void appPassClick(NSObject sender)
        {
            Process.Start(new ProcessStartInfo("https://www.belvoto.com/help/mail-settings.html") { UseShellExecute = true });
        }

        /// <summary>
        /// Back steps one tab toward the start and undoes that tab's state. From the tree tab it
        /// clears the tree and sets stopLoad, read by the extraction loop and the scan completion
        /// handler. From the options tab it drops the archive selection so the next Next rebuilds
        /// it. From the export tab it zeroes every per-run counter and list that
        /// exportTimer_Elapsed reads.
        /// </summary>
        [Action("BackClick:")]
        private void BackClick(NSObject sender)
        {
            if (tabview.Selected == treeTab)
            {
                tabview.Select(selectTab);
                Back.Enabled = true;
                Back.Hidden = true;
                Next.Enabled = true;
                Next.Hidden = false;
                Next.Title = "Next";
                HideBusyCursor();
                nodeTree.Tab2TableList.Clear();
                Tab2Table.ReloadData();
                treeloadTimer.Stop();
                // stopLoad makes a running scan break out of its archive-entry loop;
                // treeload_RunWorkerCompleted clears it again.
                variables.stopLoad = true;
            }
            else if (tabview.Selected == optionsTab)
            {
                variables.selectedFiles.Clear();
                variables.selectedPST.Clear();
                tabview.Select(treeTab);
                Back.Enabled = true;
                Back.Hidden = false;
                Next.Enabled = true;
                Next.Hidden = false;
                Next.Title = "Next";
            }
            else if (tabview.Selected == exportTab)
            {
                tabview.Select(optionsTab);
                Back.Enabled = true;
                Back.Hidden = false;
                Next.Enabled = true;
                Next.Hidden = false;
                Next.Title = "Export";
                viewReport.Hidden = true;
                viewReport.Enabled = false;
                variables.fileCount = 0;
                variables.exportStatlist.Clear();
                variables.totExportedCountlist.Clear();
                variables.totCalendarCountlist.Clear();
                variables.totContactCountlist.Clear();
                variables.totItenCountlist.Clear();
                variables.emailCount = 0;
                variables.mboxfilesList.Clear();
                variables.fileCountdisp = 0;
                variables.contactCount = 0;
                variables.calendarCount = 0;
                variables.contactperfolderCount = 0;
                variables.emailperfolderCount = 0;
                variables.calendarperfolderCount = 0;
                variables.stopExport = false;
            }
        }

        /// <summary>
        /// Picks a destination folder; the chosen path replaces the destination field, which
        /// NextButtonClick later uses as the parent of the timestamped output folder.
        /// </summary>
        [Action("browseButtonClick:")]
        private void browseButtonClick(NSObject sender)
        {
            NSOpenPanel openPanel = new NSOpenPanel();
            openPanel.CanChooseDirectories = true;
            openPanel.CanChooseFiles = false;
            if (openPanel.RunModal() == 1)
            {
                destPath.StringValue = openPanel.Url.RelativePath;
            }
        }

        [Action("buyBtn:")]
        private void buyBtn(NSObject sender)
        {
            Process.Start(new ProcessStartInfo("https://www.belvoto.com/olm/") { UseShellExecute = true });
        }

        /// <summary>
        /// The two attachment buttons act as a radio pair: each click turns itself on and the other
        /// off.
        /// </summary>
        [Action("embedAttachClick:")]
        private void embedAttachClick(NSObject sender)
        {
            embedAttach.State = NSCellStateValue.On;
            extractAttach.State = NSCellStateValue.Off;
        }

        /// <summary>
        /// Hides or shows the IMAP host and port fields and their labels together.
        /// </summary>
        private void SetImapFieldsHidden(bool hidden)
        {
            imapHost.Hidden = hidden;
            imaphostText.Hidden = hidden;
            imapPort.Hidden = hidden;
            imapPortText.Hidden = hidden;
        }

        /// <summary>
        /// Shows the option boxes that fit the selected export type. The checks are separate ifs,
        /// not else-ifs, and run in order, so a type that matches several blocks keeps the last
        /// block's settings. For "MBOX", the block shared with HTML enables fileNames and the later
        /// MBOX/CSV block disables it again; "HTML" runs the EML group and then the HTML group.
        /// </summary>
        [Action("exportTypeClicked:")]
        private void exportTypeClicked(NSObject sender)
        {
            string selected = exportType.SelectedItem.Title;

            if (selected == "PST")
            {
                fileNames.Enabled = false;
                sepPst.Hidden = false;
                pstBox.Hidden = false;
                sepPst.Enabled = true;
                singleICS.Hidden = true;
                singleVCF.Hidden = true;
                loginBox.Hidden = true;
                fileNameBox.Hidden = false;
                destBox.Hidden = false;
                pdfBox.Hidden = true;
                SetImapFieldsHidden(true);
                passWord.Hidden = true;
                passLabel.Hidden = true;
                appPassHelp.Hidden = true;
            }
            if (selected == "EML" || selected == "MSG" || selected == "DOC" || selected == "TXT" || selected == "EMLx" || selected == "HTML" || selected == "MHT")
            {
                fileNames.Enabled = true;
                sepPst.Enabled = false;
                pstBox.Hidden = true;
                pdfBox.Hidden = true;
                loginBox.Hidden = true;
                fileNameBox.Hidden = false;
                destBox.Hidden = false;
                SetImapFieldsHidden(true);
                passWord.Hidden = true;
                passLabel.Hidden = true;
                appPassHelp.Hidden = true;
            }
            if (selected == "PDF")
            {
                fileNames.Enabled = true;
                sepPst.Enabled = false;
                pstBox.Hidden = true;
                pdfBox.Hidden = false;
                loginBox.Hidden = true;
                fileNameBox.Hidden = false;
                destBox.Hidden = false;
                SetImapFieldsHidden(true);
                passWord.Hidden = true;
                passLabel.Hidden = true;
                appPassHelp.Hidden = true;
            }
            if (selected == "HTML" || selected == "MHT" || selected == "MBOX" || selected == "Thunderbird")
            {
                fileNames.Enabled = true;
                sepPst.Enabled = false;
                pstBox.Hidden = true;
                pdfBox.Hidden = true;
                fileNameBox.Hidden = false;
                destBox.Hidden = false;
                SetImapFieldsHidden(true);
                passWord.Hidden = true;
                passLabel.Hidden = true;
                appPassHelp.Hidden = true;
            }
            if (selected == "vCard")
            {
                fileNames.Enabled = false;
                sepPst.Hidden = true;
                pstBox.Hidden = false;
                singleICS.Hidden = true;
                singleVCF.Hidden = false;
                pdfBox.Hidden = true;
                fileNameBox.Hidden = false;
                destBox.Hidden = false;
                SetImapFieldsHidden(true);
                loginBox.Hidden = true;
                passWord.Hidden = true;
                passLabel.Hidden = true;
                appPassHelp.Hidden = true;
            }
            if (selected == "ICS")
            {
                fileNames.Enabled = false;
                sepPst.Hidden = true;
                pstBox.Hidden = false;
                singleICS.Hidden = false;
                singleVCF.Hidden = true;
                pdfBox.Hidden = true;
                fileNameBox.Hidden = false;
                destBox.Hidden = false;
                SetImapFieldsHidden(true);
                loginBox.Hidden = true;
                passWord.Hidden = true;
                passLabel.Hidden = true;
                appPassHelp.Hidden = true;
            }
            if (selected == "MBOX" || selected == "CSV")
            {
                fileNames.Enabled = false;
                sepPst.Enabled = false;
                pstBox.Hidden = true;
                pdfBox.Hidden = true;
                loginBox.Hidden = true;
                fileNameBox.Hidden = false;
                destBox.Hidden = false;
                SetImapFieldsHidden(true);
                passWord.Hidden = true;
                passLabel.Hidden = true;
                appPassHelp.Hidden = true;
            }
            if (selected == "Thunderbird")
            {
                fileNameBox.Hidden = false;
                destBox.Hidden = false;
                fileNames.Enabled = false;
                sepPst.Enabled = false;
                pstBox.Hidden = true;
                pdfBox.Hidden = true;
                loginBox.Hidden = true;
                SetImapFieldsHidden(true);
                appPassHelp.Hidden = true;
                // A found profile path goes into the destination field and the method returns;
                // otherwise the field is cleared and the user is asked to pick a folder.
                string thunderbirdPath = FindThunderbirdPath();
                if (thunderbirdPath != "Not Found")
                {
                    destPath.StringValue = thunderbirdPath;
                    return;
                }
                destPath.StringValue = "";
                NSAlert alert = new NSAlert()
                {
                    MessageText = "Thunderbird Not Found",
                    InformativeText = "Thunderbird is not installed. For exporting messages, Please select a desired destination path and proceed.",
                    Icon = NSImage.ImageNamed(NSImageName.Caution)
                };
                alert.RunModal();
                passWord.Hidden = true;
                passLabel.Hidden = true;
            }
            if (selected == "Gmail" || selected == "Yahoo")
            {
                fileNames.Enabled = false;
                sepPst.Enabled = false;
                pstBox.Hidden = true;
                pdfBox.Hidden = true;
                loginBox.Hidden = false;
                fileNameBox.Hidden = true;
                destBox.Hidden = true;
                accounDetails.StringValue = "Enter " + selected + " Account Details :";
                SetImapFieldsHidden(true);
                passWord.Hidden = false;
                passLabel.Hidden = false;
                appPassHelp.Hidden = false;
            }
            // These two sign in through the interactive OAuth flow in getEWSDestconnection, so the
            // password field stays hidden.
            if (selected == "Office 365" || selected == "Outlook.com")
            {
                fileNames.Enabled = false;
                sepPst.Enabled = false;
                pstBox.Hidden = true;
                pdfBox.Hidden = true;
                loginBox.Hidden = false;
                fileNameBox.Hidden = true;
                destBox.Hidden = true;
                accounDetails.StringValue = "Enter " + selected + " Account Details :";
                SetImapFieldsHidden(true);
                passWord.Hidden = true;
                passLabel.Hidden = true;
                appPassHelp.Hidden = true;
            }
            // Only IMAP shows the host and port fields that startlogin reads.
            if (selected == "IMAP")
            {
                fileNames.Enabled = false;
                sepPst.Enabled = false;
                pstBox.Hidden = true;
                pdfBox.Hidden = true;
                loginBox.Hidden = false;
                fileNameBox.Hidden = true;
                destBox.Hidden = true;
                accounDetails.StringValue = "Enter " + selected + " Account Details :";
                SetImapFieldsHidden(false);
                passWord.Hidden = false;
                passLabel.Hidden = false;
                appPassHelp.Hidden = true;
            }
        }

        [Action("extractAttachClick:")]
        private void extractAttachClick(NSObject sender)
        {
            embedAttach.State = NSCellStateValue.Off;
            extractAttach.State = NSCellStateValue.On;
        }

        [Action("helpBtn:")]
        private void helpBtn(NSObject sender)
        {
            Process.Start(new ProcessStartInfo("https://www.belvoto.com/olm/") { UseShellExecute = true });
        }

        /// <summary>
        /// Next steps through the tabs, each branch ending with a return. On the select tab it
        /// starts the scan; on the tree tab it gathers the selected archives; on the export tab it
        /// acts as Stop; on the options tab it reads the settings and starts either the login
        /// thread or a local export.
        /// </summary>
        [Action("NextButtonClick:")]
        private void NextButtonClick(NSObject sender)
        {
            if (tabview.Selected == selectTab)
            {
                if (variables.selectedPaths.Count == 0)
                {
                    NSAlert alert = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        MessageText = "You have not selected any files or folders",
                        Icon = NSImage.ImageNamed(NSImageName.Caution)
                    };
                    alert.RunModal();
                    HideBusyCursor();
                    return;
                }
                tabview.Select(treeTab);
                Back.Enabled = true;
                Back.Hidden = false;
                Next.Hidden = false;
                Next.Title = "Next";
                Next.Enabled = false;

                // A new root node and data source are made for every scan, so a scan never reuses
                // the previous run's tree.
                nodeTree = new Node("Root", "Root", "Root", "");
                nodeTreeRoot = nodeTree;
                nodeTree.Parent = null;
                nodeTree.State = 2;
                variables.stopLoad = false;

                Tab2DataSourceObj = new Tab2TableDataSource();
                Tab2DataSourceObj.Tab2TableList.Add(nodeTree);
                Tab2Table.DataSource = Tab2DataSourceObj;
                Tab2Table.Delegate = new Tab2TableDelegate(Tab2DataSourceObj);

                // The worker builds the tree while the timer redraws it; the timer's handler is
                // removed before being added, so it stays attached once however many scans are
                // run.
                BackgroundWorker treeload = new BackgroundWorker();
                treeload.DoWork += new DoWorkEventHandler(treeload_DoWork);
                treeload.RunWorkerCompleted += new RunWorkerCompletedEventHandler(treeload_RunWorkerCompleted);
                treeloadTimer.Elapsed -= treeloadTimer_Elapsed;
                treeloadTimer.Elapsed += new System.Timers.ElapsedEventHandler(treeloadTimer_Elapsed);
                treeloadTimer.Start();
                treeload.RunWorkerAsync();
                return;
            }

            if (tabview.Selected == treeTab)
            {
                List<string> olms = new List<string>();
                foreach (Node n in nodeTree.Tab2TableList)
                {
                    getCheckedNodes(n, olms);
                }
                // Distinct removes repeats, since every folder node of one archive carries the
                // same path; this count later becomes the progress maximum.
                variables.selectedPST = olms.Distinct().ToList();
                if (variables.selectedPST.Count == 0)
                {
                    NSAlert alert = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        MessageText = "No OLM Found",
                        InformativeText = "Please select at least one MBOX file and then press Next button.",
                        Icon = NSImage.ImageNamed(NSImageName.Caution)
                    };
                    alert.RunModal();
                    return;
                }
                tabview.Select(optionsTab);
                Back.Enabled = true;
                Back.Hidden = false;
                Next.Enabled = true;
                Next.Hidden = false;
                Next.Title = "Export";
                if (exportType.SelectedItem.Title == "PST")
                {
                    fileNames.Enabled = false;
                    sepPst.Enabled = true;
                    fileNameBox.Hidden = false;
                    destBox.Hidden = false;
                    loginBox.Hidden = true;
                    pstBox.Hidden = false;
                    pdfBox.Hidden = true;
                }
                return;
            }

            if (tabview.Selected == exportTab)
            {
                NSAlert alert = new NSAlert()
                {
                    MessageText = "Aborted",
                    InformativeText = "Are you sure to want to stop the conversion?"
                };
                alert.AddButton("Yes");
                alert.AddButton("No");
                // RunModal returns 1000 for the first button added, here "Yes". Only stopExport is
                // set; the completion handler later reads it to choose the abort alert.
                if (alert.RunModal() == 1000)
                {
                    variables.stopExport = true;
                }
                return;
            }

            // Past the three tabs above, only the options tab goes on to start an export.
            if (tabview.Selected != optionsTab)
            {
                return;
            }

            variables.exportType = exportType.SelectedItem.Title;
            variables.emailId = emailAddress.StringValue;
            variables.password = passWord.StringValue;
            variables.nameType = (int)fileNames.IndexOfSelectedItem;
            // GetDateTimeFormats returns every format of the current time for the current culture,
            // and entry 15 is taken, so the exact text depends on the culture. Slashes become
            // dashes so the value can be part of a folder name.
            string timestamp = DateTime.Now.GetDateTimeFormats()[15].Replace('/', '-');

            // The online targets need a connection first, so they go through startlogin on a new
            // thread; the local formats fall through to build the output folder.
            if (variables.exportType == "Office 365" || variables.exportType == "Outlook.com" || variables.exportType == "Gmail" || variables.exportType == "Yahoo" || variables.exportType == "IMAP")
            {
                variables.rootname = "BelvoTo_" + timestamp;
                ShowLoginCursor();
                Thread loginThread = new Thread(startlogin);
                loginThread.Start();
                return;
            }

            // These options are read only on the local-export path.
            variables.separatePST = sepPst.State == NSCellStateValue.On;
            variables.singleVCF = singleVCF.State == NSCellStateValue.On;
            variables.singleICS = singleICS.State == NSCellStateValue.On;
            if (variables.exportType == "PDF")
            {
                // The PDF attachment mode changes only when one of the two buttons is on;
                // otherwise the earlier value stays.
                if (embedAttach.State == NSCellStateValue.On)
                {
                    variables.embedAttach = true;
                }
                else if (extractAttach.State == NSCellStateValue.On)
                {
                    variables.embedAttach = false;
                }
            }

            if (destPath.StringValue.Length != 0)
            {
                // Output goes to a new timestamped folder inside the chosen destination; if it
                // cannot be created, the chosen folder itself is used.
                variables.destination = destPath.StringValue + Path.DirectorySeparatorChar + "BelvoTo_" + timestamp;
                try
                {
                    Directory.CreateDirectory(variables.destination);
                }
                catch
                {
                    variables.destination = destPath.StringValue;
                }

                exportTable.ExportList.Clear();
                ExportTable.DataSource = exportTable;
                ExportTable.Delegate = new ExportTableDelegate(exportTable);
                this.ExportTable.ReloadData();
                tabview.Select(exportTab);

                // Back stays disabled for the whole local export, unlike the online path in
                // startlogin; Exportbgw_RunWorkerCompleted turns it back on.
                Back.Enabled = false;
                Back.Hidden = false;
                Next.Enabled = true;
                Next.Hidden = false;
                Next.Title = "Stop";

                BackgroundWorker Exportbgw = new BackgroundWorker();
                Exportbgw.DoWork += new DoWorkEventHandler(Exportbgw_DoWork);
                Exportbgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Exportbgw_RunWorkerCompleted);
                // No Interval is set on this path, so the timer keeps the interval it last had:
                // 100 ms by default, or one second after an online run.
                exportTimer.Enabled = true;
                exportTimer.Elapsed -= exportTimer_Elapsed;
                exportTimer.Elapsed += new System.Timers.ElapsedEventHandler(exportTimer_Elapsed);
                exportTimer.Start();

                exportProgress.MaxValue = variables.selectedPST.Count;
                if (!Exportbgw.IsBusy)
                {
                    Exportbgw.RunWorkerAsync();
                }
            }
            else
            {
                NSAlert alert = new NSAlert()
                {
                    MessageText = "You have not selected destination path.",
                    Icon = NSImage.ImageNamed(NSImageName.Caution)
                };
                alert.RunModal();
            }
        }

        /// <summary>
        /// Clears both path lists together so they stay aligned.
        /// </summary>
        [Action("removeBtn:")]
        private void removeBtn(NSObject sender)
        {
            DataSource.Paths.Clear();
            fileFolders.DataSource = null;
            fileFolders.DataSource = DataSource;
            fileFolders.Delegate = new PathTableDelegate(DataSource);
            variables.selectedPaths.Clear();
        }

        /// <summary>
        /// Removes the selected rows from both lists. NSIndexSet yields indexes in ascending order
        /// and each removal shifts later entries down by one, so the loop subtracts the count
        /// already removed: selecting rows 1 and 3 removes index 1, then index 2.
        /// </summary>
        [Action("remSelectedbtn:")]
        private void remSelectedbtn(NSObject sender)
        {
            NSIndexSet selectedRows = fileFolders.SelectedRows;
            if (selectedRows.Count == 0)
            {
                NSAlert alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Informational,
                    MessageText = "You have not selected any files or folders to remove",
                    Icon = NSImage.ImageNamed(NSImageName.Caution)
                };
                alert.RunModal();
                return;
            }
            int removed = 0;
            foreach (nuint row in selectedRows)
            {
                int index = (int)row - removed;
                variables.selectedPaths.RemoveAt(index);
                DataSource.Paths.RemoveAt(index);
                removed++;
            }
            fileFolders.DataSource = DataSource;
            fileFolders.Delegate = new PathTableDelegate(DataSource);
            fileFolders.ReloadData();
        }

        [Action("supportBtn:")]
        private void supportBtn(NSObject sender)
        {
            Process.Start(new ProcessStartInfo("https://www.belvoto.com/support/") { UseShellExecute = true });
        }

        /// <summary>
        /// Opens the saving log from the app's Desktop folder with its default handler.
        /// </summary>
        [Action("viewReportClick:")]
        private void viewReportClick(NSObject sender)
        {
            Process.Start(new ProcessStartInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "/BelvoTo/OLMWizard/SavingLog.txt") { UseShellExecute = true });
        }

        #endregion

        #region Outlets

        /// <summary>
        /// The outlets below are connected from the storyboard when the view loads;
        /// ReleaseDesignerOutlets disposes them.
        /// </summary>
        [Outlet]
        private NSTextField accounDetails { get; set; }

        [Outlet]
        private NSButton ActLic { get; set; }

        [Outlet]
        private NSButton appPassHelp { get; set; }

        [Outlet]
        private NSButton Back { get; set; }

        [Outlet]
        private NSButtonCell BackButtonClick { get; set; }

        [Outlet]
        private NSProgressIndicator BusyCursor { get; set; }

        [Outlet]
        private NSTextField checkingText { get; set; }

        [Outlet]
        private NSBox destBox { get; set; }

        [Outlet]
        private NSTextField destPath { get; set; }

        [Outlet]
        private NSTextField emailAddress { get; set; }

        [Outlet]
        private NSButton embedAttach { get; set; }

        [Outlet]
        private NSProgressIndicator Export2Cursor { get; set; }

        [Outlet]
        private NSProgressIndicator ExportCursor { get; set; }

        [Outlet]
        private NSProgressIndicator exportProgress { get; set; }

        [Outlet]
        private NSTabViewItem exportTab { get; set; }

        [Outlet]
        private NSTableView ExportTable { get; set; }

        [Outlet]
        private NSTableColumn ExportTableCol1 { get; set; }

        [Outlet]
        private NSTableColumn ExportTableCol2 { get; set; }

        [Outlet]
        private NSTableColumn ExportTableCol3 { get; set; }

        [Outlet]
        private NSTableColumn ExportTableCol4 { get; set; }

        [Outlet]
        private NSTableColumn ExportTableCol5 { get; set; }

        [Outlet]
        private NSTableColumn ExportTableCol6 { get; set; }

        [Outlet]
        private NSPopUpButton exportType { get; set; }

        [Outlet]
        private NSButton extractAttach { get; set; }

        [Outlet]
        private NSTableView fileFolders { get; set; }

        [Outlet]
        private NSBox fileNameBox { get; set; }

        /// <summary>
        /// Its selected index, not its title, becomes variables.nameType.
        /// </summary>
        [Outlet]
        private NSPopUpButton fileNames { get; set; }

        [Outlet]
        private NSTextField foldertext { get; set; }

        [Outlet]
        private NSTextField imapHost { get; set; }

        [Outlet]
        private NSTextField imaphostText { get; set; }

        [Outlet]
        private NSTextField imapPort { get; set; }

        [Outlet]
        private NSTextField imapPortText { get; set; }

        [Outlet]
        private NSTextField itemtext { get; set; }

        [Outlet]
        private NSBox loginBox { get; set; }

        [Outlet]
        private NSProgressIndicator LoginCursor { get; set; }

        [Outlet]
        private NSButton Next { get; set; }

        [Outlet]
        private NSTabViewItem optionsTab { get; set; }

        [Outlet]
        private NSTextField passLabel { get; set; }

        /// <summary>
        /// Its text is copied into variables.password when an online export starts.
        /// </summary>
        [Outlet]
        private NSSecureTextField passWord { get; set; }

        [Outlet]
        private NSBox pdfBox { get; set; }

        [Outlet]
        private NSBox pstBox { get; set; }

        [Outlet]
        private NSTextField psttext { get; set; }

        [Outlet]
        private NSProgressIndicator ScanCursor { get; set; }

        [Outlet]
        private NSTextField scanningText { get; set; }

        [Outlet]
        private NSTabViewItem selectTab { get; set; }

        [Outlet]
        private NSButton sepPst { get; set; }

        [Outlet]
        private NSButton singleICS { get; set; }

        [Outlet]
        private NSButton singleVCF { get; set; }

        /// <summary>
        /// Outline view that shows the scanned Node tree through Tab2DataSourceObj.
        /// </summary>
        [Outlet]
        private NSOutlineView Tab2Table { get; set; }

        [Outlet]
        private NSTabView tabview { get; set; }

        [Outlet]
        private NSTextField totalFiles { get; set; }

        [Outlet]
        private NSTabViewItem treeTab { get; set; }

        [Outlet]
        private NSButton viewReport { get; set; }

        /// <summary>
        /// Disposes each outlet that is set and clears the property, so a second call has nothing
        /// left to dispose.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (appPassHelp != null) { appPassHelp.Dispose(); appPassHelp = null; }
            if (accounDetails != null) { accounDetails.Dispose(); accounDetails = null; }
            if (ActLic != null) { ActLic.Dispose(); ActLic = null; }
            if (Back != null) { Back.Dispose(); Back = null; }
            if (BackButtonClick != null) { BackButtonClick.Dispose(); BackButtonClick = null; }
            if (BusyCursor != null) { BusyCursor.Dispose(); BusyCursor = null; }
            if (checkingText != null) { checkingText.Dispose(); checkingText = null; }
            if (destBox != null) { destBox.Dispose(); destBox = null; }
            if (destPath != null) { destPath.Dispose(); destPath = null; }
            if (emailAddress != null) { emailAddress.Dispose(); emailAddress = null; }
            if (embedAttach != null) { embedAttach.Dispose(); embedAttach = null; }
            if (Export2Cursor != null) { Export2Cursor.Dispose(); Export2Cursor = null; }
            if (ExportCursor != null) { ExportCursor.Dispose(); ExportCursor = null; }
            if (exportProgress != null) { exportProgress.Dispose(); exportProgress = null; }
            if (exportTab != null) { exportTab.Dispose(); exportTab = null; }
            if (ExportTable != null) { ExportTable.Dispose(); ExportTable = null; }
            if (ExportTableCol1 != null) { ExportTableCol1.Dispose(); ExportTableCol1 = null; }
            if (ExportTableCol2 != null) { ExportTableCol2.Dispose(); ExportTableCol2 = null; }
            if (ExportTableCol3 != null) { ExportTableCol3.Dispose(); ExportTableCol3 = null; }
            if (ExportTableCol4 != null) { ExportTableCol4.Dispose(); ExportTableCol4 = null; }
            if (ExportTableCol5 != null) { ExportTableCol5.Dispose(); ExportTableCol5 = null; }
            if (ExportTableCol6 != null) { ExportTableCol6.Dispose(); ExportTableCol6 = null; }
            if (exportType != null) { exportType.Dispose(); exportType = null; }
            if (extractAttach != null) { extractAttach.Dispose(); extractAttach = null; }
            if (fileFolders != null) { fileFolders.Dispose(); fileFolders = null; }
            if (fileNameBox != null) { fileNameBox.Dispose(); fileNameBox = null; }
            if (fileNames != null) { fileNames.Dispose(); fileNames = null; }
            if (foldertext != null) { foldertext.Dispose(); foldertext = null; }
            if (imapHost != null) { imapHost.Dispose(); imapHost = null; }
            if (imaphostText != null) { imaphostText.Dispose(); imaphostText = null; }
            if (imapPort != null) { imapPort.Dispose(); imapPort = null; }
            if (imapPortText != null) { imapPortText.Dispose(); imapPortText = null; }
            if (itemtext != null) { itemtext.Dispose(); itemtext = null; }
            if (loginBox != null) { loginBox.Dispose(); loginBox = null; }
            if (LoginCursor != null) { LoginCursor.Dispose(); LoginCursor = null; }
            if (Next != null) { Next.Dispose(); Next = null; }
            if (optionsTab != null) { optionsTab.Dispose(); optionsTab = null; }
            if (passLabel != null) { passLabel.Dispose(); passLabel = null; }
            if (passWord != null) { passWord.Dispose(); passWord = null; }
            if (pdfBox != null) { pdfBox.Dispose(); pdfBox = null; }
            if (pstBox != null) { pstBox.Dispose(); pstBox = null; }
            if (psttext != null) { psttext.Dispose(); psttext = null; }
            if (ScanCursor != null) { ScanCursor.Dispose(); ScanCursor = null; }
            if (scanningText != null) { scanningText.Dispose(); scanningText = null; }
            if (selectTab != null) { selectTab.Dispose(); selectTab = null; }
            if (sepPst != null) { sepPst.Dispose(); sepPst = null; }
            if (singleICS != null) { singleICS.Dispose(); singleICS = null; }
            if (singleVCF != null) { singleVCF.Dispose(); singleVCF = null; }
            if (Tab2Table != null) { Tab2Table.Dispose(); Tab2Table = null; }
            if (tabview != null) { tabview.Dispose(); tabview = null; }
            if (totalFiles != null) { totalFiles.Dispose(); totalFiles = null; }
            if (treeTab != null) { treeTab.Dispose(); treeTab = null; }
            if (viewReport != null) { viewReport.Dispose(); viewReport = null; }
        }

        #endregion
    }
}
