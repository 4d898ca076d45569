/*
 * Bay counts by charger speed, split into the national and the local market, with rapid bays kept
 * apart as Tesla and non-Tesla. Every setter is private, so outside code can only read these
 * counts.
 */
namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class ChargerBayBySpeedNumbersDTO
    {
        public int TotalInNationalMarket { get; private set; }
        public int TotalInLocalMarket { get; private set; }
        public int TotalSlowInNationalMarket { get; private set; }
        public int TotalSlowInLocalMarket { get; private set; }
        public int TotalFastInLocalMarket { get; private set; }
        public int TotalRapidInLocalMarket { get; private set; }
        public int TotalRapidTeslaInNationalMarket { get; private set; }
        public int TotalRapidTeslaInLocalMarket { get; private set; }
        public int TotalRapidNonTeslaInNationalMarket { get; private set; }
        public int TotalRapidNonTeslaInLocalMarket { get; private set; }
    }
}
