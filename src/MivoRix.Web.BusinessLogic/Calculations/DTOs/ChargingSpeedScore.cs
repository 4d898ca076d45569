/*
 * Pairs a charging speed score with an average score value.
 */
namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class ChargingSpeedScore
    {
        public decimal Score { get; set; }
        public decimal AverageScore{ get; set; }
    }
}
