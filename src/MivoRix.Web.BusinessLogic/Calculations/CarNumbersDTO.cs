/*
 * Holds vehicle totals for the nation and for four drive-time segments, and returns one of them by
 * segment.
 */
using IxteLix.Web.Common.Enums;

namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class CarNumbersDTO
    {
        /// <summary>
        /// The setters are private, so these totals can only be assigned inside this class.
        /// </summary>
        public int TotalNational { get; private set; }
        public int TotalInSegment15Min { get; private set; }
        public int TotalInSegment30Min { get; private set; }
        public int TotalInSegment45Min { get; private set; }
        public int TotalInSegment60Min { get; private set; }
        
        /// <summary>
        /// The segment is matched against the four segment values. Null or any other value falls
        /// through the switch to the national total, so GetTotal(null) returns TotalNational.
        /// </summary>
        public int GetTotal(DriveTimeSegmentIdsEnum? segment)
        {
            switch (segment)
            {
                case DriveTimeSegmentIdsEnum.Segment15:
                    return TotalInSegment15Min;
                case DriveTimeSegmentIdsEnum.Segment30:
                    return TotalInSegment30Min;
                case DriveTimeSegmentIdsEnum.Segment45:
                    return TotalInSegment45Min;
                case DriveTimeSegmentIdsEnum.Segment60:
                    return TotalInSegment60Min;
            }
            return this.TotalNational;
        }

    }
}
