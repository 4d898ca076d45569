/*
 * A postcode with optional decimal coordinates, so code that reads Lat or Long must handle null.
 */
namespace IxteLix.Web.Data
{
    public class PostalCode
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public decimal? Lat { get; set; }
        public decimal? Long { get; set; }
    }
}
