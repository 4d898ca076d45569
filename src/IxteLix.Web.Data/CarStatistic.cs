/*
 * CO2 emissions and yearly kilometres driven, optionally tied to a vehicle electric type by
 * VehicleElectrictTypeId.
 */
namespace IxteLix.Web.Data
{
    public class CarStatistic
    {
        public int Id { get; set; }
        public int? VehicleElectrictTypeId { get; set; }
        public int CO2Emissions { get; set; }
        public int YearlyKmDriven { get; set; }
    }
}
