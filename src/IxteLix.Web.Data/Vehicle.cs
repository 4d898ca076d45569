/*
 * One registered vehicle: district, ownership, electric type, brand and manufacturer ids,
 * registration date, and optional battery size and AC and DC charging capacities. Only
 * PostalDistrict has a navigation; the other ids are plain ints.
 */
using System;

namespace IxteLix.Web.Data
{
    public class Vehicle
    {
        public int Id { get; set; }
        public int PostalDistrictId { get; set; }
        public int OwnerShipTypeId { get; set; }
        public int VehicleElectrictTypeId { get; set; }
        public int BrandId { get; set; }
        public int ManufacturerId { get; set; }
        public DateTime RegisterDate { get; set; }
        public decimal? BatterySize { get; set; }
        public decimal? ChargingCapacityAC { get; set; }
        public decimal? ChargingCapacityDC { get; set; }
        public PostalDistrict PostalDistrict { get; set; }
    }
}
