/*
 * Holds one manufacturer and brand's market figures, private and fleet market shares, and totals,
 * with string forms of each for display.
 */
namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class PopularEVs
    {
        public string Manufacturer { get; set; }
        public string Brand { get; set; }
        public decimal InNationalMarket { get; set; }
        public decimal InLocalMarket { get; set; }
        public decimal? Percentage { get; set; }

        public decimal? PrivateMarketShare { get; set; }
        public decimal? FleetMarketShare { get; set; }

        /// <summary>
        /// A share prints rounded to a whole number with a percent sign, so 12.6 gives "13%". A
        /// null share shows as "0%".
        /// </summary>
        public string FormattedPrivateMarketShare {  get { return (PrivateMarketShare != null ? PrivateMarketShare.Value.ToString("#0") + "%" : "0%") ; } }
        public string FormattedFleetMarketShare { get { return (FleetMarketShare != null ? FleetMarketShare.Value.ToString("#0") + "%" : "0%"); } }

        //numbers of EVs on private market
        public int PrivateMarketTotal { get; set; }
        //numbers of EVs on fleet market
        public int FleetMarketTotal { get; set; }

        /// <summary>
        /// The "###,#" format groups thousands, so 12345 gives "12,345" under comma-grouping
        /// cultures. Zero prints as an empty string.
        /// </summary>
        public string FormattedPrivateMarketTotal { get { return PrivateMarketTotal.ToString("###,#"); } }
        public string FormattedFleetMarketTotal { get { return FleetMarketTotal.ToString("###,#"); } }
    }
}
