/*
 * Gives JSON deserialization a shape for one charge point: top-level fields plus nested TitleItem,
 * AddressItem and ConnectionItem objects. Coordinates are nullable doubles, and amps, voltage,
 * power and quantity are nullable numbers, so a point or connection that omits them keeps null
 * rather than failing, unlike ChargerDTO's decimal Lat and Long.
 */
using System;
using System.Collections.Generic;

namespace IxteLix.Web.Common
{
    // A charge point as Open Charge Map's POI JSON gives it (only the fields NomenclaturesService reads).
    public class ChargersApiResponse
    {
        public int Id { get; set; }
        public string Uuid { get; set; }
        public TitleItem OperatorInfo { get; set; }
        public string UsageCost { get; set; }
        public AddressItem AddressInfo { get; set; }
        public string GeneralComments { get; set; }
        public TitleItem StatusType { get; set; }
        public DateTime? DateLastStatusUpdate { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime? DateLastVerified { get; set; }
        /// <summary>
        /// Starts as an empty list, so it is not null when nothing sets it.
        /// </summary>
        public List<ConnectionItem> Connections { get; set; } = new List<ConnectionItem>();

        /// <summary>
        /// Serves OperatorInfo, StatusType, ConnectionType and CurrentType alike; each of those
        /// stays null when absent, unlike Connections.
        /// </summary>
        public class TitleItem
        {
            public string Title { get; set; }
            public string FormalName { get; set; }
        }

        public class AddressItem
        {
            public string AddressLine1 { get; set; }
            public string AddressLine2 { get; set; }
            public string Town { get; set; }
            public string Postcode { get; set; }
            public double? Latitude { get; set; }
            public double? Longitude { get; set; }
        }

        public class ConnectionItem
        {
            public TitleItem ConnectionType { get; set; }
            public TitleItem StatusType { get; set; }
            public int? Amps { get; set; }
            public int? Voltage { get; set; }
            public double? PowerKW { get; set; }
            public TitleItem CurrentType { get; set; }
            public int? Quantity { get; set; }
        }
    }
}
