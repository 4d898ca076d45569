/*
 * Holds an average size and a growth figure as two settable decimals.
 */
namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class BatterySizeDTO
    {
        public decimal AverageSize { get; set; }
        public decimal Growth { get; set; }
    }
}
