/*
 * Holds a network reliance score with the pure electric share in the local and national markets.
 */
namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class NetworkReliance
    {
        public decimal Score { get; set; }
        //share of Pure Electricx
        public decimal PureElectricShareLocalMarket { get;set; }
        public decimal PureElectricShareNationalMarket { get; set; }
    }
}
