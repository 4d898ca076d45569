/*
 * Holds decimal Kw figures for the national and the local market, read-only outside.
 */
namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class ChargerBaySpeedNumbersDTO
    {
        public decimal KwInNationalMarket { get; private set; }
        public decimal KwInLocalMarket { get; private set; }
    }
}
