/*
 * Holds one year's EV sales, registrations and national penetration. IsActual is true for years up
 * to the current clock year.
 */
using System;

namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class MarketProjectionDTO
    {
        public int Year { get; set; }
        public int EvSales { get; set; }
        /// <summary>
        /// Sales are shown in thousands. Math.Round sends halves to even, so 2500 sales gives "2"
        /// and 3500 gives "4".
        /// </summary>
        public string EvSalesFormatted { get { return Math.Round(Convert.ToDecimal(EvSales) / 1000).ToString("###,##"); } }
        public int EvRegistered { get; set; }
        public bool IsActual { get { return Year <= DateTime.Now.Year; } }
        public decimal NationalMarketPenetration { get; set; }
    }
}
