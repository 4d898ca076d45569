/*
 * Records an import by parameter name, with the user by UserId and an optional timestamp;
 * IxteLixContext maps UserId to AspNetUser.
 */
using System;

namespace IxteLix.Web.Data
{
    public class ImportStatu
    {
        public int Id { get; set; }
        public string ParamName { get; set; }
        public string UserId { get; set; }
        public DateTime? Timestamp { get; set; }
        public AspNetUser AspNetUser { get; set; }
    }
}
