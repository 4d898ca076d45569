/*
 * Keeps feed content as raw JSON text, with the date it was stored.
 */
using System;

namespace IxteLix.Web.Data
{
    public class NewsFeed
    {
        public int Id { get; set; }
        public DateTime CreatedDate { get; set; }
        public string JsonValue { get; set; }
    }
}
