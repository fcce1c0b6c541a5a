// Stand-in for Microsoft's interactive sign-in (MSAL): no browser and no Microsoft service here.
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
        public string AccessToken { get; set; }
    }

    public interface IPublicClientApplication
    {
        AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes);
    }

    public class AcquireTokenInteractiveParameterBuilder
    {
        public Task<AuthenticationResult> ExecuteAsync()
        {
            return Task.FromResult(new AuthenticationResult());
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
