using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Quavenor.Services
{
    /// <summary>
    /// Sends the signed-in user's access token as a bearer token with every REST call.
    /// </summary>
    public class AuthHeaderHandler : DelegatingHandler
    {
        public AuthHeaderHandler() : base(new HttpClientHandler()) { }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (AuthenticationService.AccessToken != null)
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", AuthenticationService.AccessToken);
            return base.SendAsync(request, cancellationToken);
        }
    }
}
