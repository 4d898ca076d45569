/*
 * Carries everything the national dashboard shows: quarterly sales and bays, regional data, yearly
 * ownership and charging capability, popular and premium EVs, charger totals by connection type,
 * usage, CO2, news, projections and the map. ReportsService.BuildDashbord fills it, and
 * DashboardTests read it back.
 */
using System.Collections.Generic;
using IxteLix.Web.Common.Enums;
using MivoRix.Web.BusinessLogic.Calculations;
using MivoRix.Web.BusinessLogic.Calculations.DTOs;

namespace MivoRix.Web.BusinessLogic
{
    public class DashboardDTO
    {
        public List<QuarterDTO> QuarterlySales { get; set; }
        /// <summary>
        /// QuarterlySales must run newest first. Index 0 is the current quarter and index 1 the one
        /// before, as in 2027 Q1 and then 2026 Q4. A list with fewer than two entries makes these
        /// getters throw.
        /// </summary>
        public QuarterDTO CurrentQuarter { get { return QuarterlySales[0]; } }
        public QuarterDTO PreviousQuarter { get { return QuarterlySales[1]; } }
        public List<RegionDTO> RegionalData { get; set; }
        public List<ElectricVehiclesOwnershipDTO> YearlyElectricVehiclesOwnership { get; set; }
        public List<ChargingCapabilitiesDTO> YearlyChargingCapabilities { get; set; }
        public List<PopularEVs> PopularEVs { get; set; }
        public List<PremiumCarDTO> PremiumCars { get; set; }
        public BatterySizeDTO BatterySize { get; set; }
        public List<MarketGrowthIndex> MarketGrowth { get; set; }
        public ElectricVehiclesNumbersDTO EVsMarket { get; set; }
        public int NumberOfEVs { get; set; }
        public TonsCO2SavedUpAYear TonsCO2SavedUpAYear { get; set; }
        public decimal AverageAgeOfEVCars { get; set; }
        public int NumberOfChargingBays { get; set; }
        public int NumberOfChargingLocations { get; set; }
        public Dictionary<ChargerConnectionEnum, ChargerDTO> Chargers { get; set; }
        public ChargersUsageDTO ChargerUsage { get; set; }
        public decimal AverageChargerSpeed { get; set; }
        public List<NewsFeedDTO> NewsFeed { get; set; }
        public List<MarketProjectionDTO> YearlyMarketProjections { get; set; }
        public MapDTO Map { get; set; }
    }
}
