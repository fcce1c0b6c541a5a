// Stand-in for the members of Aspose.Email (a paid library that can't be had here) that the
// project calls. Its licence always refuses.
using System;
using System.IO;
using System.Net;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange;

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

namespace Aspose.Email.Storage.Pst
{
    public class PersonalStorage
    {
    }

    public class FolderInfo
    {
    }
}
