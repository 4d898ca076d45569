/*
 * Pairs a manufacturer and brand with a growth value stored as a double.
 */
namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class PremiumCarDTO
    {
        public string Manufacture { get; set; }
        public string Brand { get; set; }
        public double Growth { get; set; }
    }
}
