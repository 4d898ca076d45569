/*
 * Pairs a score with its national and local market values.
 */
namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class MarketScore
    {
        public decimal Score { get; set; }
        public decimal InNationalMarket { get; set; }
        public decimal InLocalMarket { get; set; }
    }
}
