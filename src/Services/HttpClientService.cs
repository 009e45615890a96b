/*
 * Builds a single HttpClient that has AuthHeaderHandler in its pipeline, the base address from
 * Constants.BaseApiAddress and a JSON Accept header. It then hands out Refit clients over it.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Quavenor.Rest;
using Refit;

namespace Quavenor.Services
{
	
    public class HttpClientService : IHttpClientService
    {
        private HttpClient Client { get; set; }

        public HttpClientService()
        {
            Client = new HttpClient(new AuthHeaderHandler())
            {
                BaseAddress = new Uri(Constants.BaseApiAddress)
            };

            Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        public IRestService Rest()
        {
            // Each call makes a new Refit proxy that uses Newtonsoft serialization, but all
            // proxies share the one HttpClient.
            return RestService.For<IRestService>(Client, new RefitSettings(new NewtonsoftJsonContentSerializer()));
        }
    }
}
