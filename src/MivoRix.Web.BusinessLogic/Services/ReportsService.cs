/*
 * Builds site-level EV charging reports and a national dashboard from repository data, stored
 * procedures and the calculations service, and stores generated reports. BuildReport loads one
 * site and its drive-time districts, then reads tuning parameters and score ranges. It aggregates
 * car, EV, charger and socio-economic counts per drive-time segment, and the calculations service
 * turns these into sub-scores and a weighted overall score. Each score becomes a ReportScoreDTO
 * whose category and text come from a matching range record. BuildDashbord follows the same
 * read-then-calculate path on national data and refreshes a stored news-feed cache as it goes.
 * Generate serialises a finished ReportDTO, has a PDF produced and adds the Report row; Get and
 * GetReportFixedContect are plain reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using Newtonsoft.Json;
using iTextSharp.text;
using iTextSharp.text.pdf;
using IxteLix.Web.Data;
using MivoRix.Web.BusinessLogic.Interfaces;
using MivoRix.Web.BusinessLogic.Calculations;
using IxteLix.Web.Common;
using IxteLix.Web.Common.Enums;
using AutoMapper;
using System.Net.Http;
using MivoRix.Web.BusinessLogic.Services.NewsFeed;

namespace MivoRix.Web.BusinessLogic.Services
{
    /// <summary>
    /// Derives from CalculationHelper, which supplies the Divide helper used in the ratio and share
    /// steps below. Data access goes through the injected repository, and the scoring formulas sit
    /// behind the calculations service.
    /// </summary>
    public class ReportsService : CalculationHelper, IReportsService
    {
        private readonly ICalculationsService _calculationsService;
        private readonly IRepository _repository;
        private readonly IMapper _mapper;
        private readonly INewsFeedService _newsFeedService;

        /// <summary>
        /// Dependencies are only stored here; no data is read until a public method runs.
        /// </summary>
        public ReportsService(
            ICalculationsService calculationsService,
            IRepository repository,
            IMapper mapper,
            INewsFeedService newsFeedService
            )
        {
            _calculationsService = calculationsService;
            _repository = repository;
            _mapper = mapper;
            _newsFeedService = newsFeedService;
        }

        /// <summary>
        /// Builds the full report for one site in a fixed order: site and reference data, raw
        /// counts, sub-scores, the combined score, projections and recommendations, then display
        /// objects. Later steps read earlier results, so the order matters. For example, the
        /// recommended bay count feeds the rapid/fast split, the bays weight and the overall score.
        /// Single throws when no site has the given id.
        /// </summary>
        public ReportDTO BuildReport(int siteId)
        {
            var report = new ReportDTO();

            // The includes are needed because later steps read AssetType, Asset, PostalCode and
            // the drive-time districts with their postal districts and segment items straight off
            // this entity. No-tracking means nothing loaded here is saved back.
            report.Site = _repository
                .SetNoTracking<Site>()
                .Include(
                    "AssetType",
                    "Asset",
                    "PostalCode",
                    "SiteDriveTimeDistricts",
                    "SiteDriveTimeDistricts.PostalDistrict",
                    "SiteDriveTimeDistricts.SegmentMinuteItem"
                )
                .Single(x => x.Id == siteId);

            // Trimming spaces and commas keeps the label tidy when one part is empty. For example,
            // name "Depot" with an empty address gives "Depot, ", which trims to "Depot".
            report.ReportFor = (report.Site.SiteName + ", " + report.Site.Address).Trim(new char[] { ' ', ',' });
            report.Client = report.Site.Asset.AssetName;
            // The null-conditional leaves ProjectRef null when the site has no SiteId instead of
            // throwing.
            report.ProjectRef = report.Site.SiteId?.ToString();
            report.Date = DateTime.Today;

            //Reading parameters
            var driveTimeDistricts = new DriveTimeDistrictsDTO(report.Site.SiteDriveTimeDistricts);
            // Range records are grouped by Name so BuildReportScore can fetch every band for one
            // label, such as all "Market Growth" bands, in a single lookup.
            var ranges = _repository
                .SetNoTracking<SysParamsRanx>()
                .GroupBy(record => record.Name)
                .ToDictionary(record => record.Key, record => record.ToList());
            // Only non-complex parameters are used as plain name/value settings; the complex
            // "Current Quarter" value is read on its own in ReadCurrentQuarter. ToDictionary
            // throws if two non-complex parameters share a name.
            var parameters = _repository
                .SetNoTracking<SysParam>()
                .Where(record => !record.IsComplex)
                .ToDictionary(record => record.ParamName, record => record.ParamValue);

            //Reading vehicles
            var vehicles = new VehiclesDTO(_repository.SetNoTracking<Vehicle>().ToList());
           
            // Reading predictions
            var marketPredictions = _repository.SetNoTracking<EVMarketProjection>().ToList();

            // Reading and aggregating input data
            var carNumbers = ReadCarNumbers(driveTimeDistricts);
            // Both charger queries are given the 15-minute district list, which matches the
            // 15-minute EV total used for charger density below.
            var chargerBayBySpeedNumbers = ReadChargerBayBySpeedNumbers(driveTimeDistricts);
            var chargerBaySpeedNumbers = ReadChargerBaySpeedNumbers(driveTimeDistricts);

            // With no segment the call gives national figures; the next four calls repeat it per
            // drive-time band. Each result carries totals split by energy source.
            var nationalElectricVehiclesNumbers = ReadElectricVehiclesNumbers(vehicles, driveTimeDistricts, carNumbers);
            var drivetime15MinElectricVehiclesNumbers = ReadElectricVehiclesNumbers(vehicles, driveTimeDistricts, carNumbers, DriveTimeSegmentIdsEnum.Segment15);
            var drivetime30MinElectricVehiclesNumbers = ReadElectricVehiclesNumbers(vehicles, driveTimeDistricts, carNumbers, DriveTimeSegmentIdsEnum.Segment30);
            var drivetime45MinElectricVehiclesNumbers = ReadElectricVehiclesNumbers(vehicles, driveTimeDistricts, carNumbers, DriveTimeSegmentIdsEnum.Segment45);
            var drivetime60MinElectricVehiclesNumbers = ReadElectricVehiclesNumbers(vehicles, driveTimeDistricts, carNumbers, DriveTimeSegmentIdsEnum.Segment60);
            // Density pairs 60-minute EVs with 60-minute cars and national EVs with national cars,
            // so the local EV share can be compared with the national one.
            var pevMarketDensity = _calculationsService.CalculatePEVDensityScore(
                drivetime60MinElectricVehiclesNumbers.Total,
                carNumbers.TotalInSegment60Min,
                nationalElectricVehiclesNumbers.Total,
                carNumbers.TotalNational
            );
            var marketGrowth = _calculationsService.CalculateMarketGrowthScore(vehicles, driveTimeDistricts.GetDistrictIds(DriveTimeSegmentIdsEnum.Segment60));
            // Reliance pairs the pure-electric count with all EVs, locally within 60 minutes and
            // nationally.
            var networkReliance = _calculationsService.CalculateNetworkRelianceScore(
                drivetime60MinElectricVehiclesNumbers.TotalPureElectric,
                drivetime60MinElectricVehiclesNumbers.Total,
                nationalElectricVehiclesNumbers.TotalPureElectric,
                nationalElectricVehiclesNumbers.Total
            );
            // The three market sub-scores are combined using weights read from the non-complex
            // parameters.
            var demandScore = _calculationsService.CalculateEVMarketScore(parameters, pevMarketDensity.Score, marketGrowth.Score, networkReliance.Score);

            // Local chargers and EVs both come from the 15-minute band; the national pair uses the
            // whole market.
            var chargerDensity = _calculationsService.CalculateChargerDensityScore(
                chargerBayBySpeedNumbers.TotalInLocalMarket,
                drivetime15MinElectricVehiclesNumbers.Total,
                chargerBayBySpeedNumbers.TotalInNationalMarket,
                nationalElectricVehiclesNumbers.Total
            );
            // Charging speed pairs kW totals with bay totals for the same market, local or
            // national.
            var chargingSpeedAverage = _calculationsService.CalculateChargingSpeedScore(
                chargerBaySpeedNumbers.KwInLocalMarket,
                chargerBayBySpeedNumbers.TotalInLocalMarket,
                chargerBaySpeedNumbers.KwInNationalMarket,
                chargerBayBySpeedNumbers.TotalInNationalMarket
            );
            // Supply combines density and speed using parameter weights. Unlike most sub-scores,
            // the density result is passed whole rather than as .Score.
            var supplyScore = _calculationsService.CalculateLocalChargingNetworkScore(parameters, chargerDensity, chargingSpeedAverage.Score);
            var socioNumbers = ReadSocioNumbers(driveTimeDistricts);
            // These two tables are read through Set rather than SetNoTracking. First throws if the
            // parking table has no rows.
            var householdLocalMarketNumbers = _repository.Set<SocioHousehold>().ToList();
            var householdsParking = _repository.Set<SocioHouseholdsParking>().First();
            var socioEconomicScore = _calculationsService.CalculateSocioEconomicScore(parameters, carNumbers, socioNumbers, householdLocalMarketNumbers, householdsParking, driveTimeDistricts);

            // The overall indicator combines demand, supply and socio-economic scores and is
            // scaled by the site's asset-type factor.
            var ixtelixSiteStrenghtIndicator = _calculationsService.CalculateIxteLixScore(parameters, demandScore, supplyScore, socioEconomicScore.Score, report.Site.AssetType.Factor);

            var projectionYears = ReadProjectionYears();
            // The year parameters come back in no set order, so the smallest is taken as the
            // short-term year. First throws if none of the three year parameters exist.
            report.ShortTermProjectionYear = projectionYears.OrderBy(record => record).First();
            // Parking occupancy is divided by 100 so the calculation receives it as a fraction of
            // the stored percentage.
            var projectedRequirements = _calculationsService.CalculateProjectedRequirements(ixtelixSiteStrenghtIndicator, report.Site.NumParkingSpaces, report.Site.ParkingOccupacy / 100, marketPredictions, projectionYears);
            // Each projection's LocalEVPenetration is replaced in place by its percentage form
            // with one decimal; each item is converted on its own.
            projectedRequirements.AsParallel().ForAll(x => x.LocalEVPenetration = x.LocalEVPenetration.ToPercentage(1));
            // The first projection's bay count is taken as the recommendation and is reused for
            // the text, the rapid/fast split and the bays weight.
            var recommendedNumberOfChargers = projectedRequirements.First().EVChargingBaysRequired;
            report.RecommendedNumberOfChargers = $"{recommendedNumberOfChargers} Bays";
            // The rapid count comes from the asset-type rules, and fast chargers are the
            // remainder. For example, 12 bays with 2 rapid gives "2 Rapid 25kW+ DC chargers" and
            // "10 Fast 22kW AC chargers".
            var recommendedSpeedRapidChargers = ReadRecommendedSpeedRapidChargers(recommendedNumberOfChargers, report.Site);
            report.RecommendedSpeedRapidChargers = $"{Convert.ToInt32(recommendedSpeedRapidChargers)} Rapid 25kW+ DC chargers";
            report.RecommendedSpeedFastChargers = $"{Convert.ToInt32(recommendedNumberOfChargers - recommendedSpeedRapidChargers)} Fast 22kW AC chargers";
            report.ForecastProjectedRequirements = projectedRequirements;

            // Population is summed only over districts in the 60-minute band.
            report.NumberOfPeople = _repository.Set<SocioPopulation>().Where(x => driveTimeDistricts.Segment60.Contains(x.DistrictId)).Sum(x => x.People);
            report.NumberOfHouseholds = socioEconomicScore.HourseholdsInLocalMarket;
            report.PluginEVDrivetime15Min = drivetime15MinElectricVehiclesNumbers.Total;
            report.PluginEVDrivetime30Min = drivetime30MinElectricVehiclesNumbers.Total;
            report.PluginEVDrivetime45Min = drivetime45MinElectricVehiclesNumbers.Total;
            report.PluginEVDrivetime60Min = drivetime60MinElectricVehiclesNumbers.Total;


            // The first BaysWeight row whose inclusive interval contains the bay count supplies
            // the multiplier, and 1.30 is used when none matches. A count of 12 falls inside a row
            // spanning 10 to 20, because both ends are inclusive.
            var baysWeight = _repository
                .Set<BaysWeight>()
                .Where(weight => weight.NumberOfBaysIntervalStart <= recommendedNumberOfChargers && recommendedNumberOfChargers <= weight.NumberOfBaysIntervalEnd)
                .FirstOrDefault()?.Weight ?? 1.30M;
            // The overall indicator is scaled by the bays weight before it becomes a whole-number
            // percentage and is matched against the "EV Lab score" bands.
            report.IxteLixSiteStrenghtIndicator = BuildReportScore((ixtelixSiteStrenghtIndicator*baysWeight).ToPercentage(0), "EV Lab score", ranges);
            report.LocalEVPenetration = BuildReportScore(demandScore.ToPercentage(0), "Local EV market", ranges);
            // Supply is shown as its reciprocal through Divide, so a higher raw supply score gives
            // a lower displayed value. SupplyScore, charger density and network speed below are
            // inverted the same way.
            report.LocalEVChargingInfrastructure = BuildReportScore(Divide(1, supplyScore).ToPercentage(0), "Local EV charging infrastructure", ranges);
            report.ExpectedEVAdoptionRate = BuildReportScore(socioEconomicScore.Score.ToPercentage(0), "Local socio-economic indicators", ranges);

            //Market estimated demand for EV
            report.DemandScore = BuildReportScore(demandScore.ToPercentage(0));
            // The three strings fill the band description's placeholders in order. {0} is the
            // 60-minute EV count with thousands separators, and {1} and {2} are local and national
            // penetration as two-decimal percentages.
            report.PEVLocalMarketDensity = BuildReportScore(pevMarketDensity.Score.ToPercentage(2), "PEV Local Market Density", ranges,
                                                            drivetime60MinElectricVehiclesNumbers.Total.ToString("#,##0"),
                                                            pevMarketDensity.LocalEVPenetration.ToString("0.00%"),
                                                            pevMarketDensity.NationalEVPenetration.ToString("0.00%"));
            report.LocalNetworkReliance = BuildReportScore(networkReliance.Score.ToPercentage(0), "Local Network Reliance", ranges,
                                                            networkReliance.PureElectricShareLocalMarket.ToString("0.00%"),
                                                             networkReliance.PureElectricShareNationalMarket.ToString("0.00%"));
            report.MarketGrowth = BuildReportScore(marketGrowth.Score.ToPercentage(0), "Market Growth", ranges,
                                                            marketGrowth.AverageLocalMarketGrowth.ToString("0.00%"),
                                                            marketGrowth.AverageNationalMarketGrowth.ToString("0.00%"));

            //Supply of Charging infrastructure
            report.SupplyScore = BuildReportScore(Divide(1, supplyScore).ToPercentage(0));
            report.SupplyOfChargingInfrastructure = BuildReportScore(Divide(1, chargerDensity).ToPercentage(0), "Supply of Charging Infrastructure", ranges);
            // Math.Abs makes the speed figure placed in the band text non-negative.
            report.NetworkSpeed = BuildReportScore(Divide(1, chargingSpeedAverage.Score).ToPercentage(0), "Network Speed", ranges, Math.Abs(chargingSpeedAverage.AverageScore).ToString("0%"));
            // This call resolves to the textValue overload, and no ranges are passed. Only Value
            // and Name ("Slow") are set; no category or text is attached.
            report.NetworkSpeedSlow = BuildReportScore(chargerBayBySpeedNumbers.TotalSlowInLocalMarket, null, "Slow");
            report.NetworkSpeedFast = BuildReportScore(chargerBayBySpeedNumbers.TotalFastInLocalMarket, null, "Fast");
            report.NetworkSpeedRapid = BuildReportScore(chargerBayBySpeedNumbers.TotalRapidInLocalMarket, null, "Rapid");
            report.NetworkSpeedDistribution = BuildReportVisual(ReadNetworkSpeedDistribution(chargerBayBySpeedNumbers));

            //Expected EV adoption
            report.EVAdoptionScore = BuildReportScore(socioEconomicScore.Score.ToPercentage(0));
            report.CarOwnership = BuildReportScore(socioEconomicScore.CarOwnership.Score.ToPercentage(0), "Car Ownership", ranges);
            report.DriveToWork = BuildReportScore(socioEconomicScore.DriveToWork.Score.ToPercentage(0), "Drive to Work", ranges);
            report.ParkingDataScore = BuildReportScore(socioEconomicScore.HouseholdsWithDedicatedParkingSpace.Score.ToPercentage(0), "Parking", ranges);
            report.Wealth = BuildReportScore(socioEconomicScore.Qualification.Score.ToPercentage(0), "Economic Indicator", ranges);
            // The asset-type factor is matched by text, not by number: the "class - detail" string
            // must equal a range record's EqualsValue exactly.
            report.DemandBasedOnAssetType = BuildReportScore(report.Site.AssetType.Factor.ToPercentage(0), $"{report.Site.AssetType.AssetClass} - {report.Site.AssetType.Detail}", "Demand based on asset type", ranges);

            //Network Relief
            report.NetworkLocalChargersTotal = BuildReportScore(report.NetworkSpeedTotal, null, "charging bays");
            report.EVsByEnergySourceInLocalMarket = BuildReportVisual(new List<MarketIndex>
            {
                new MarketIndex { Title = "Plug-in Hybrid", InLocalMarket = drivetime60MinElectricVehiclesNumbers.TotalPluginHybrid },
                new MarketIndex { Title = "Pure Electric", InLocalMarket = drivetime60MinElectricVehiclesNumbers.TotalPureElectric },
                new MarketIndex { Title = "Range Extender", InLocalMarket = drivetime60MinElectricVehiclesNumbers.TotalRangeExtender }
            });
            report.EVMarketIndexGrowth = BuildReportVisual(_calculationsService.CalculateMarketGrowthIndex(vehicles, driveTimeDistricts.Segment60));
            // Brands come from the stored procedure with both optional arguments null. They are
            // combined with the 60-minute and national EV and car totals.
            report.MostPopularEVs = BuildReportVisual(_calculationsService.CalculateMostPopularEVs(vehicles, ReadPopularBrands(), driveTimeDistricts.Segment60, drivetime60MinElectricVehiclesNumbers.Total, nationalElectricVehiclesNumbers.Total, carNumbers.TotalInSegment60Min, carNumbers.TotalNational));
            // Vehicles per charger uses the 15-minute local counts, which matches the charger
            // density step.
            var chargerIndex = _calculationsService.CalculateNumberOfRegisteredVehiclesPerCharger(nationalElectricVehiclesNumbers.Total, chargerBayBySpeedNumbers.TotalInNationalMarket, drivetime15MinElectricVehiclesNumbers.Total, chargerBayBySpeedNumbers.TotalInLocalMarket);
            report.NumberOfRegisteredVehiclesPerCharger = BuildReportVisual(chargerIndex);

            //Socio Economical Data
            report.AverageNumberOfCarsOwnedByHousehold = BuildReportVisual(new MarketIndex { InLocalMarket = socioEconomicScore.CarOwnership.InLocalMarket, InNationalMarket = socioEconomicScore.CarOwnership.InNationalMarket });
            report.ShareOfWorkersDrivingToWork = BuildReportVisual(new MarketIndex { InLocalMarket = socioEconomicScore.DriveToWork.InLocalMarket, InNationalMarket = socioEconomicScore.DriveToWork.InNationalMarket });
            report.ShareOfHouseholdsWithDedicatedParkingSpace = BuildReportVisual(new MarketIndex { InLocalMarket = socioEconomicScore.HouseholdsWithDedicatedParkingSpace.InLocalMarket, InNationalMarket = socioEconomicScore.HouseholdsWithDedicatedParkingSpace.InNationalMarket });
            report.AverageNetIncomeAfterHousingCosts = BuildReportVisual(new MarketIndex { InLocalMarket = socioEconomicScore.Income.InLocalMarket, InNationalMarket = socioEconomicScore.Income.InNationalMarket });

            // The report map covers the 30-minute district set, centred on the site's postal code.
            report.Map = BuildReportVisual(BuildMap(vehicles, driveTimeDistricts, report.Site));

            // Exactly one fixed-content row must exist, or Single throws.
            var predefinedContent = _repository.SetNoTracking<ReportFixedContent>().Single();
            report.Overview = ReadOverviewText(predefinedContent, report);
            report.Copyright = predefinedContent.Copyright;
            report.CopyrightSignature = $"{predefinedContent.CopyrightSign} {DateTime.Now.Year}";
            report.NextSteps = predefinedContent.NextSteps;
            report.FutureEVChargingBaysExpectation = predefinedContent.FutureEVChargingBaysExpectation;
            report.LeadingContactName = predefinedContent.LeadingContactName;
            report.LeadingContactPhone = predefinedContent.LeadingContactPhone;
            report.LeadingContactEmail = predefinedContent.LeadingContactEmail;
            report.BackupContactName = predefinedContent.BackupContactName;
            report.BackupContactPhone = predefinedContent.BackupContactPhone;
            report.BackupContactEmail = predefinedContent.BackupContactEmail;
            report.Disclaimer = predefinedContent.Disclaimer;
            // The forecast template's {0} and {1} receive the years of the first and last
            // projections.
            report.Forecast = String.Format(predefinedContent.Forecast, projectedRequirements.First().Year, projectedRequirements.Last().Year);
            return report;
        }

        /// <summary>
        /// Reads overview page(first page in report) text
        /// </summary>
        /// <param name="predefinedContent">Contains predefined text part</param>
        /// <param name="report"></param>
        /// <returns>Overview page text</returns>
        private string ReadOverviewText(ReportFixedContent predefinedContent, ReportDTO report)
        {
            // Class strings must match exactly, including case. Any class not listed leaves the
            // phrase empty, so the overview is still formatted but without an asset description.
            // Both logistics classes map to the same phrase.
            var assetTypeIntro = string.Empty;
            switch (report.Site.AssetType.ClassWithDetail)
            {
                case "INDUSTRIAL (Multi let industrial)":
                    assetTypeIntro = "multi-let industrial building located in";
                    break;
                case "INDUSTRIAL (Logistics with low office content)":
                    assetTypeIntro = "industrial logistics building located in";
                    break;
                case "OTHER (Default value (1:1))":
                    assetTypeIntro = "building located in";
                    break;
                case "RETAIL (Bulky Goods retail park)":
                    assetTypeIntro = "Bulky Goods retail park located in";
                    break;
                case "RETAIL (Bulky Goods retail park with A3)":
                    assetTypeIntro = "Bulky Goods retail park with A3 located in";
                    break;
                case "LEISURE (Gym / Cinema / Bowling / Restaurants)":
                    assetTypeIntro = "major leisure centre located in";
                    break;
                case "OFFICE (In town)":
                    assetTypeIntro = "office building located in the centre of";
                    break;
                case "RETAIL (Shopping centre in town centre)":
                    assetTypeIntro = "major shopping centre located in the centre of";
                    break;
                case "RETAIL (Supermarket)":
                    assetTypeIntro = "supermarket located in";
                    break;
                case "INDUSTRIAL (Logistics with high office content)":
                    assetTypeIntro = "industrial logistics building located in";
                    break;
                case "RETAIL (A1 Shopping Park (fashion))":
                    assetTypeIntro = "major shopping park outside of";
                    break;
                case "RETAIL (Shopping centre out of town)":
                    assetTypeIntro = "major shopping centre outside of";
                    break;
                case "OFFICE (Out of town)":
                    assetTypeIntro = "office building outside of";
                    break;
            }

            // The template's placeholders are filled as {0} site name, {1} asset phrase, {2}
            // address, {3} parking spaces and {4} existing charging bays.
            return String.Format(
                predefinedContent.Overview, 
                report.Site.SiteName, 
                assetTypeIntro,
                report.Site.Address, 
                report.Site.NumParkingSpaces, 
                report.Site.ChargingBays
            );

        }

        /// <summary>
        /// Counts and compares fast, slow and rapid chargers in national and local market.
        /// </summary>
        /// <param name="chargerBayBySpeedNumbers"></param>
        /// <returns>Distribution of local and national markets bays by speed.</returns>
        private Calculations.Visuals.NetworkSpeedDistribution ReadNetworkSpeedDistribution(ChargerBayBySpeedNumbersDTO chargerBayBySpeedNumbers)
        {
            // Rapid shares combine both rapid sub-counts. The fast share is not computed directly;
            // it is 100 minus the rounded slow and rapid shares, so the three displayed shares
            // always add to 100.
            return new Calculations.Visuals.NetworkSpeedDistribution
            {
                SlowChargersShareNational = Divide(chargerBayBySpeedNumbers.TotalSlowInNationalMarket, chargerBayBySpeedNumbers.TotalInNationalMarket).ToPercentage(0),
                FastChargersShareNational = 100 - Divide(chargerBayBySpeedNumbers.TotalSlowInNationalMarket, chargerBayBySpeedNumbers.TotalInNationalMarket).ToPercentage(0) -
                                                  Divide(chargerBayBySpeedNumbers.TotalRapidTeslaInNationalMarket + chargerBayBySpeedNumbers.TotalRapidNonTeslaInNationalMarket, chargerBayBySpeedNumbers.TotalInNationalMarket).ToPercentage(0),
                RapidChargersShareNational = Divide(chargerBayBySpeedNumbers.TotalRapidTeslaInNationalMarket + chargerBayBySpeedNumbers.TotalRapidNonTeslaInNationalMarket, chargerBayBySpeedNumbers.TotalInNationalMarket).ToPercentage(0),

                SlowChargersShareLocal = Divide(chargerBayBySpeedNumbers.TotalSlowInLocalMarket, chargerBayBySpeedNumbers.TotalInLocalMarket).ToPercentage(0),
                FastChargersShareLocal = 100 - Divide(chargerBayBySpeedNumbers.TotalSlowInLocalMarket, chargerBayBySpeedNumbers.TotalInLocalMarket).ToPercentage(0) -
                                           Divide(chargerBayBySpeedNumbers.TotalRapidTeslaInLocalMarket + chargerBayBySpeedNumbers.TotalRapidNonTeslaInLocalMarket, chargerBayBySpeedNumbers.TotalInLocalMarket).ToPercentage(0),
                RapidChargersShareLocal = Divide(chargerBayBySpeedNumbers.TotalRapidTeslaInLocalMarket + chargerBayBySpeedNumbers.TotalRapidNonTeslaInLocalMarket, chargerBayBySpeedNumbers.TotalInLocalMarket).ToPercentage(0)
            };
        }

        /// <summary>
        /// Splits the recommended bay count into rapid chargers by asset-type group, with the
        /// threshold rules below; Divide is taken as the quotient. Office, industrial and the
        /// default class get no rapid chargers up to 4 bays, then one per 8 bays rounded up (12
        /// bays gives 2). Any class outside the listed groups gets 0.
        /// </summary>
        private decimal ReadRecommendedSpeedRapidChargers(int recommendedNumberOfChargers, Site site)
        {
            decimal recommendedSpeedRapidChargers = 0.0M;
            // Both sides are lower-cased, so a difference in letter case in the stored class does
            // not change the group, unlike the exact match in ReadOverviewText.
            if (site.AssetType.ClassWithDetail.ToLower() == "OFFICE (In town)".ToLower()
                || site.AssetType.ClassWithDetail.ToLower() == "OFFICE (Out of town)".ToLower()
                || site.AssetType.ClassWithDetail.ToLower() == "INDUSTRIAL (Multi let industrial)".ToLower()
                || site.AssetType.ClassWithDetail.ToLower() == "INDUSTRIAL (Logistics with low office content)".ToLower()
                || site.AssetType.ClassWithDetail.ToLower() == "INDUSTRIAL (Logistics with high office content)".ToLower()
                || site.AssetType.ClassWithDetail.ToLower() == "OTHER (Default value (1:1))".ToLower())
            {
                if (recommendedNumberOfChargers <= 4)
                {
                    recommendedSpeedRapidChargers = 0;
                }
                else
                {
                    recommendedSpeedRapidChargers = Math.Ceiling(Divide(recommendedNumberOfChargers, 8));
                }
            }
            else
            {
                if (site.AssetType.ClassWithDetail.ToLower() == "RETAIL (Supermarket)".ToLower()
                    || site.AssetType.ClassWithDetail.ToLower() == "RETAIL (Bulky Goods retail park)".ToLower()
                    || site.AssetType.ClassWithDetail.ToLower() == "RETAIL (Bulky Goods retail park with A3)".ToLower())
                {
                    // Supermarket and bulky-goods sites: up to 3 bays all are rapid; from 4 to 30,
                    // two thirds rounded up (9 gives 6); above 30, three fifths rounded up with a
                    // floor of 20 (31 gives 19, raised to 20; 40 gives 24).
                    if (recommendedNumberOfChargers <= 3)
                    {
                        recommendedSpeedRapidChargers = recommendedNumberOfChargers;
                    }
                    else if (recommendedNumberOfChargers > 3 && recommendedNumberOfChargers <= 30)
                    {
                        recommendedSpeedRapidChargers = Math.Ceiling(Divide(recommendedNumberOfChargers * 2, 3));
                    }
                    else
                    {
                        recommendedSpeedRapidChargers = Math.Max(20.0M, Math.Ceiling(Divide(recommendedNumberOfChargers * 3, 5)));
                    }
                }
                else if (site.AssetType.ClassWithDetail.ToLower() == "RETAIL (Shopping centre in town centre)".ToLower()
                         || site.AssetType.ClassWithDetail.ToLower() == "RETAIL (Shopping centre out of town)".ToLower()
                         || site.AssetType.ClassWithDetail.ToLower() == "RETAIL (A1 Shopping Park (fashion))".ToLower()
                         || site.AssetType.ClassWithDetail.ToLower() == "LEISURE (Gym / Cinema / Bowling / Restaurants)".ToLower())
                {
                    // Shopping and leisure sites round down: up to 20 bays, half (15 gives 7);
                    // from 21 to 40, three sevenths with a floor of 10 (21 gives 9, raised to 10;
                    // 30 gives 12); above 40, two fifths with a floor of 17 (50 gives 20).
                    if (recommendedNumberOfChargers <= 20)
                        recommendedSpeedRapidChargers = Math.Floor(Divide(recommendedNumberOfChargers, 2));
                    else if (recommendedNumberOfChargers > 20 && recommendedNumberOfChargers <= 40)
                        recommendedSpeedRapidChargers = Math.Max(10, Math.Floor(Divide(recommendedNumberOfChargers * 3, 7)));
                    else
                        recommendedSpeedRapidChargers = Math.Max(17, Math.Floor(Divide(recommendedNumberOfChargers * 2, 5)));
                }
            }

            return recommendedSpeedRapidChargers;
        }

        /// <summary>
        /// Builds the national dashboard. One calculation call supplies most quarterly and yearly
        /// figures, and the rest come from stored procedures and smaller calculations. Reading the
        /// news feed can also write its cache row through the repository.
        /// </summary>
        public DashboardDTO BuildDashbord()
        {
            var dashboard = new DashboardDTO();

            //Reading parameters
            var driveTimeDistricts = new DriveTimeDistrictsDTO(null);
            // The districts object is built without site districts; charger counts read from the
            // same object below use only their national fields.
            var carNumbers = ReadCarNumbers(driveTimeDistricts);

            //Reading vehicles
            var vehicles = new VehiclesDTO(
                _repository
                    .SetNoTracking<Vehicle>()
                    .Include("PostalDistrict")
                    .Include("PostalDistrict.Region")
                    .ToList());
            // Charger rows are loaded with their connections and regions, because the quarterly
            // calculation and the location count both work from this list.
            var chargerBays = _repository
                    .SetNoTracking<ChargersApi>()
                    .Include("ChargerConnections")
                    .Include("PostalDistrict")
                    .Include("PostalDistrict.Region")
                    .ToList();
            var currentQuarter = ReadCurrentQuarter();
            // This single call supplies quarterly sales, regional data, yearly ownership, yearly
            // charging capabilities and the per-type charger totals used further down.
            var quarterlyAndYearlyData = _calculationsService.CalculateQuarterlySalesRegistrationsAndYearlyVehiclesOwnershipAndCapabilities(
                quarterYear: currentQuarter.Item1,
                quarterIndex: currentQuarter.Item2,
                vehicles: vehicles,
                chargerBays: chargerBays,
                regions: _repository.SetNoTracking<Region>().ToList()
            );
            dashboard.QuarterlySales = quarterlyAndYearlyData.QuarterlySales;
            dashboard.RegionalData = quarterlyAndYearlyData.RegionalData;

            dashboard.YearlyElectricVehiclesOwnership = quarterlyAndYearlyData.YearlyElectricVehiclesOwnership;

            dashboard.PopularEVs = _calculationsService.CalculateMostPopularEVs(vehicles, ReadPopularBrands(currentQuarterEndDate: dashboard.CurrentQuarter.EndDate), dashboard.CurrentQuarter.EndDate);
            dashboard.PremiumCars = ReadPremiumCars(dashboard.CurrentQuarter, dashboard.PreviousQuarter);
            dashboard.BatterySize = _calculationsService.CalculateBatterySizeAverage(vehicles, dashboard.CurrentQuarter);

            dashboard.YearlyChargingCapabilities = quarterlyAndYearlyData.YearlyChargingCapabilities;

            dashboard.MarketGrowth = _calculationsService.CalculateMarketGrowthIndex(vehicles);
            dashboard.EVsMarket = ReadAllElectricVehiclesNumbers(vehicles, dashboard.CurrentQuarter, dashboard.PreviousQuarter);
            dashboard.NumberOfEVs = vehicles.All.Count;
            dashboard.TonsCO2SavedUpAYear = _calculationsService.CalculateTonsCO2SavedUpAYear(vehicles, _repository.SetNoTracking<CarStatistic>().ToList(), dashboard.CurrentQuarter.Year, dashboard.CurrentQuarter.Index);

            dashboard.AverageAgeOfEVCars = _calculationsService.CalculateAvarageAgeOfEVCars(vehicles, dashboard.CurrentQuarter.EndDate);

            // The bay count sums Total across all charger types, while the location count is the
            // number of charger rows loaded above.
            var numberOfChargingBays = quarterlyAndYearlyData.Chargers.Values.Sum(type => type.Total);
            dashboard.NumberOfChargingBays = numberOfChargingBays;
            dashboard.NumberOfChargingLocations = chargerBays.Count;

            dashboard.Chargers = quarterlyAndYearlyData.Chargers;
            dashboard.ChargerUsage = _calculationsService.CalculateChargerUsageSessions(_repository.SetNoTracking<QuarterlySessionsPerCharger>().ToList());

            var chargerBaySpeedNumbers = ReadChargerBaySpeedNumbers(driveTimeDistricts);
            // The average divides national kW by the bay count summed above, not by a count from
            // the stored procedure.
            dashboard.AverageChargerSpeed = _calculationsService.CalculateChargingSpeedAverage(chargerBaySpeedNumbers.KwInNationalMarket, numberOfChargingBays);

            // The first stored news-feed row, if any, serves as the cache that ReadNewsFeed checks
            // and refreshes.
            dashboard.NewsFeed = ReadNewsFeed(_repository.SetNoTracking<IxteLix.Web.Data.NewsFeed>().FirstOrDefault());
            // Only projections from 2015 to 2045 inclusive are charted.
            var predictions = _repository.SetNoTracking<EVMarketProjection>().Where(record => 2015 <= record.Year && record.Year <= 2045).ToList();

            dashboard.YearlyMarketProjections = ReadYearlyMarketProjections(predictions);

            // Names for every postal district are needed because the national map looks up each
            // vehicle's district. ToDictionary throws on a duplicate id.
            var districtsNames = _repository
                .SetNoTracking<PostalDistrict>()
                .ToDictionary(record => record.Id, record => record.District);

            dashboard.Map = BuildMap(vehicles, districtsNames);

            return dashboard;
        }

        /// <summary>
        /// Splits the complex "Current Quarter" parameter into year and quarter index by dividing
        /// by 10 and taking the remainder. For example, 20233 gives year 2023 and index 3. A
        /// missing parameter gives 0 and 0.
        /// </summary>
        private Tuple<int, int> ReadCurrentQuarter()
        {
            var result = _repository.SetNoTracking<SysParam>().FirstOrDefault(record => record.IsComplex && record.ParamName == "Current Quarter")?.ParamValue ?? 0;
            return new Tuple<int, int>(Convert.ToInt32(result / 10), Convert.ToInt32(result % 10));
        }

        /// <summary>
        /// Runs the stored procedure with one XML list of district ids per drive-time band. The
        /// procedure must return exactly one row, or Single throws.
        /// </summary>
        private CarNumbersDTO ReadCarNumbers(DriveTimeDistrictsDTO driveTimeDistricts)
        {
            return _repository.Query<CarNumbersDTO>(
                        "CalculateCarNumbers @Segment15DistictIds, @Segment30DistictIds, @Segment45DistictIds, @Segment60DistictIds",
                         new SqlParameter("@Segment15DistictIds", driveTimeDistricts.ToXml(driveTimeDistricts.Segment15)),
                         new SqlParameter("@Segment30DistictIds", driveTimeDistricts.ToXml(driveTimeDistricts.Segment30)),
                         new SqlParameter("@Segment45DistictIds", driveTimeDistricts.ToXml(driveTimeDistricts.Segment45)),
                         new SqlParameter("@Segment60DistictIds", driveTimeDistricts.ToXml(driveTimeDistricts.Segment60))
                     ).Single();
        }

        /// <summary>
        /// Only the 15-minute district list is sent; national totals come back in the same single
        /// row.
        /// </summary>
        private ChargerBayBySpeedNumbersDTO ReadChargerBayBySpeedNumbers(DriveTimeDistrictsDTO driveTimeDistricts)
        {
            return _repository.Query<ChargerBayBySpeedNumbersDTO>(
                    "CalculateChargerBayBySpeedNumbers @DistictIds",
                     new SqlParameter("@DistictIds", driveTimeDistricts.ToXml(driveTimeDistricts.Segment15))
                 ).Single();
        }

        private ChargerBaySpeedNumbersDTO ReadChargerBaySpeedNumbers(DriveTimeDistrictsDTO driveTimeDistricts)
        {
            return _repository.Query<ChargerBaySpeedNumbersDTO>(
                    "CalculateChargerBaySpeed @DistictIds",
                     new SqlParameter("@DistictIds", driveTimeDistricts.ToXml(driveTimeDistricts.Segment15))
                 ).Single();
        }

        /// <summary>
        /// Socio-economic counts use the 60-minute band, the same band used for population above.
        /// </summary>
        private SocioNumbersDTO ReadSocioNumbers(DriveTimeDistrictsDTO driveTimeDistricts)
        {
            return _repository.Query<SocioNumbersDTO>(
                    "CalculateSocioNumbers @DistictIds",
                     new SqlParameter("@DistictIds", driveTimeDistricts.ToXml(driveTimeDistricts.Segment60))
                 ).Single();
        }

        /// <summary>
        /// Both optional arguments pass through as null when omitted, as in BuildReport; the
        /// dashboard supplies only the quarter end date.
        /// </summary>
        private List<PopularBrandDTO> ReadPopularBrands(int? ownershipTypeId = null, DateTime? currentQuarterEndDate = null)
        {
            return _repository
                   .Query<PopularBrandDTO>("ReadMostPopularBrands 5, {0}, {1}", ownershipTypeId, currentQuarterEndDate)
                   .ToList();
        }

        /// <summary>
        /// Privately owned EVs are counted only in the segment's districts. Fleet EVs are not
        /// located by district; instead, every fleet vehicle is scaled by the segment's share of
        /// all cars. For example, 50,000 cars in the band out of 2,000,000 nationally counts fleet
        /// vehicles at 0.025.
        /// </summary>
        private ElectricVehiclesNumbersDTO ReadElectricVehiclesNumbers(VehiclesDTO vehicles, DriveTimeDistrictsDTO driveTimeDistricts, CarNumbersDTO carNumbers, DriveTimeSegmentIdsEnum? segment = null)
        {
            var districtIds = driveTimeDistricts.GetDistrictIds(segment);
            // With a null segment the same total appears on top and bottom, so the ratio is 1
            // unless that total is zero, which makes the decimal division throw
            // DivideByZeroException.
            var parcentOfCarsToCount = (decimal)carNumbers.GetTotal(segment) / carNumbers.GetTotal(null);
            var electricVehiclesNumbers = new ElectricVehiclesNumbersDTO(
                  vehicles.Private,
                  distictIds: districtIds
            );
            // Unite folds the scaled fleet counts into the private counts, and the merged object
            // is returned.
            electricVehiclesNumbers.Unite(new ElectricVehiclesNumbersDTO(
                vehicles.Fleet,
                coefficient: parcentOfCarsToCount
            ));

            return electricVehiclesNumbers;
        }

        private ElectricVehiclesNumbersDTO ReadAllElectricVehiclesNumbers(VehiclesDTO vehicles, QuarterDTO currentQuarter, QuarterDTO previousQuarter)
        {
            return new ElectricVehiclesNumbersDTO(vehicles.All, currentQuarter, previousQuarter);
        }

        private List<PremiumCarDTO> ReadPremiumCars(QuarterDTO currentQuarter, QuarterDTO previousQuarter)
        {
            // The four quarter boundary dates are passed in a fixed order: current start, current
            // end, previous start and previous end.
            return this._repository.Query<PremiumCarDTO>("ReadPremiumCars 2, {0}, {1}, {2}, {3}", currentQuarter.StartDate, currentQuarter.EndDate, previousQuarter.StartDate, previousQuarter.EndDate).ToList();
        }

        private List<MarketProjectionDTO> ReadYearlyMarketProjections(List<EVMarketProjection> marketProjections)
        {
            // National penetration is registered EVs over all registered cars, times 100, rounded
            // to one decimal. For example, 500,000 of 32,000,000 gives 1.5625, shown as 1.6.
            return marketProjections.Select(record => new MarketProjectionDTO
            {
                Year = record.Year,
                EvSales = record.AnnualEVsSales,
                EvRegistered = record.TotalEVsRegistered,
                NationalMarketPenetration = Math.Round((Divide(record.TotalEVsRegistered, record.TotalCarsRegistered) * 100), 1)
            }).ToList();
        }

        /// <summary>
        /// Returns the cached list when the stored row is under a day old and holds JSON. Otherwise
        /// it fetches fresh items and writes them back, updating the existing row or adding a new
        /// one.
        /// </summary>
        private List<NewsFeedDTO> ReadNewsFeed(IxteLix.Web.Data.NewsFeed newsFeed)
        {
            if (newsFeed != null && (DateTime.Now - newsFeed.CreatedDate).TotalDays <= 1 && !String.IsNullOrEmpty(newsFeed.JsonValue))
                return JsonConvert.DeserializeObject<List<NewsFeedDTO>>(newsFeed.JsonValue);

            var newsFeedResponse = _newsFeedService.Get();

            // At most four items are kept. Each takes its URL, title and description from the
            // first meta tag of its page map, and the null-conditional chain yields null when the
            // response or its items are missing.
            var items = newsFeedResponse
                ?.Items
                ?.Take(4)
                ?.Select(x =>
                {
                    var metaTag = x
                        ?.Pagemap
                        ?.Metatags
                        ?.FirstOrDefault();

                    var result = new NewsFeedDTO
                    {
                        Url = metaTag?.OgUrl,
                        Title = metaTag?.OgTitle,
                        Description = metaTag?.OgDescription
                    };

                    return result;
                })
                ?.ToList();

            // A failed or empty fetch becomes an empty list, so the code below always has a list.
            items = items ?? new List<NewsFeedDTO>();

            if (newsFeed != null)
            {
                // The timestamp is refreshed even when nothing was fetched, which starts a new
                // day-long window.
                newsFeed.CreatedDate = DateTime.Now;
                // When the fetch returned nothing, the previous JSON is kept, so older items keep
                // showing instead of an empty feed.
                newsFeed.JsonValue = (items.Any() ? JsonConvert.SerializeObject(items) : newsFeed.JsonValue);
                _repository.Update(newsFeed);

                return JsonConvert.DeserializeObject<List<NewsFeedDTO>>(newsFeed.JsonValue) ?? new List<NewsFeedDTO>();
            }
            else
            {
                // With no existing row, the result is stored even when it is empty.
                newsFeed = new IxteLix.Web.Data.NewsFeed
                {
                    CreatedDate = DateTime.Now,
                    JsonValue = JsonConvert.SerializeObject(items)
                };
                _repository.Add(newsFeed);

                return items;
            }
        }

        /// <summary>
        /// Centres the map on the site's postal code and loads chargers for the 30-minute band. It
        /// also counts EVs per 30-minute district.
        /// </summary>
        private MapDTO BuildMap(VehiclesDTO vehicles, DriveTimeDistrictsDTO districts, Site site)
        {
            var map = new MapDTO();
            map.Lat = site.PostalCode.Lat;
            map.Long = site.PostalCode.Long;

            map.Chargers = _repository.Query<MapChargerDTO>(
                    "CalculateReportChargers @DistictIds",
                    new SqlParameter("@DistictIds", districts.ToXml(districts.Segment30))
                ).ToList();

            // Names come from the site's own district records for the 30-minute segment.
            // ToDictionary throws if a district appears twice there.
            var districtNames = districts
                .Districts
                .Where(record => record.SegmentMinuteId == (int)DriveTimeSegmentIdsEnum.Segment30)
                .ToDictionary(record => record.DistrictId, record => record.PostalDistrict.District);

            // Every district id in Segment30 that has vehicles must also be a key in
            // districtNames, or the indexer throws KeyNotFoundException.
            map.DistrictEVsConcentration = vehicles.All
                .Where(record => districts.Segment30.Contains(record.PostalDistrictId))
                .GroupBy(record => record.PostalDistrictId)
                .Select(record => new MapDTO.DistrictEVsIndex { District = districtNames[record.Key], NumberEVs = record.Count() })
                .ToList();

            return map;
        }

        /// <summary>
        /// Dashboard variant with no centre point: chargers come from the named stored procedure,
        /// and EVs are counted for every district in the vehicle list.
        /// </summary>
        private MapDTO BuildMap(VehiclesDTO vehicles, Dictionary<int, string> districts)
        {
            var map = new MapDTO();
            map.Chargers = _repository.Query<MapChargerDTO>("CalculateUKChargers").ToList();
            map.DistrictEVsConcentration = vehicles.All
                .GroupBy(record => record.PostalDistrictId)
                .Select(record => new MapDTO.DistrictEVsIndex { District = districts[record.Key], NumberEVs = record.Count() })
                .ToList();

            return map;
        }

        /// <summary>
        /// Numeric band match. When a name is given it is stored on the result. If ranges hold that
        /// name, the first band with GreaterThan ≤ value ≤ LessThan sets the category and text. A
        /// missing bound leaves that side open.
        /// </summary>
        private ReportScoreDTO BuildReportScore(decimal value, string rangeName = null, Dictionary<string, List<SysParamsRanx>> ranges = null, params string[] rangeTextArgs)
        {
            var result = new ReportScoreDTO
            {
                Value = value
            };

            if (!string.IsNullOrEmpty(rangeName))
            {
                result.Name = rangeName;

                List<SysParamsRanx> rangeRecords = null;
                if (ranges?.TryGetValue(rangeName, out rangeRecords) ?? false)
                {
                    // Both bounds are inclusive, so a value equal to a bound shared by two bands
                    // goes to whichever band comes first in the list.
                    var range = rangeRecords.FirstOrDefault(record => (!record.GreaterThan.HasValue || record.GreaterThan <= value) && (!record.LessThan.HasValue || value <= record.LessThan));
                    if (range != null)
                    {
                        result.Category = range.Category;
                        // The extra strings fill the description's {0}, {1} and so on in order. A
                        // call without them still passes the description through string.Format,
                        // since the params array is then empty rather than null.
                        result.Text = rangeTextArgs != null ? string.Format(range.Description, rangeTextArgs) : range.Description;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Text band match. The band is chosen by EqualsValue equal to textValue instead of by
        /// numeric bounds, and its description is used as is. With no ranges, only Value and Name
        /// are set.
        /// </summary>
        private ReportScoreDTO BuildReportScore(decimal value, string textValue, string rangeName = null, Dictionary<string, List<SysParamsRanx>> ranges = null)
        {
            var result = new ReportScoreDTO
            {
                Value = value
            };

            if (!String.IsNullOrEmpty(rangeName))
            {
                result.Name = rangeName;

                List<SysParamsRanx> rangeRecords = null;
                if (ranges?.TryGetValue(rangeName, out rangeRecords) ?? false)
                {
                    var range = rangeRecords.FirstOrDefault(record => record.EqualsValue == textValue);
                    if (range != null)
                    {
                        result.Category = range.Category;
                        result.Text = range.Description;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Wraps any calculated value so the report and dashboard expose visuals through one
        /// generic shape.
        /// </summary>
        private ReportVisualDTO<T> BuildReportVisual<T>(T data)
        {
            return new ReportVisualDTO<T>
            {
                Data = data
            };
        }

        private List<int> ReadProjectionYears()
        {
            // Projection years are the values of these three parameters. A missing parameter just
            // shortens the list, and the order of the result is not fixed.
            var yearParamterNames = new List<string>
            {
                "Short term forecast year",
                "Mid term forecast year",
                "Long term forecast year"
            };

            // The values are materialised before conversion, so Convert.ToInt32 runs in memory
            // rather than in the query.
            return _repository
                .Set<SysParam>()
                .Where(parameter => yearParamterNames.Contains(parameter.ParamName))
                .Select(parameter => parameter.ParamValue)
                .ToList()
                .Select(parameter => Convert.ToInt32(parameter))
                .ToList();
        }

        /// <summary>
        /// The report row keeps the DTO as JSON along with the path of the PDF generated from it.
        /// The file name uses the report date as two-digit day, short month name and four-digit
        /// year, while CreatedOn is stamped in UTC.
        /// </summary>
        public IxteLix.Web.Data.Report Generate(string userId, int siteId, ReportDTO dto)
        {
            var record = new IxteLix.Web.Data.Report
            {
                SiteId = siteId,
                Title = "IxteLix Report",
                Data = JsonConvert.SerializeObject(dto),
                FilePath = new ReportPdfGenerator().GeneratePdfFile(dto),
                FileName = "IxteLixReport - " + dto.Date.ToString("dd MMM yyyy") + ".pdf",
                CreatedOn = DateTime.UtcNow,
                CreatedBy = userId
            };

            _repository.Add(record);
            return record;
        }

        public IxteLix.Web.Data.Report Get(int reportId)
        {
            // Returns null when no report has the given id.
            return _repository
                .SetNoTracking<IxteLix.Web.Data.Report>()
                .FirstOrDefault(record => record.Id == reportId);
        }

        public IxteLix.Web.Data.ReportFixedContent GetReportFixedContect()
        {
            // Exactly one fixed-content row must exist, or Single throws.
            return _repository.SetNoTracking<IxteLix.Web.Data.ReportFixedContent>().Single();
        }        
    }
}
