/*
 * Ids for four drive-time segments, numbered 1 to 4 in ascending order.
 */
namespace IxteLix.Web.Common.Enums
{
    public enum DriveTimeSegmentIdsEnum
    {
        Segment15 = 1,
        Segment30 = 2,
        Segment45 = 3,
        Segment60 = 4
    }
}
