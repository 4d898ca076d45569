/*
 * Carries charger counts: an overall total, a free share and count, and per-year tallies split
 * into free, unknown and charged.
 */
using System.Collections.Generic;

namespace MivoRix.Web.BusinessLogic.Calculations.DTOs
{
    public class ChargerDTO
    {
        public int Total { get; set; }
        public decimal FreePercentage { get; set; }
        public int FreeUsageCostCount { get; set; }
        /// <summary>
        /// Each dictionary starts empty rather than null, so callers can add entries without
        /// creating it first.
        /// </summary>
        public Dictionary<int, int> YearlyTotals { get; set; } = new Dictionary<int, int>();
        public Dictionary<int, int> YearlyFreeTotals { get; set; } = new Dictionary<int, int>();
        public Dictionary<int, int> YearlyUnknownTotals { get; set; } = new Dictionary<int, int>();
        public Dictionary<int, int> YearlyChargedTotals { get; set; } = new Dictionary<int, int>();
    }
}
