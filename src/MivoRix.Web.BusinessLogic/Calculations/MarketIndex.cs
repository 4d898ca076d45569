/*
 * Pairs a titled index value for the national and local market.
 */
namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class MarketIndex
    {
        public string Title { get; set; }
        public decimal InNationalMarket { get; set; }
        public decimal InLocalMarket { get; set; }
    }
}
