/*
 * Holds one region's charger and EV registration counts and their growth, with read-only
 * properties that turn each number into display text through numeric format strings.
 */
namespace MivoRix.Web.BusinessLogic.Calculations.DTOs
{
    public class RegionDTO
    {
        public int RegionId { get; set; }
        public string RegionName { get; set; }

        public int Chargers { get; set; }
        public string FormattedChargers
        {
            get
            {
                // Groups thousands using the current culture, so 12345 becomes "12,345" under an
                // English culture.
                return this.Chargers.ToString("#,##0");
            }
        }

        public int EVRegistrations { get; set; }
        public string FormattedEVRegistrations
        {
            get
            {
                return this.EVRegistrations.ToString("#,##0");
            }
        }

        public decimal ChargersGrowth { get; set; }
        public decimal EVRegistrationsGrowth { get; set; }
        public string FormattedChargersGrowth
        {
            get
            {
                // "#0" rounds to a whole number with no decimals, so 12.6 shows as "13" and 0.4 as
                // "0".
                return this.ChargersGrowth.ToString("#0");
            }
        }
        public string FormattedEVRegistrationsGrowth
        {
            get
            {
                return this.EVRegistrationsGrowth.ToString("#0");
            }
        }

    }
}
