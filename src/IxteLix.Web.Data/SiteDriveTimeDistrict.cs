/*
 * Links a site to one postal district for one drive-time segment; IxteLixContext maps DistrictId
 * and SegmentMinuteId as the keys.
 */
namespace IxteLix.Web.Data
{
    public class SiteDriveTimeDistrict
    {
        public int Id { get; set; }
        public int SiteId { get; set; }
        public int SegmentMinuteId { get; set; }
        public int DistrictId { get; set; }
        public PostalDistrict PostalDistrict { get; set; }
        public SegmentMinuteItem SegmentMinuteItem { get; set; }
    }
}
