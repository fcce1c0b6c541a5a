// Stand-in for the members of Aspose.Email (a paid library that can't be had here) that the
// project calls. Its licence always refuses.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange;
using MimeKit;

namespace Aspose.Email
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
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

namespace Aspose.Email.Clients.Imap
{
    public class ImapClient
    {
        public ImapClient(string host, int port, string username, string password)
        {
        }

        public int Timeout { get; set; }
        public SecurityOptions SecurityOptions { get; set; }

        public void ListFolders()
        {
        }
    }
}

namespace Aspose.Email.Clients.Exchange
{
    public class ExchangeFolderInfo
    {
    }

    public class ExchangeMailboxInfo
    {
    }
}

namespace Aspose.Email.Clients.Exchange.WebService
{
    public interface IEWSClient
    {
        ExchangeMailboxInfo GetMailboxInfo();
    }

    public static class EWSClient
    {
        public static IEWSClient GetEWSClient(string url, NetworkCredential credential)
        {
            throw new NotSupportedException();
        }

        public static IEWSClient GetEWSClient(string url, string username, string password)
        {
            throw new NotSupportedException();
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
