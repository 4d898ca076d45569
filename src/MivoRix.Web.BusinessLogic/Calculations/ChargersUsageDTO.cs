/*
 * Carries a year's charger usage: a list of quarterly sessions per charger, which starts empty,
 * and sessions per day. It also holds session growth for the current and previous year.
 */
using IxteLix.Web.Data;
using System.Collections.Generic;

namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class ChargersUsageDTO
    {
        public int CurrentYear { get; set; }
        public List<QuarterlySessionsPerCharger> QuarterlySessionsPerCharger { get; set; } = new List<QuarterlySessionsPerCharger>();
        public decimal ChargerUsageSessionsPerDay { get; set; }
        public decimal ChargerUsageSessionsGrowthInCurrentYear { get; set; }
        public decimal ChargerUsageSessionsGrowthInPreviousYear { get; set; }
    }
}
