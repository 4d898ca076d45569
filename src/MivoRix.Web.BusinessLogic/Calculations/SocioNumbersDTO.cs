/*
 * Holds paired national and local socio-economic figures: households, people, people driving,
 * qualification counts for the 16-plus and level-4 groups, and income after housing.
 */
namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class SocioNumbersDTO
    {
        /// <summary>
        /// Most members have private setters, so they can only be assigned inside this class.
        /// </summary>
        public int HouseholdsInNationalMarket { get; private set; }
        public int HouseholdsInLocalMarket { get; private set; }
        public int PeopleInNationalMarket { get; private set; }
        public int PeopleInLocalMarket { get; private set; }

        public int PeopleDrivingInNationalMarket { get; private set; }
        public int PeopleDrivingInLocalMarket { get; private set; }

        public int QualificationsPeople16PlusInNationalMarket { get; private set; }
        public int QualificationsPeople16PlusInLocalMarket { get; private set; }

        public int QualificationsPeopleLevel4InNationalMarket { get; private set; }
        public int QualificationsPeopleLevel4InLocalMarket { get; private set; }

        public decimal IncomeAfterHousingInNationalMarket { get; private set; }
        public decimal IncomeAfterHousingInLocalMarket { get; private set; }

        /// <summary>
        /// The two counts with income statistics are the only publicly settable members, so callers
        /// can fill them in from outside the class.
        /// </summary>
        public int QualificationsPeople16PlusInNationalMarketWithIncomeStatistics { get; set; }
        public int QualificationsPeople16PlusInLocalMarketWithIncomeStatistics { get; set; }
    }
}
