/*
 * Carries every value needed to render one site's report over five pages: overview, demand,
 * supply, EV adoption and forecast. Most entries come in pairs. A string SectionTitle property
 * holds the heading text, and a matching property holds the content: a ReportScoreDTO score, a
 * chart payload wrapped in ReportVisualDTO, or plain text. Apart from NetworkSpeedTotal, which
 * adds up three scores, the class only stores what callers set.
 */
using System;
using System.Collections.Generic;
using IxteLix.Web.Data;
using MivoRix.Web.BusinessLogic.Calculations;
using MivoRix.Web.BusinessLogic.Calculations.Visuals;

namespace MivoRix.Web.BusinessLogic
{
    public class ReportDTO
    {
        /// <summary>
        /// The site the report describes.
        /// </summary>
        public Site Site { get; set; }

        // Overview - page 1
        public string ReportForSectionTitle { get; set; }
        public string ReportFor { get; set; }
        public string ClientSectionTitle { get; set; }
        public string Client { get; set; }
        public string ProjectRefSectionTitle { get; set; }
        public string ProjectRef { get; set; }
        public string DateSectionTitle { get; set; }
        public DateTime Date { get; set; }
        public string Copyright { get; set; }
        public string CopyrightSignature { get; set; }
        public string Page1Title { get; set; }
        public string OverviewSectionTitle { get; set; }
        public string Overview { get; set; }
        public string IxteLixSiteStrenghtIndicatorSectionTitle { get; set; }
        public ReportScoreDTO IxteLixSiteStrenghtIndicator { get; set; }
        public string RecommendedSpeedSectionTitle { get; set; }
        public string RecommendedNumberOfChargersSectionTitle { get; set; }
        /// <summary>
        /// RecommendedNumberOfChargers and the two recommended-speed values are strings, so they
        /// arrive already formatted for display, not as counts.
        /// </summary>
        public int ShortTermProjectionYear { get; set; }
        public string RecommendedNumberOfChargers { get; set; }
        public string RecommendedSpeedRapidChargers { get; set; }
        public string RecommendedSpeedFastChargers { get; set; }
        public string RecommendedSpecificationSectionTitle { get; set; }
        public ReportScoreDTO LocalEVPenetration { get; set; }
        public ReportScoreDTO LocalEVChargingInfrastructure { get; set; }
        public ReportScoreDTO ExpectedEVAdoptionRate { get; set; }
        public ReportScoreDTO DemandBasedOnAssetType { get; set; }
        public string NextStepsSectionTitle { get; set; }
        public string NextSteps { get; set; }
        public string FutureEVChargingBayRequirementsSectionTitle { get; set; }
        /// <summary>
        /// The type argument of ReportVisualDTO is the chart's payload type. Here it is a list of
        /// ProjectedRequirements, the same element type as ForecastProjectedRequirements on page 5.
        /// </summary>
        public ReportVisualDTO<List<ProjectedRequirements>> FutureEVChargingBayRequirements { get; set; }
        public string FutureEVChargingBaysExpectation { get; set; }

        // Demand - page 2
        public string Page2Title { get; set; }
        public string DemandScoreSectionTitle { get; set; }
        public ReportScoreDTO DemandScore { get; set; }
        public string PEVLocalMarketDensitySectionTitle { get; set; }
        public ReportScoreDTO PEVLocalMarketDensity { get; set; }
        public string LocalNetworkRelianceSectionTitle { get; set; }
        public ReportScoreDTO LocalNetworkReliance { get; set; }
        public string PluginEVDrivetimeSectionTitle { get; set; }
        /// <summary>
        /// The four drive-time values are nullable, so a missing figure (null) stays distinct from
        /// a real count of 0.
        /// </summary>
        public int? PluginEVDrivetime15Min { get; set; }
        public int? PluginEVDrivetime30Min { get; set; }
        public int? PluginEVDrivetime45Min { get; set; }
        public int? PluginEVDrivetime60Min { get; set; }
        public string EVsByEnergySourceInLocalMarketSectionTitle { get; set; }
        public ReportVisualDTO<List<MarketIndex>> EVsByEnergySourceInLocalMarket { get; set; }
        public string MarketGrowthSectionTitle { get; set; }
        public ReportScoreDTO MarketGrowth { get; set; }
        public string EVMarketIndexGrowthSectionTitle { get; set; }
        public ReportVisualDTO<List<MarketGrowthIndex>> EVMarketIndexGrowth { get; set; }
        public string MostPopularEVsSectionTitle { get; set; }
        public ReportVisualDTO<List<PopularEVs>> MostPopularEVs { get; set; }

        // Supply - page 3
        public string Page3Title { get; set; }
        public string SupplyScoreSectionTitle { get; set; }
        public ReportScoreDTO SupplyScore { get; set; }
        public string SupplyOfChargingInfrastructureSectionTitle { get; set; }
        public ReportScoreDTO SupplyOfChargingInfrastructure { get; set; }

        public string NetworkSpeedSectionTitle { get; set; }
        public ReportScoreDTO NetworkSpeed { get; set; }
        public ReportScoreDTO NetworkSpeedSlow { get; set; }
        public ReportScoreDTO NetworkSpeedFast { get; set; }
        public ReportScoreDTO NetworkSpeedRapid { get; set; }
        /// <summary>
        /// Computed on every read and never stored, so it tracks later changes to the three scores.
        /// All three must be set before it is read, or the access throws. For example, values of
        /// 10, 25 and 5 give 40.
        /// </summary>
        public decimal NetworkSpeedTotal => NetworkSpeedSlow.Value + NetworkSpeedFast.Value + NetworkSpeedRapid.Value;
         
        public string NetworkLocalChargersTotalSectionTitle { get; set; }
        public ReportScoreDTO NetworkLocalChargersTotal { get; set; }
        public string NetworkSpeedDistributionSectionTitle { get; set; }
        /// <summary>
        /// Unlike most visuals here, this payload is a single NetworkSpeedDistribution object, not
        /// a list.
        /// </summary>
        public ReportVisualDTO<NetworkSpeedDistribution> NetworkSpeedDistribution { get; set; }
        public string NumberOfRegisteredVehiclesPerChargerSectionTitle { get; set; }
        public ReportVisualDTO<MarketIndex> NumberOfRegisteredVehiclesPerCharger { get; set; }
        /// <summary>
        /// Map has no matching SectionTitle property.
        /// </summary>
        public ReportVisualDTO<MapDTO> Map { get; set; }

        // EV Adoption - page 4
        public string Page4Title { get; set; }
        public string EVAdoptionScoreSectionTitle { get; set; }
        public ReportScoreDTO EVAdoptionScore { get; set; }
        /// <summary>
        /// Population and household counts are plain ints with no score or title pair.
        /// </summary>
        public int NumberOfPeople { get; set; }
        public int NumberOfHouseholds { get; set; }
        public ReportScoreDTO CarOwnership { get; set; }
        public string AverageNumberOfCarsOwnedByHouseholdSectionTitle { get; set; }
        public ReportVisualDTO<MarketIndex> AverageNumberOfCarsOwnedByHousehold { get; set; }
        public string ShareOfWorkersDrivingToWorkSectionTitle { get; set; }
        public ReportVisualDTO<MarketIndex> ShareOfWorkersDrivingToWork { get; set; }
        public ReportScoreDTO DriveToWork { get; set; }
        public string ShareOfHouseholdsWithDedicatedParkingSpaceSectionTitle { get; set; }
        public ReportVisualDTO<MarketIndex> ShareOfHouseholdsWithDedicatedParkingSpace { get; set; }
        public ReportScoreDTO ParkingDataScore { get; set; }
        public string AverageNetIncomeAfterHousingCostsSectionTitle { get; set; }
        public ReportVisualDTO<MarketIndex> AverageNetIncomeAfterHousingCosts { get; set; }
        public ReportScoreDTO Wealth { get; set; }

        // Forecast - page 5
        public string Page5Title { get; set; }
        public string ForecastSectionTitle { get; set; }
        public string Forecast { get; set; }
        /// <summary>
        /// These two strings are the column headings for the ForecastProjectedRequirements rows
        /// below.
        /// </summary>
        public string ForecastProjectedRequirementsYearTitle { get; set; }
        public string ForecastProjectedRequirementsChargingBaysRequiredTitle { get; set; }
        /// <summary>
        /// A bare list with no ReportVisualDTO wrapper.
        /// </summary>
        public List<ProjectedRequirements> ForecastProjectedRequirements { get; set; }
        public string VehicleMarketPenetrationAndAnnualSalesForecastSectionTitle { get; set; }
        public string ContactsSectionTitle { get; set; }
        /// <summary>
        /// The leading and backup contacts are kept as three separate strings each: name, phone and
        /// email.
        /// </summary>
        public string LeadingContactName { get; set; }
        public string LeadingContactPhone { get; set; }
        public string LeadingContactEmail { get; set; }
        public string BackupContactName { get; set; }
        public string BackupContactPhone { get; set; }
        public string BackupContactEmail { get; set; }

        /// <summary>
        /// Free text with no section title.
        /// </summary>
        public string Disclaimer { get; set; }
    }
}
