/*
 * Reads two appSettings entries on every access, with no caching; a missing key gives null, which
 * both properties return as is.
 */
using System.Configuration;

namespace IxteLix.Web.Common
{
    public static class EvConstants
    {
        public static string SiteUrl
        {
            get
            {
                return ConfigurationManager.AppSettings["SiteUrl"];
            }
        }

        public static string ChargersApiAddress
        {
            get
            {
                return ConfigurationManager.AppSettings["ChargersApi.Address"];
            }
        }
    }
}
