/*
 * Holds the shares of slow, fast and rapid chargers, once for the national market and once for the
 * local market, so both sets can be compared side by side.
 */
using System;

namespace MivoRix.Web.BusinessLogic.Calculations.Visuals
{
    public class NetworkSpeedDistribution
    {
        /* Green - National Comparison */
        public decimal SlowChargersShareNational { get; set; }
        public decimal FastChargersShareNational { get; set; }
        public decimal RapidChargersShareNational { get; set; }

        /* BLUE - Local Comparison */
        public decimal SlowChargersShareLocal { get; set; }
        public decimal FastChargersShareLocal { get; set; }
        public decimal RapidChargersShareLocal { get; set; }

    }
}
