/*
 * Holds per-year vehicle counts and summed AC and DC charging capabilities with their averages.
 * The formatted properties render each average for display.
 */
namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class ChargingCapabilitiesDTO
    {
        public int Year { get; set; }
        public int ACRelevantVehiclesCount { get; set; }
        public int DCRelevantVehiclesCount { get; set; }

        public decimal SumCapabilityAC { get; set; }
        public decimal SumCapabilityDC { get; set; }

        public decimal AverageCapabilityAC { get; set; }
        /// <summary>
        /// The "#.##" format keeps up to two decimals and drops trailing zeros, so 7.20 gives
        /// "7.2". Zero gives an empty string.
        /// </summary>
        public string FormattedAverageCapabilityAC { get { return AverageCapabilityAC.ToString("#.##"); } }
        public decimal AverageCapabilityDC { get; set; }
        public string FormattedAverageCapabilityDC { get { return AverageCapabilityDC.ToString("#.##"); } }
    }
}
