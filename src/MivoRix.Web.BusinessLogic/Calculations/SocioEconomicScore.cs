/*
 * Groups an overall socio-economic score with local household and population counts and five
 * market scores. Each market score compares national and local values and is null until assigned.
 */
namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class SocioEconomicScore
    {
        public decimal Score { get; set; }
        public int HourseholdsInLocalMarket { get; set; }
        public int PeopleInLocalMarket { get; set; }
        public MarketScore CarOwnership { get; set; }
        public MarketScore DriveToWork { get; set; }
        public MarketScore Income { get; set; }
        public MarketScore Qualification { get; set; }
        public MarketScore HouseholdsWithDedicatedParkingSpace { get; set; }
    }
}
