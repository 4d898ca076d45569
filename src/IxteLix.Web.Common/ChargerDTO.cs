/*
 * Flattens one charge point into plain values: operator and status titles, usage cost, address
 * lines, town, postcode and post district, decimal coordinates, comments and three optional dates.
 * Its connections are not held here; each ChargerConnectionDTO names its charger by ChargerUuId.
 */
using System;

namespace IxteLix.Web.Common
{
    public class ChargerDTO
    {
        public int Id { get; set; }
        public string Uuid { get; set; }
        public string OperatorInfoTitle { get; set; }
        public string UsageCost { get; set; }
        public string AddressInfo1 { get; set; }
        public string AddressInfo2 { get; set; }
        public string Town { get; set; }
        public string PostCode { get; set; }
        public string PostDistrict { get; set; }
        public decimal Lat { get; set; }
        public decimal Long { get; set; }
        public string GeneralComments { get; set; }
        public string StatusTypeTitle { get; set; }
        public DateTime? DateLastStatusUpdate { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime? DateLastVerified { get; set; }
    }
}
