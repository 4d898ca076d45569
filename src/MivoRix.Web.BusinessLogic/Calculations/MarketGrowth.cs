/*
 * Plain data holders with no logic: one pairs a year with national and local market figures, the
 * other holds a score and average local and national growth.
 */
namespace MivoRix.Web.BusinessLogic.Calculations
{


    public class MarketGrowthIndex
    {
        public int Year { get; set; }

        public decimal InNationalMarket { get; set; }

        public decimal InLocalMarket { get; set; }

    }

    public class MarketGrowth
    {
        public decimal Score { get; set; }

        public decimal AverageLocalMarketGrowth { get; set; }

        public decimal AverageNationalMarketGrowth { get; set; }

    }
}
