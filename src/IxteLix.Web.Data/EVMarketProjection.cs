/*
 * One year's projected EV sales, total EVs registered and total cars registered, all as whole
 * numbers.
 */
namespace IxteLix.Web.Data
{
    public class EVMarketProjection
    {
        public int Id { get; set; }
        public int Year { get; set; }
        public int AnnualEVsSales { get; set; }
        public int TotalEVsRegistered { get; set; }
        public int TotalCarsRegistered { get; set; }
    }
}
