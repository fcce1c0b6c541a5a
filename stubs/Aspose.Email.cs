// Stand-in for the members of Aspose.Email (a paid library that can't be had here) that the
// project calls. Its licence always refuses.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange;
using MailKit;
using MailKit.Security;
using Microsoft.Identity.Client;
using MimeKit;

namespace Aspose.Email
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
            // Throws for every stream, unlike Aspose.Email, which accepts a valid licence file and
            // lifts its evaluation limits.
            throw new InvalidOperationException("The licence is not accepted.");
        }
    }
}

namespace Aspose.Email.Clients
{
    public enum SecurityOptions
    {
        None,
        Auto
    }

    public class OAuthNetworkCredential : NetworkCredential
    {
        public OAuthNetworkCredential(string accessToken) : base("", accessToken)
        {
        }
    }
}

/// <summary>
/// Hands on to MailKit. Nothing is sent before the first command; Auto takes TLS from the start on
/// port 993 and STARTTLS where the server offers it on other ports.
/// </summary>
namespace Aspose.Email.Clients.Imap
{
    public class ImapClient
    {
        readonly string host;
        readonly int port;
        readonly string username;
        readonly string password;
        MailKit.Net.Imap.ImapClient client;

        public ImapClient(string host, int port, string username, string password)
        {
            this.host = host;
            this.port = port;
            this.username = username;
            this.password = password;
        }

        public int Timeout { get; set; }
        public SecurityOptions SecurityOptions { get; set; }

        MailKit.Net.Imap.ImapClient Connected()
        {
            if (client == null || !client.IsAuthenticated)
            {
                client?.Dispose();
                client = new MailKit.Net.Imap.ImapClient { Timeout = Timeout };
                client.Connect(host, port, SecurityOptions == SecurityOptions.None ? SecureSocketOptions.None
                    : port == 993 ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTlsWhenAvailable);
                client.Authenticate(username, password);
            }
            return client;
        }

        public void ListFolders()
        {
            // The folder list is fetched and discarded, unlike Aspose.Email's ListFolders, which
            // returns it.
            Connected().GetFolders(Connected().PersonalNamespaces[0]);
        }

        /// <summary>
        /// Creates the folder and any of its parents that are missing; the path's parts are
        /// separated by '/'.
        /// </summary>
        public void CreateFolder(string path)
        {
            IMailFolder folder = Connected().GetFolder(Connected().PersonalNamespaces[0]);
            foreach (string name in path.Split('/'))
            {
                folder = folder.GetSubfolders().FirstOrDefault(f => f.Name == name) ?? folder.Create(name, true);
            }
        }

        public void AppendMessage(string path, MimeMessage message)
        {
            Connected().GetFolder(path.Replace('/', Connected().PersonalNamespaces[0].DirectorySeparator)).Append(message);
        }
    }
}

namespace Aspose.Email.Clients.Exchange
{
    public class ExchangeFolderInfo
    {
        public string Uri { get; internal set; }
    }

    public class ExchangeMailboxInfo
    {
        public string RootUri { get; internal set; }
    }
}

/// <summary>
/// A plain Exchange stand-in: each account's mailbox is a folder of folders of .eml files under
/// ~/ExchangeStandIn/ACCOUNT, and a folder's URI is its path. It takes only the tokens that the
/// sign-in stand-in issued.
/// </summary>
namespace Aspose.Email.Clients.Exchange.WebService
{
    public interface IEWSClient
    {
        ExchangeMailboxInfo GetMailboxInfo();
        ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName);
        string AppendMessage(string folderUri, MimeMessage message);
    }

    public static class EWSClient
    {
        public static IEWSClient GetEWSClient(string url, NetworkCredential credential)
        {
            if (!AuthenticationResult.Issued.TryGetValue(credential.Password, out string account))
            {
                throw new UnauthorizedAccessException("The remote server returned an error: (401) Unauthorized.");
            }
            return new Mailbox(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "ExchangeStandIn", account));
        }

        public static IEWSClient GetEWSClient(string url, string username, string password)
        {
            // Refuses every username and password without contacting any server, unlike
            // Aspose.Email, which sends them to the server to accept or reject.
            throw new UnauthorizedAccessException("The remote server returned an error: (401) Unauthorized. Basic authentication is not accepted.");
        }

        class Mailbox : IEWSClient
        {
            readonly string root;

            public Mailbox(string root)
            {
                this.root = Directory.CreateDirectory(root).FullName;
            }

            public ExchangeMailboxInfo GetMailboxInfo()
            {
                return new ExchangeMailboxInfo { RootUri = root };
            }

            public ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName)
            {
                return new ExchangeFolderInfo { Uri = Directory.CreateDirectory(Path.Combine(parentFolderUri, folderName)).FullName };
            }

            public string AppendMessage(string folderUri, MimeMessage message)
            {
                string path = Path.Combine(folderUri, (Directory.GetFiles(folderUri, "*.eml").Length + 1).ToString("D6") + ".eml");
                message.WriteTo(path);
                return path;
            }
        }
    }
}

/// <summary>
/// No served package writes Outlook's PST: this PST is a zip holding the folder tree, with an .eml,
/// .vcf or .ics file for each item.
/// </summary>
namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion
    {
        Unicode
    }

    public class PersonalStorage : IDisposable
    {
        internal ZipArchive Zip;

        /// <summary>
        /// The version argument is ignored, unlike Aspose.Email, which writes the PST in the format
        /// it names.
        /// </summary>
        public static PersonalStorage Create(string path, FileFormatVersion version)
        {
            PersonalStorage pst = new PersonalStorage { Zip = ZipFile.Open(path, ZipArchiveMode.Create) };
            pst.RootFolder = new FolderInfo(pst, "");
            return pst;
        }

        public FolderInfo RootFolder { get; private set; }

        public void Dispose()
        {
            Zip.Dispose();
        }
    }

    public class FolderInfo
    {
        readonly PersonalStorage pst;
        readonly string path;
        readonly Dictionary<string, FolderInfo> subFolders = new Dictionary<string, FolderInfo>();
        int items;

        internal FolderInfo(PersonalStorage pst, string path)
        {
            this.pst = pst;
            this.path = path;
        }

        public FolderInfo GetSubFolder(string name)
        {
            return subFolders.GetValueOrDefault(name);
        }

        public FolderInfo AddSubFolder(string name)
        {
            FolderInfo folder = new FolderInfo(pst, path + name + "/");
            pst.Zip.CreateEntry(folder.path);
            subFolders.Add(name, folder);
            return folder;
        }

        public void AddMessage(MimeMessage message)
        {
            using (Stream stream = Add(".eml"))
            {
                message.WriteTo(stream);
            }
        }

        public void AddContact(string vCard)
        {
            using (StreamWriter writer = new StreamWriter(Add(".vcf")))
            {
                writer.Write(vCard);
            }
        }

        public void AddAppointment(string iCalendar)
        {
            using (StreamWriter writer = new StreamWriter(Add(".ics")))
            {
                writer.Write(iCalendar);
            }
        }

        Stream Add(string extension)
        {
            return pst.Zip.CreateEntry(path + (++items).ToString("D6") + extension).Open();
        }
    }
}
