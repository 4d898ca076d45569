/*
 * Queries the configured Custom Search endpoint with a fixed query sorted by date descending, and
 * returns the parsed response or null. One HttpClient is shared by all instances. It is created
 * lazily under a lock, with the endpoint as its base address and a JSON Accept header. Get builds
 * the full request URL from the endpoint, search id and key, then blocks until the response
 * arrives.
 */
using System;
using System.Configuration;
using System.Net.Http;
using MivoRix.Web.BusinessLogic.Services.NewsFeed.DTOs;
using Newtonsoft.Json;

namespace MivoRix.Web.BusinessLogic.Services.NewsFeed
{
    public class NewsFeedService : INewsFeedService
    {
        /// <summary>
        /// These settings are read once, when the static fields are initialised. A missing key
        /// leaves its value null.
        /// </summary>
        private static readonly string Endpoint = ConfigurationManager.AppSettings["GoogleCustomSearch.ApiEndpoint"];
        private static readonly string ApiKey = ConfigurationManager.AppSettings["GoogleCustomSearch.ApiKey"];
        private static readonly string SearchId = ConfigurationManager.AppSettings["GoogleCustomSearch.ID"];

        private static HttpClient _httpClient;
        private static readonly object _httpClientLock = new object();

        private HttpClient GetHttpClient()
        {
            // The lock makes concurrent first calls create exactly one client.
            lock (_httpClientLock)
            {
                if (_httpClient == null)
                {
                    _httpClient = new HttpClient();
                    _httpClient.BaseAddress = new Uri(Endpoint);
                    _httpClient.DefaultRequestHeaders.Accept.Clear();
                    _httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                }
            }
            return _httpClient;
        }

        public NewsFeedSearchDto Get()
        {
            // This call sits outside the try block, so an error while creating the client
            // propagates to the caller instead of yielding null.
            var httpClient = GetHttpClient();

            try
            {
                // An absolute URL is built here, so the client's BaseAddress is not applied to it.
                var url = $"{Endpoint}?cx={SearchId}&key={ApiKey}&sort=date:d&q=ev%20charging%20uk";

                // .Result blocks the calling thread until the request completes.
                var httpResponseMessage = httpClient.GetAsync(url).Result;

                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<NewsFeedSearchDto>(httpResponseMessage.Content.ReadAsStringAsync().Result);
                }
            }
            catch
            { }

            return null;
        }
    }
}
