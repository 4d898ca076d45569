/*
 * Holds only an id; SiteDriveTimeDistrict points to it through SegmentMinuteId.
 */
namespace IxteLix.Web.Data
{
    public class SegmentMinuteItem
    {
        public int Id { get; set; }
    }
}
