/*
 * A postal district with an optional region; Region stays null while RegionId is null or until it
 * is loaded.
 */
namespace IxteLix.Web.Data
{
    public class PostalDistrict
    {
        public int Id { get; set; }
        public string District { get; set; }
        public int? RegionId { get; set; }
        public Region Region { get; set; }
    }
}
