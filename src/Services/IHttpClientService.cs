/*
 * Supplies the REST client used for server calls.
 */
using Quavenor.Rest;

namespace Quavenor.Services
{
    public interface IHttpClientService
    {
        IRestService Rest();
    }
}
