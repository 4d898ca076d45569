/*
 * Maps a JSON search response with Newtonsoft.Json. The response holds an items array, and each
 * item has a title, a link and a pagemap of metatags carrying Open Graph fields.
 */
using Newtonsoft.Json;
using System;

namespace MivoRix.Web.BusinessLogic.Services.NewsFeed.DTOs
{
    public class NewsFeedSearchDto
    {
        [JsonProperty("items")]
        public Item[] Items { get; set; }
    }

    public class Item
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("link")]
        public Uri Link { get; set; }

        [JsonProperty("pagemap")]
        public Pagemap Pagemap { get; set; }
    }

    public class Pagemap
    {
        [JsonProperty("metatags")]
        public Metatag[] Metatags { get; set; }
    }

    public class Metatag
    {
        /// <summary>
        /// Explicit JsonProperty names are required here because keys such as og:title are not
        /// valid C# identifiers.
        /// </summary>
        [JsonProperty("og:title")]
        public string OgTitle { get; set; }

        [JsonProperty("og:description")]
        public string OgDescription { get; set; }

        [JsonProperty("og:url")]
        public string OgUrl { get; set; }
    }
}
