// Stand-in for Microsoft's interactive sign-in (MSAL): no browser and no Microsoft service here. It
// signs in this machine's user and issues an access token for that account, which the Exchange
// stand-in (Aspose.Email.cs) takes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Identity.Client
{
    public enum AzureCloudInstance
    {
        AzurePublic
    }

    public class AuthenticationResult
    {
        internal static readonly ConcurrentDictionary<string, string> Issued = new ConcurrentDictionary<string, string>();

        public string AccessToken { get; set; }
    }

    public interface IPublicClientApplication
    {
        AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes);
    }

    public class AcquireTokenInteractiveParameterBuilder
    {
        /// <summary>
        /// Returns at once a random token tied to the local user name in Issued, whereas MSAL signs
        /// the user in through a browser and Microsoft's identity service.
        /// </summary>
        public Task<AuthenticationResult> ExecuteAsync()
        {
            string token = Guid.NewGuid().ToString("N");
            AuthenticationResult.Issued[token] = Environment.UserName;
            return Task.FromResult(new AuthenticationResult { AccessToken = token });
        }
    }

    public class PublicClientApplicationBuilder : IPublicClientApplication
    {
        public static PublicClientApplicationBuilder Create(string clientId)
        {
            return new PublicClientApplicationBuilder();
        }

        public PublicClientApplicationBuilder WithRedirectUri(string uri)
        {
            return this;
        }

        public PublicClientApplicationBuilder WithAuthority(AzureCloudInstance instance, string tenant, bool validate)
        {
            return this;
        }

        public IPublicClientApplication Build()
        {
            return this;
        }

        public AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes)
        {
            return new AcquireTokenInteractiveParameterBuilder();
        }
    }
}
