/*
 * Formats a nullable decimal with the given format, or "#,##0" when the format is null; a null
 * value gives null, and 1234.4m gives "1,234" under an English culture.
 */
namespace IxteLix.Web.Common
{
    public static class FormatService
    {
        public static string NumberToString(decimal? value, string format)
        {
            return value?.ToString(format ?? "#,##0");
        }
    }
}
