/*
 * Computes the market, charging-network and socio-economic scores and the quarterly and yearly
 * statistics of electric vehicles and charger bays, on top of the Divide and Growth helpers of its
 * base class. Most score methods turn a local and a national figure into ratios and then divide
 * local by national, so a score above one means the local market is ahead. Weighted sums, keyed by
 * display names in a weights dictionary, combine these sub-scores into section scores and into the
 * top-level score. The largest method sets up quarter, region, year and charger-type slots, walks
 * each vehicle and each charger bay once to fill them, and then derives growth figures, shares and
 * averages. Several methods read DateTime.Today, so their year windows move with the current date.
 */
using IxteLix.Web.Data;
using MivoRix.Web.BusinessLogic.Calculations.DTOs;
using System;
using System.Collections.Generic;
using System.Linq;
using IxteLix.Web.Common.Enums;

namespace MivoRix.Web.BusinessLogic.Calculations
{
    /// <summary>
    /// Holds no per-call state: its fields are the two constants and the four
    /// charger-classification delegates, and no method changes them, so one instance can serve
    /// repeated calls.
    /// </summary>
    public class CalculationsService : CalculationHelper, ICalculationsService
    {
        #region Constants

        /// <summary>
        /// Number of quarters the quarterly statistics method builds: the current one plus six
        /// earlier ones. CalculatePreviousQuarter also uses it to get the index that follows
        /// quarter 1 (7 - 3 = 4).
        /// </summary>
        private const int numberOfQuartersStatistics = 7;
        /// <summary>
        /// First year of the yearly ownership, charging-capability and charger series; every year
        /// from here to the current quarter's year gets an entry, and charger bays created before
        /// it are left out of the yearly totals.
        /// </summary>
        private const int yearlyStatisticsStartYear = 2011;

        #endregion Constants

        /// <summary>
        /// A missing name leaves TryGetValue's out value at zero, so that term drops out of a
        /// weighted sum instead of throwing.
        /// </summary>
        private decimal GetWeight(Dictionary<string, decimal> weights, string name)
        {
            weights.TryGetValue(name, out decimal value);

            return value;
        }

        #region 1. EV Market score

        // 1. EV Market score
        #region 1.1. PEV density score

        public PEVMarketDensity CalculatePEVDensityScore(int totalEVsLocalMarket, int allCarsLocalMarket, int totalEVsNationalMarket, int allCarsNationalMarket)
        {
            // Penetration is EVs over all cars in each market, and the score is local penetration
            // over national penetration; for example 50 of 1,000 local cars and 20 of 1,000
            // national cars give 0.05 / 0.02 = 2.5.
            var result = new PEVMarketDensity
            {
                LocalEVPenetration = base.Divide(totalEVsLocalMarket, allCarsLocalMarket),
                NationalEVPenetration = base.Divide(totalEVsNationalMarket, allCarsNationalMarket)
            };

            result.Score = base.Divide(result.LocalEVPenetration, result.NationalEVPenetration);

            return result;
        }

        #endregion 1.1. PEV density score

        #region 1.2. Market growth score

        /// <summary>
        /// With Y the current year, cumulative registrations are gathered for Y-5 to Y-1, and
        /// growth is taken for Y-3, Y-2 and Y-1, each against its previous year. The three growth
        /// values are averaged per market, and the score is the local average over the national
        /// one.
        /// </summary>
        public MarketGrowth CalculateMarketGrowthScore(VehiclesDTO vehicles, List<int> distictIds)
        {
            var minMarketYear = DateTime.Today.Year - 5;
            var maxMarketYear = DateTime.Today.Year - 1;
            var allLoggedVehicles = this.GetRegisteredVehiclesStatistics(minMarketYear, maxMarketYear, vehicles, distictIds);

            var minBaseYear = DateTime.Today.Year - 3;
            var result = new MarketGrowth()
            {
                AverageLocalMarketGrowth = (this.CalculateMarketGrowth(minBaseYear, allLoggedVehicles, Markets.Local)
                           + this.CalculateMarketGrowth(minBaseYear + 1, allLoggedVehicles, Markets.Local)
                           + this.CalculateMarketGrowth(minBaseYear + 2, allLoggedVehicles, Markets.Local)) / 3,
                AverageNationalMarketGrowth = (this.CalculateMarketGrowth(minBaseYear, allLoggedVehicles, Markets.National)
                           + this.CalculateMarketGrowth(minBaseYear + 1, allLoggedVehicles, Markets.National)
                           + this.CalculateMarketGrowth(minBaseYear + 2, allLoggedVehicles, Markets.National)) / 3
            };

            result.Score = base.Divide(result.AverageLocalMarketGrowth, result.AverageNationalMarketGrowth);

            return result;
        }

        /// <summary>
        /// Builds a cumulative table keyed by year. Item1 counts private vehicles registered in or
        /// before that year anywhere, and Item2 counts those among them whose postal district is in
        /// distictIds, so a vehicle registered in year R is counted again in every later year.
        /// </summary>
        private Dictionary<int, Tuple<int, int>> GetRegisteredVehiclesStatistics(int minMarketYear, int maxMarketYear, VehiclesDTO vehicles, List<int> distictIds)
        {
            var allLoggedVehicles = new Dictionary<int, Tuple<int, int>>();
            for (var year = minMarketYear; year <= maxMarketYear; year++)
            {
                var yearlyData = vehicles.Private.Where(x => x.RegisterDate.Year <= year).ToList();

                var localMarketVehicles = yearlyData.Where(x => distictIds.Contains(x.PostalDistrictId)).ToList();
                allLoggedVehicles
                    .Add(year, new Tuple<int, int>
                    (
                        yearlyData.Count(),
                        localMarketVehicles.Count()
                    ));
            }

            return allLoggedVehicles;
        }

        /// <summary>
        /// Returns the same cumulative pair as one entry of GetRegisteredVehiclesStatistics, but
        /// for a single base year, so the local growth index can be expressed relative to it.
        /// </summary>
        private Tuple<int, int> GetBaseYearStatistics(int baseYear, VehiclesDTO vehicles, List<int> distictIds)
        {
            var yearlyData = vehicles.Private.Where(x => x.RegisterDate.Year <= baseYear).ToList();
            var localMarketVehicles = yearlyData.Where(x => distictIds.Contains(x.PostalDistrictId)).ToList();
            var result = new Tuple<int, int>
                    (
                        yearlyData.Count(),
                        localMarketVehicles.Count()
                    );

            return result;
        }

        /// <summary>
        /// Reads Item2 for the local market and Item1 for any other Markets value. A year missing
        /// from the table gives 0, and a missing previous year gives 1; the score method only asks
        /// for years whose previous year lies inside the window it built, so it never reaches
        /// either fallback.
        /// </summary>
        private decimal CalculateMarketGrowth(int year, Dictionary<int, Tuple<int, int>> vehicles, Markets market)
        {
            if (!vehicles.TryGetValue(year, out Tuple<int, int> currentYearStatistics))
            {
                return 0;
            }
            if (!vehicles.TryGetValue(year - 1, out Tuple<int, int> previousYearStatistics))
            {
                return 1;
            }

            switch (market)
            {
                case Markets.Local: return base.Growth(currentYearStatistics.Item2, previousYearStatistics.Item2);
                default: return base.Growth(currentYearStatistics.Item1, previousYearStatistics.Item1);
            }
        }

        /// <summary>
        /// Produces a running national total from 2012 to last year: the count registered before
        /// 2012 seeds totalCars, and each year's registrations are then added to it. A year with no
        /// registrations gets no entry, so the list can skip years, and InNationalMarket holds a
        /// vehicle count here rather than a percentage.
        /// </summary>
        public List<MarketGrowthIndex> CalculateMarketGrowthIndex(VehiclesDTO vehicles)
        {
            var minMarketYear = 2012;
            var maxMarketYear = DateTime.Today.Year - 1;
            var allLoggedVehicles = vehicles.All.Where(record => record.RegisterDate.Year >= minMarketYear &&
                                                            record.RegisterDate.Year <= maxMarketYear)
                                            .GroupBy(record => record.RegisterDate.Year)
                                            .ToDictionary(record => record.Key, record => record.Count());

            var results = new List<MarketGrowthIndex>();
            var totalCars = vehicles.All.Where(record => record.RegisterDate.Year < minMarketYear).Count();
            for (var year = minMarketYear; year <= maxMarketYear; year++)
            {
                if (allLoggedVehicles.ContainsKey(year))
                {
                    totalCars += allLoggedVehicles[year];
                    results.Add(new MarketGrowthIndex
                    {
                        Year = year,
                        InNationalMarket = totalCars
                    });
                }
            }
            return results;
        }

        /// <summary>
        /// Indexes each of the last four years against the cumulative counts of the first of them,
        /// Y-4, as percentages, so the first entry is 100 when the base count is non-zero. For
        /// example, a base of 200 national vehicles and 250 two years later gives 125, and every
        /// year gets an entry.
        /// </summary>
        public List<MarketGrowthIndex> CalculateMarketGrowthIndex(VehiclesDTO vehicles, List<int> distictIds)
        {
            var minMarketYear = DateTime.Today.Year - 4;
            var maxMarketYear = DateTime.Today.Year - 1;
            var allLoggedVehicles = this.GetRegisteredVehiclesStatistics(minMarketYear, maxMarketYear, vehicles, distictIds);
            var baseYearCalculations = this.GetBaseYearStatistics(minMarketYear, vehicles, distictIds);

            var results = new List<MarketGrowthIndex>();
            for (var year = minMarketYear; year <= maxMarketYear; year++)
            {
                results.Add(new MarketGrowthIndex
                {
                    Year = year,
                    InNationalMarket = base.Divide(allLoggedVehicles[year].Item1, baseYearCalculations.Item1) * 100,
                    InLocalMarket = base.Divide(allLoggedVehicles[year].Item2, baseYearCalculations.Item2) * 100

                });
            }

            return results;
        }

        #endregion 1.2. Market growth score

        #region 1.3. Network reliance score

        /// <summary>
        /// Share of pure-electric vehicles among all EVs, locally and nationally, then the local
        /// share over the national share; 30 of 100 local and 40 of 100 national give 0.3 / 0.4 =
        /// 0.75.
        /// </summary>
        public NetworkReliance CalculateNetworkRelianceScore(int totalPureElectricEVsLocalMarket, int totalEVsLocalMarket, int totalPureElectricEVsNationalMarket, int totalEVsNationalMarket)
        {
            var result = new NetworkReliance
            {
                PureElectricShareLocalMarket = base.Divide(totalPureElectricEVsLocalMarket, totalEVsLocalMarket),
                PureElectricShareNationalMarket = base.Divide(totalPureElectricEVsNationalMarket, totalEVsNationalMarket)
            };

            result.Score = base.Divide(result.PureElectricShareLocalMarket, result.PureElectricShareNationalMarket);
            return result;
        }

        #endregion 1.3. Network reliance score

        /// <summary>
        /// Weighted sum of the three EV-market sub-scores; the weights dictionary must hold these
        /// exact names, because an absent name contributes nothing.
        /// </summary>
        public decimal CalculateEVMarketScore(Dictionary<string, decimal> weights, decimal pevDensityScore, decimal marketGrowthScore, decimal networkRelianceScore)
        {
            var result = (pevDensityScore * GetWeight(weights, "Pev Density Score")) +
                        (marketGrowthScore * GetWeight(weights, "Market Growth Score")) +
                        (networkRelianceScore * GetWeight(weights, "Network Reliance Score"));
            return result;
        }

        #endregion 1. EV Market score

        #region 2. Local charging network score

        // 2. Local charger network score
        public decimal CalculateLocalChargingNetworkScore(Dictionary<string, decimal> weights, decimal chargerDensityScore, decimal chargingSpeedScore)
        {
            // Same weighted-sum pattern for the charger-density and charging-speed scores, with
            // the weights looked up by these names.
            var result = (chargerDensityScore * GetWeight(weights, "Charger Density Score")) +
                        (chargingSpeedScore * GetWeight(weights, "Charging Speed Score"));
            return result;
        }
        #region 2.1. Charger density score

        /// <summary>
        /// Inverse of the ratio between chargers per EV locally and nationally, so more local
        /// chargers per EV give a lower score. For example, 10 chargers for 100 local EVs (0.1)
        /// against 5 for 100 national EVs (0.05) give 1 / 2 = 0.5.
        /// </summary>
        public decimal CalculateChargerDensityScore(int totalChargersLocalMarket, int allEVsLocalMarket, int totalChargersNationalMarket, int allEVsNationalMarket)
        {
            return base.Divide(1, base.Divide(base.Divide(totalChargersLocalMarket, allEVsLocalMarket),
                              base.Divide(totalChargersNationalMarket, allEVsNationalMarket)));
        }

        #endregion 2.1. Charger density score

        #region 2.2. Charging speed score

        public ChargingSpeedScore CalculateChargingSpeedScore(decimal chargerBayKwLocalMarket, int allChargingBaysLocalMarket,
            decimal chargerBayKwLNationalMarket, int allChargingBaysNationalMarket)
        {
            // The average kW per bay is computed for each market. Score is the inverse of local
            // over national, and AverageScore is that same ratio minus one; 11 kW locally and 22
            // kW nationally give a ratio of 0.5, so Score is 2 and AverageScore is -0.5.
            var chargingSpeedLAverageLocalMarket = base.Divide(chargerBayKwLocalMarket, allChargingBaysLocalMarket);
            var chargingSpeedAverageNationalMarket = base.Divide(chargerBayKwLNationalMarket, allChargingBaysNationalMarket);

            var result = new ChargingSpeedScore
            {
                Score = base.Divide(1, base.Divide(chargingSpeedLAverageLocalMarket, chargingSpeedAverageNationalMarket)),
                AverageScore = base.Divide(chargingSpeedLAverageLocalMarket, chargingSpeedAverageNationalMarket) - 1
            };
            return result;
        }

        /// <summary>
        /// National average kW per bay, the same figure CalculateChargingSpeedScore uses as its
        /// denominator.
        /// </summary>
        public decimal CalculateChargingSpeedAverage(decimal chargerBayKwLNationalMarket, int allChargingBaysNationalMarket)
        {
            return base.Divide(chargerBayKwLNationalMarket, allChargingBaysNationalMarket);
        }
        /// <summary>
        /// For each brand, counts private and fleet vehicles with that BrandId and expresses them
        /// as percentages of all private and all fleet vehicles. InNationalMarket copies the
        /// brand's own NumberOfVehicles, and matching here is by BrandId alone, while the local
        /// overload also checks ManufacturerId.
        /// </summary>
        public List<PopularEVs> CalculateMostPopularEVs(VehiclesDTO vehicles, List<PopularBrandDTO> popularBrands, DateTime? currentQuarterEndDate = null)
        {
            var results = new List<PopularEVs>();
            foreach (var brand in popularBrands)
            {
                var model = vehicles.Private.Where(record => record.BrandId == brand.BrandId);
                var fleetModel = vehicles.Fleet.Where(record => record.BrandId == brand.BrandId);
                var allPrivateVehiclesCount = vehicles.Private.Count();
                var allFleetVehiclesCount = vehicles.Fleet.Count();

                // The Where calls only extend the deferred queries built above, so the date
                // cut-off applies to the brand counts and to the totals before any counting, which
                // keeps the shares comparable.
                if (currentQuarterEndDate.HasValue)
                {
                    model = model.Where(record => record.RegisterDate <= currentQuarterEndDate);
                    fleetModel = fleetModel.Where(record => record.RegisterDate <= currentQuarterEndDate);
                    allPrivateVehiclesCount = vehicles.Private.Count(record => record.RegisterDate <= currentQuarterEndDate);
                    allFleetVehiclesCount = vehicles.Fleet.Count(record => record.RegisterDate <= currentQuarterEndDate);
                }

                var privateCountForBrand = model.Count();
                var fleetCountForBrand = fleetModel.Count();
                results.Add(new PopularEVs
                {
                    Brand = brand.Brand,
                    Manufacturer = brand.Manufacturer,
                    InNationalMarket = brand.NumberOfVehicles,
                    PrivateMarketShare = base.Divide(privateCountForBrand, allPrivateVehiclesCount) * 100,
                    FleetMarketShare = base.Divide(fleetCountForBrand, allFleetVehiclesCount) * 100,
                    FleetMarketTotal = fleetCountForBrand,
                    PrivateMarketTotal = privateCountForBrand
                });
            }

            return results;
        }

        /// <summary>
        /// The local share per brand adds the brand's private vehicles in the given districts to
        /// its national fleet scaled by the local-to-national car ratio, then divides by the local
        /// EV count. The national share divides the brand's NumberOfVehicles by the national EV
        /// count, and both are percentages.
        /// </summary>
        public List<PopularEVs> CalculateMostPopularEVs(VehiclesDTO vehicles, List<PopularBrandDTO> popularBrands, List<int> districtIds, int numberOfEVsLocalMarket, int numberOfEVsNationalMarket, int totalCarsLocal, int totalCarsNational)
        {
            var reallocationCoefficient = this.GetReallocationCoefficient(totalCarsLocal, totalCarsNational);

            var results = new List<PopularEVs>();
            foreach (var item in popularBrands)
            {
                var localCount = this.GetBrandLocalCount(reallocationCoefficient, item, vehicles, districtIds);

                results.Add(new PopularEVs
                {
                    Brand = item.Brand,
                    Manufacturer = item.Manufacturer,
                    InNationalMarket = base.Divide(item.NumberOfVehicles, numberOfEVsNationalMarket) * 100,
                    InLocalMarket = base.Divide(localCount, numberOfEVsLocalMarket) * 100
                });
            }

            return results;
        }

        /// <summary>
        /// Private vehicles are matched by district, manufacturer and brand; fleet vehicles have no
        /// district filter and are instead apportioned through the coefficient.
        /// </summary>
        private decimal GetBrandLocalCount(decimal coefficient, PopularBrandDTO brand, VehiclesDTO vehicles, List<int> districtIds)
        {
            var privateRegisteredCarsLocalMarket = vehicles.Private.Where(x => districtIds.Contains(x.PostalDistrictId)).ToList();
            var privateBrandLocal = privateRegisteredCarsLocalMarket.Where(x => x.ManufacturerId == brand.ManufacturerId && x.BrandId == brand.BrandId).Count();
            var corporateCarsBrand = this.GetCorporateVehiclesBrand60Min(brand.BrandId, brand.ManufacturerId, coefficient, vehicles.Fleet);
            var localCount = privateBrandLocal + corporateCarsBrand;

            return localCount;
        }

        /// <summary>
        /// Convert.ToInt32 rounds halves to the nearest even number: a coefficient of 0.1 on 25
        /// fleet vehicles gives 2.5 and thus 2, while 35 vehicles give 3.5 and thus 4.
        /// </summary>
        private int GetCorporateVehiclesBrand60Min(int brandId, int manufacturerId, decimal coefficient, List<Vehicle> allCompanyEvsNational)
        {
            var numberCorporateEvsBrandNational = allCompanyEvsNational.Where(x => x.BrandId == brandId && x.ManufacturerId == manufacturerId).Count();
            var numberCorporateEvsBrandLocal = Convert.ToInt32(coefficient * numberCorporateEvsBrandNational);

            return numberCorporateEvsBrandLocal;
        }

        /// <summary>
        /// Plain decimal division rather than base.Divide, so a zero national total throws
        /// DivideByZeroException; 5,000 local and 50,000 national cars give a coefficient of 0.1.
        /// </summary>
        private decimal GetReallocationCoefficient(int totalCarsSegment, int totalCarsNational)
        {
            return Convert.ToDecimal(totalCarsSegment) / Convert.ToDecimal(totalCarsNational);
        }

        /// <summary>
        /// EVs per charger bay in each market, rounded to two decimals; Math.Round on decimal
        /// rounds halves to even by default, so 2.345 becomes 2.34.
        /// </summary>
        public MarketIndex CalculateNumberOfRegisteredVehiclesPerCharger(int numberOfEVsNationalMarket, int numberOfChargerBaysNationalMarket, int numberOfEVsLocalMarket, int numberOfChargerBaysLocalMarket)
        {
            var evNationalMarketPerCharger = base.Divide(numberOfEVsNationalMarket, numberOfChargerBaysNationalMarket);
            var numberOfEVsLocalMarketPerCharger = base.Divide(numberOfEVsLocalMarket, numberOfChargerBaysLocalMarket);
            return new MarketIndex { InNationalMarket = Math.Round(evNationalMarketPerCharger, 2), InLocalMarket = Math.Round(numberOfEVsLocalMarketPerCharger, 2) };
        }
        #endregion 2.2. Charging speed score

        #endregion 2. Local charging network score

        #region 3. Socio-economic score

        // 3. Socio-economic score
        public SocioEconomicScore CalculateSocioEconomicScore(Dictionary<string, decimal> weights, CarNumbersDTO carNumbers, SocioNumbersDTO socioNumbers, List<SocioHousehold> households, SocioHouseholdsParking parkingCoeficients, DriveTimeDistrictsDTO driveTimeDestrictsDTO)
        {
            // Car ownership uses the 60-minute segment car count and parking uses the Segment60
            // district list, so for those two parts the local market is that drive-time segment.
            var householdsCarOwnership = this.CalculateCarOwnershipScore(carNumbers.TotalInSegment60Min, carNumbers.TotalNational, socioNumbers.HouseholdsInLocalMarket, socioNumbers.HouseholdsInNationalMarket);
            var driveToWork = this.CalculateDriveToWorkScore(socioNumbers.PeopleDrivingInLocalMarket, socioNumbers.PeopleInLocalMarket, socioNumbers.PeopleDrivingInNationalMarket, socioNumbers.PeopleInNationalMarket);
            var income = this.CalculateIncomeScore(socioNumbers.IncomeAfterHousingInNationalMarket, socioNumbers.QualificationsPeople16PlusInNationalMarketWithIncomeStatistics, socioNumbers.IncomeAfterHousingInLocalMarket, socioNumbers.QualificationsPeople16PlusInLocalMarketWithIncomeStatistics);
            var qualification = this.CalculateQualificationScore(socioNumbers.QualificationsPeopleLevel4InLocalMarket, socioNumbers.QualificationsPeople16PlusInLocalMarket, socioNumbers.QualificationsPeopleLevel4InNationalMarket, socioNumbers.QualificationsPeople16PlusInNationalMarket);
            var householdsWithDedicatedParkingSpace = this.CalculateParkingScore(households, parkingCoeficients, driveTimeDestrictsDTO.Segment60);

            var result = new SocioEconomicScore
            {
                HourseholdsInLocalMarket = socioNumbers.HouseholdsInLocalMarket,
                PeopleInLocalMarket = socioNumbers.PeopleInLocalMarket,
                CarOwnership = householdsCarOwnership,
                DriveToWork = driveToWork,
                Income = income,
                Qualification = qualification,
                HouseholdsWithDedicatedParkingSpace = householdsWithDedicatedParkingSpace
            };

            // Weighted sum of the five sub-scores, each already a local-over-national ratio; an
            // absent weight name adds zero.
            result.Score = (result.CarOwnership.Score * GetWeight(weights, "Car Ownership Score")) +
                            (result.DriveToWork.Score * GetWeight(weights, "Drive to Work Score")) +
                            (result.Income.Score * GetWeight(weights, "Income Score")) +
                            (result.Qualification.Score * GetWeight(weights, "Qualification Score")) +
                            (result.HouseholdsWithDedicatedParkingSpace.Score * GetWeight(weights, "Parking Score"));

            return result;
        }

        /// <summary>
        /// Cars per household in each market, then their ratio; the other socio-economic sub-scores
        /// follow the same local-over-national shape, so 1.2 cars per household locally against 1.0
        /// nationally scores 1.2.
        /// </summary>
        private MarketScore CalculateCarOwnershipScore(int totalCarsLocalMarket, int totalCarsNationalMarket, int totalHouseholdsLocalMarket, int totalHouseholdsNationalMarket)
        {
            var result = new MarketScore
            {
                InNationalMarket = base.Divide(totalCarsNationalMarket, totalHouseholdsNationalMarket),
                InLocalMarket = base.Divide(totalCarsLocalMarket, totalHouseholdsLocalMarket)
            };

            result.Score = base.Divide(result.InLocalMarket, result.InNationalMarket);

            return result;
        }

        private MarketScore CalculateDriveToWorkScore(int peopleDrivingACarLocalMarket, int peopleAbleToDriveACarLocalMarket, int peopleDrivingACarNationalMarket, int peopleAbleToDriveACarNationalMarket)
        {
            var result = new MarketScore
            {
                InNationalMarket = base.Divide(peopleDrivingACarNationalMarket, peopleAbleToDriveACarNationalMarket),
                InLocalMarket = base.Divide(peopleDrivingACarLocalMarket, peopleAbleToDriveACarLocalMarket)
            };

            result.Score = base.Divide(result.InLocalMarket, result.InNationalMarket);

            return result;
        }

        /// <summary>
        /// The national income and people come first in the parameter list and the local ones
        /// second, unlike the sibling methods, and the caller passes them in that order.
        /// </summary>
        private MarketScore CalculateIncomeScore(decimal totalIncomeAfterHousingNationalMarket, decimal totalPeople16PlusNationalMarketWithIncomeStatistics, decimal totalIncomeAfterHousing6LocalMarket, decimal totalPeople16PlusLocalMarketWithIncomeStatistics)
        {
            var result = new MarketScore
            {
                InNationalMarket = base.Divide(totalIncomeAfterHousingNationalMarket, totalPeople16PlusNationalMarketWithIncomeStatistics),
                InLocalMarket = base.Divide(totalIncomeAfterHousing6LocalMarket, totalPeople16PlusLocalMarketWithIncomeStatistics)
            };

            result.Score = base.Divide(result.InLocalMarket, result.InNationalMarket);

            return result;
        }

        private MarketScore CalculateQualificationScore(int totalPeopleLevel4AndAboveLocalMarket, int totalPeople16PlusLocalMarket, int totalPeopleLevel4AndAboveNationalMarket, int totalPeople16PlusNationalMarket)
        {
            var result = new MarketScore
            {
                InNationalMarket = base.Divide(totalPeopleLevel4AndAboveNationalMarket, totalPeople16PlusNationalMarket),
                InLocalMarket = base.Divide(totalPeopleLevel4AndAboveLocalMarket, totalPeople16PlusLocalMarket)
            };

            result.Score = base.Divide(result.InLocalMarket, result.InNationalMarket);

            return result;
        }

        #endregion 3. Socio-economic score

        #region 4 IxteLix™ score

        /// <summary>
        /// Top-level score as a weighted sum of the four section scores, with weights keyed by
        /// these names; the caller supplies the asset-type score ready-made.
        /// </summary>
        public decimal CalculateIxteLixScore(Dictionary<string, decimal> weights, decimal evMarketScore, decimal localChargingNetworkScore, decimal socioEconomicScore, decimal assetTypeScore)
        {
            var result = (evMarketScore * GetWeight(weights, "EV Market Score")) +
                        (localChargingNetworkScore * GetWeight(weights, "Local Charging Score")) +
                        (socioEconomicScore * GetWeight(weights, "Socio-economic Score")) +
                        (assetTypeScore * GetWeight(weights, "Asset type score"));
            return result;
        }

        #endregion 4 IxteLix™ score

        /// <summary>
        /// One entry per requested year, in the order given; a year without a matching projection
        /// keeps the defaults of ProjectedRequirements. When a projection exists, its EVs over cars
        /// give the penetration, and the bay count rounds up: 100 spaces, 0.05 penetration, score
        /// 1.2 and occupancy 0.8 give 100 × 0.07 × 1.2 × 0.8 = 6.72, so 7 bays.
        /// </summary>
        public List<ProjectedRequirements> CalculateProjectedRequirements(decimal ixteLixScore, int siteParkingSpaces, decimal siteParkingOccupancy, List<EVMarketProjection> marketProjections, List<int> years)
        {
            var results = new List<ProjectedRequirements>();
            for (var index = 0; index < years.Count; index++)
            {
                var requirements = new ProjectedRequirements
                {
                    Year = years[index]
                };
                var projection = marketProjections.FirstOrDefault(record => record.Year == years[index]);
                if (projection != null)
                {
                    var evPenetration = base.Divide(projection.TotalEVsRegistered, projection.TotalCarsRegistered);
                    requirements.LocalEVPenetration = evPenetration * ixteLixScore;
                    requirements.EVChargingBaysRequired = (int)Math.Ceiling(siteParkingSpaces
                        * (evPenetration + 0.02m)
                        * ixteLixScore
                        * siteParkingOccupancy);
                }

                results.Add(requirements);
            }

            return results;
        }

        /// <summary>
        /// Only completed years are reported, so before the fourth quarter the previous year is
        /// used. For each of the three electric types, the vehicles registered up to that year are
        /// multiplied by the type's yearly kilometres and by the gap between the combustion and the
        /// type's CO2 figures, then divided by a million to turn grams into tons. The combustion
        /// figure comes from the first statistic with no electric type, so such a row must exist or
        /// reading CO2Emissions throws.
        /// </summary>
        public TonsCO2SavedUpAYear CalculateTonsCO2SavedUpAYear(VehiclesDTO vehicles, List<CarStatistic> statistics, int currentQuarterYear, int currentQuarterIndex)
        {
            var results = new TonsCO2SavedUpAYear { Year = currentQuarterIndex < 4 ? currentQuarterYear - 1 : currentQuarterYear };
            var iceCO2Emissions = statistics.FirstOrDefault(statistic => !statistic.VehicleElectrictTypeId.HasValue).CO2Emissions;
            var convertGramsToTons = Convert.ToDecimal(Math.Pow(10, 6));

            var pureElectricCumulativeNumber = this.CalculateCO2CumulativeNumber(vehicles, ElectrictTypesEnum.PureElectric, results.Year);
            var pureElectricOperand = this.CalculateCO2EmissionsOperand(
                ElectrictTypesEnum.PureElectric,
                statistics.FirstOrDefault(statistic => statistic.VehicleElectrictTypeId == (int)ElectrictTypesEnum.PureElectric),
                pureElectricCumulativeNumber, iceCO2Emissions, convertGramsToTons);

            var plugInCumulativeNumber = this.CalculateCO2CumulativeNumber(vehicles, ElectrictTypesEnum.PlugInHybrid, results.Year);
            var plugInOperand = this.CalculateCO2EmissionsOperand(
                ElectrictTypesEnum.PlugInHybrid,
                statistics.FirstOrDefault(statistic => statistic.VehicleElectrictTypeId == (int)ElectrictTypesEnum.PlugInHybrid),
                plugInCumulativeNumber, iceCO2Emissions, convertGramsToTons);

            var rangeExtenderCumulativeNumber = this.CalculateCO2CumulativeNumber(vehicles, ElectrictTypesEnum.RangeExtender, results.Year);
            var rangeExtenderOperand = this.CalculateCO2EmissionsOperand(
                ElectrictTypesEnum.RangeExtender,
                statistics.FirstOrDefault(statistic => statistic.VehicleElectrictTypeId == (int)ElectrictTypesEnum.RangeExtender),
                rangeExtenderCumulativeNumber, iceCO2Emissions, convertGramsToTons);
            results.Value = pureElectricOperand + plugInOperand + rangeExtenderOperand;

            return results;
        }

        private int CalculateCO2CumulativeNumber(VehiclesDTO vehicles, ElectrictTypesEnum type, int year)
        {
            return vehicles.All.Count(vehicle => vehicle.RegisterDate.Year <= year && vehicle.VehicleElectrictTypeId == (int)type);
        }

        /// <summary>
        /// A type with no statistics row contributes zero. For example, 1,000 vehicles × 10,000 km
        /// × (120 − 0) / 1,000,000 gives 1,200 tons.
        /// </summary>
        private decimal CalculateCO2EmissionsOperand(ElectrictTypesEnum type, CarStatistic electricTypeStatistics, int electricTypeCumulativeNumber, int iceCO2Emissions, decimal poweredDivisor)
        {
            var result = default(decimal);
            if (electricTypeStatistics != null)
            {
                result = (electricTypeCumulativeNumber * electricTypeStatistics.YearlyKmDriven) *
                                                    base.Divide(iceCO2Emissions - electricTypeStatistics.CO2Emissions, poweredDivisor);
            }

            return result;
        }

        /// <summary>
        /// Each vehicle's age in years is the days from registration to the given quarter end over
        /// 365, summed in parallel and then averaged over all vehicles; a vehicle registered 730
        /// days earlier counts as 2 years.
        /// </summary>
        public decimal CalculateAvarageAgeOfEVCars(VehiclesDTO vehicles, DateTime previousQuarterEndDate)
        {
            var sum = vehicles.All.AsParallel().Sum(vehicle => base.Divide(Convert.ToDecimal((previousQuarterEndDate - vehicle.RegisterDate).TotalDays), 365));

            return base.Divide(sum, vehicles.All.Count);
        }

        /// <summary>
        /// Runs in three phases: it builds seven quarters and the yearly and per-charger-type
        /// slots, then walks each vehicle and each charger bay once to increment every total they
        /// fall into, and finally turns the counts into growth figures, shares and averages.
        /// currentQuarterIndex must be 1 to 4, because the quarter's months come from it, and
        /// currentQuarterYear must be at least 2012 so the yearly list has the two entries read at
        /// the end.
        /// </summary>
        public CalculationsWrapperDTO CalculateQuarterlySalesRegistrationsAndYearlyVehiclesOwnershipAndCapabilities(int currentQuarterYear, int currentQuarterIndex, VehiclesDTO vehicles, List<ChargersApi> chargerBays, List<Region> regions)
        {
            // Initialize quarterly totals
            var results = new CalculationsWrapperDTO
            {
                QuarterlySales = new List<QuarterDTO>
                {
                    new QuarterDTO
                    {
                        // Quarter n spans months 3n-2 to 3n; index 2 runs from the first of April
                        // to midnight at the start of the last day of June.
                        Index = currentQuarterIndex,
                        StartDate = new DateTime(currentQuarterYear, (currentQuarterIndex*3) - 2, 1),
                        EndDate = new DateTime(currentQuarterYear, currentQuarterIndex*3, DateTime.DaysInMonth(currentQuarterYear, currentQuarterIndex*3))
                    }
                }
            };

            // Each step derives the quarter before the last one added, so index 0 is the current
            // quarter and index 6 is the oldest.
            for (var index = 1; index < CalculationsService.numberOfQuartersStatistics; index++)
            {
                results.QuarterlySales.Add(this.CalculatePreviousQuarter(results.QuarterlySales[index - 1]));
            }

            // Only the current and previous quarters get per-region slots, prefilled from regions;
            // the other quarters are counted without a regional breakdown, and the regional growth
            // step compares just these two.
            results.QuarterlySales[0].RegionalData = this.InitializeRegionalData(regions);
            results.QuarterlySales[1].RegionalData = this.InitializeRegionalData(regions);

            // The four charger types need their ChargerDTO before the year loop fills each one's
            // yearly dictionaries.
            results.Chargers.Add(ChargerConnectionEnum.Slow, new ChargerDTO());
            results.Chargers.Add(ChargerConnectionEnum.Fast, new ChargerDTO());
            results.Chargers.Add(ChargerConnectionEnum.RapidTesla, new ChargerDTO());
            results.Chargers.Add(ChargerConnectionEnum.RapidNonTesla, new ChargerDTO());
            // Initialize yearly totals
            for (var index = CalculationsService.yearlyStatisticsStartYear; index <= currentQuarterYear; index++)
            {
                // Entries are added in ascending year order, so position 0 is the start year and
                // the last position is the current year. InitializeChargersTotalsData puts a zero
                // for the year into each charger type's four yearly dictionaries.
                results.YearlyElectricVehiclesOwnership.Add(new ElectricVehiclesOwnershipDTO { Year = index });
                results.YearlyChargingCapabilities.Add(new ChargingCapabilitiesDTO { Year = index });
                results.Chargers[ChargerConnectionEnum.Slow] = this.InitializeChargersTotalsData(results.Chargers[ChargerConnectionEnum.Slow], index);
                results.Chargers[ChargerConnectionEnum.Fast] = this.InitializeChargersTotalsData(results.Chargers[ChargerConnectionEnum.Fast], index);
                results.Chargers[ChargerConnectionEnum.RapidTesla] = this.InitializeChargersTotalsData(results.Chargers[ChargerConnectionEnum.RapidTesla], index);
                results.Chargers[ChargerConnectionEnum.RapidNonTesla] = this.InitializeChargersTotalsData(results.Chargers[ChargerConnectionEnum.RapidNonTesla], index);
            }
            // Holds the number of yearly entries and bounds the per-year loop below.
            var currentYear = results.YearlyChargingCapabilities.Count;

            // Calculate Electric vehicles and Charging capabilities
            foreach (var vehicle in vehicles.All)
            {
                // The overall regional list starts empty and gains a region the first time a
                // vehicle from it appears; vehicles without a postal district or region stay out
                // of regional counts. Its counter includes every registration up to the end of the
                // current quarter, so it is cumulative rather than quarterly.
                var yearlyRegion = results.RegionalData.FirstOrDefault(region => region.RegionId == vehicle.PostalDistrict?.RegionId);
                if (yearlyRegion == null && vehicle.PostalDistrict != null && vehicle.PostalDistrict.Region != null)
                {
                    yearlyRegion = new RegionDTO
                    {
                        RegionId = vehicle.PostalDistrict.RegionId.Value,
                        RegionName = vehicle.PostalDistrict.Region.Name
                    };
                    results.RegionalData.Add(yearlyRegion);
                }

                if (yearlyRegion != null && (vehicle.RegisterDate <= results.QuarterlySales[0].EndDate))
                {
                    yearlyRegion.EVRegistrations++;
                }

                for (var index = 0; index < results.QuarterlySales.Count; index++)
                {
                    // The quarter windows do not overlap, so a vehicle adds to at most one
                    // quarter's sales. Only quarters 0 and 1 also update their regional counters,
                    // and a region missing from their prefilled list is skipped there.
                    if (results.QuarterlySales[index].StartDate <= vehicle.RegisterDate
                            && vehicle.RegisterDate <= results.QuarterlySales[index].EndDate)
                    {
                        results.QuarterlySales[index].Sales++;
                        if (index == 0 || index == 1)
                        {
                            var quarterlyRegion = results.QuarterlySales[index].RegionalData.FirstOrDefault(record => record.RegionId == vehicle.PostalDistrict?.RegionId);
                            if (quarterlyRegion != null)
                            {
                                quarterlyRegion.EVRegistrations++;
                            }
                        }
                    }
                }

                // Aggregate data for Electric vehicles and Charging capabilities
                for (var index = 0; index < currentYear; index++)
                {
                    // Yearly figures are cumulative: a vehicle registered in year R adds to every
                    // year from R to the current year. Ownership counts only the Company and
                    // Private types, and the AC and DC sums include only vehicles that report a
                    // value, each with its own counter so the averages divide by the right number.
                    if (vehicle.RegisterDate.Year <= results.YearlyElectricVehiclesOwnership[index].Year)
                    {
                        if (vehicle.OwnerShipTypeId == (int)OwnerShipTypeEnum.Company)
                        {
                            results.YearlyElectricVehiclesOwnership[index].CompanyVehiclesCount++;
                        }
                        if (vehicle.OwnerShipTypeId == (int)OwnerShipTypeEnum.Private)
                        {
                            results.YearlyElectricVehiclesOwnership[index].PrivateVehiclesCount++;
                        }

                        if (vehicle.ChargingCapacityAC.HasValue)
                        {
                            results.YearlyChargingCapabilities[index].ACRelevantVehiclesCount++;
                            results.YearlyChargingCapabilities[index].SumCapabilityAC += vehicle.ChargingCapacityAC.Value;
                        }
                        if (vehicle.ChargingCapacityDC.HasValue)
                        {
                            results.YearlyChargingCapabilities[index].DCRelevantVehiclesCount++;
                            results.YearlyChargingCapabilities[index].SumCapabilityDC += vehicle.ChargingCapacityDC.Value;
                        }
                    }
                }
            }

            // Calculate Chargers
            foreach (var chargerBay in chargerBays)
            {
                // Each bay is split into the four power classes. yearlyChargersTotals leaves out
                // the non-Tesla rapid count, which is added back wherever a full bay total is
                // needed, and the global Totals have no date limit.
                var slowChargers = this.CalculateSlowChargers(chargerBay);
                var fastChargers = this.CalculateFastChargers(chargerBay);
                var teslaRapidChargers = this.CalculateTeslaRapidChargers(chargerBay);
                var nonTeslaRapidChargers = this.CalculateNonTeslaRapidChargers(chargerBay);
                var yearlyChargersTotals = slowChargers + fastChargers + teslaRapidChargers;

                results.Chargers[ChargerConnectionEnum.Slow].Total += slowChargers;
                results.Chargers[ChargerConnectionEnum.Fast].Total += fastChargers;
                results.Chargers[ChargerConnectionEnum.RapidTesla].Total += teslaRapidChargers;
                results.Chargers[ChargerConnectionEnum.RapidNonTesla].Total += nonTeslaRapidChargers;
                // UsageCost is checked by lower-cased substring: null, empty or containing
                // "unknown" marks the bay as unknown, and containing "free" marks it free. Text
                // containing both words counts as both, so it goes into the free and the unknown
                // yearly totals and not into the charged ones.
                var isUnknownChargerBay = string.IsNullOrEmpty(chargerBay.UsageCost) || chargerBay.UsageCost.ToLower().Contains("unknown");
                var isFreeChargerBay = !string.IsNullOrEmpty(chargerBay.UsageCost) && chargerBay.UsageCost.ToLower().Contains("free");
                if (isFreeChargerBay)
                {
                    results.Chargers[ChargerConnectionEnum.Slow].FreeUsageCostCount += slowChargers;
                    results.Chargers[ChargerConnectionEnum.Fast].FreeUsageCostCount += fastChargers;
                    results.Chargers[ChargerConnectionEnum.RapidTesla].FreeUsageCostCount += teslaRapidChargers;
                    results.Chargers[ChargerConnectionEnum.RapidNonTesla].FreeUsageCostCount += nonTeslaRapidChargers;
                }

                // Charger bays share the lazily built regional list with vehicles and add all four
                // classes to a region for bays created up to the current quarter end.
                var yearlyRegion = results.RegionalData.FirstOrDefault(region => region.RegionId == chargerBay.PostalDistrict?.RegionId);
                if (yearlyRegion == null && chargerBay.PostalDistrict != null && chargerBay.PostalDistrict.Region != null)
                {
                    yearlyRegion = new RegionDTO
                    {
                        RegionId = chargerBay.PostalDistrict.RegionId.Value,
                        RegionName = chargerBay.PostalDistrict.Region.Name
                    };
                    results.RegionalData.Add(yearlyRegion);
                }

                if (yearlyRegion != null && chargerBay.DateCreated <= results.QuarterlySales[0].EndDate)
                {
                    yearlyRegion.Chargers = yearlyRegion.Chargers + nonTeslaRapidChargers + yearlyChargersTotals;
                }

                for (int index = 0; index < results.QuarterlySales.Count; index++)
                {
                    // Quarterly bay counts use DateCreated in the same non-overlapping windows as
                    // vehicle sales, and again only the first two quarters carry a regional split.
                    if (results.QuarterlySales[index].StartDate <= chargerBay.DateCreated
                            && chargerBay.DateCreated <= results.QuarterlySales[index].EndDate)
                    {
                        results.QuarterlySales[index].ChargingBays = results.QuarterlySales[index].ChargingBays + yearlyChargersTotals + nonTeslaRapidChargers;

                        if (index == 0 || index == 1)
                        {
                            var quarterlyRegion = results.QuarterlySales[index].RegionalData.FirstOrDefault(record => record.RegionId == chargerBay.PostalDistrict?.RegionId);
                            if (quarterlyRegion != null)
                            {
                                quarterlyRegion.Chargers = quarterlyRegion.Chargers + yearlyChargersTotals + nonTeslaRapidChargers;
                            }
                        }
                    }
                }

                // Yearly charger totals are keyed by the year the bay was created;
                // CalculateChargersYearlyTotals ignores years outside the initialised range.
                results.Chargers[ChargerConnectionEnum.Slow] = this.CalculateChargersYearlyTotals(results.Chargers[ChargerConnectionEnum.Slow], slowChargers, chargerBay, isFreeChargerBay, isUnknownChargerBay);
                results.Chargers[ChargerConnectionEnum.Fast] = this.CalculateChargersYearlyTotals(results.Chargers[ChargerConnectionEnum.Fast], fastChargers, chargerBay, isFreeChargerBay, isUnknownChargerBay);
                results.Chargers[ChargerConnectionEnum.RapidNonTesla] = this.CalculateChargersYearlyTotals(results.Chargers[ChargerConnectionEnum.RapidNonTesla], nonTeslaRapidChargers, chargerBay, isFreeChargerBay, isUnknownChargerBay);
                results.Chargers[ChargerConnectionEnum.RapidTesla] = this.CalculateChargersYearlyTotals(results.Chargers[ChargerConnectionEnum.RapidTesla], teslaRapidChargers, chargerBay, isFreeChargerBay, isUnknownChargerBay);
            }

            // Calculate growth number
            results.QuarterlySales[0].SalesGrowth = base.Growth(results.QuarterlySales[0].Sales, results.QuarterlySales[1].Sales) * 100;
            // Sales and bay growth compare the current quarter with the previous one through
            // base.Growth, scaled to a percentage.
            results.QuarterlySales[0].ChargingBaysGrowth = base.Growth(results.QuarterlySales[0].ChargingBays, results.QuarterlySales[1].ChargingBays) * 100;

            foreach (var region in results.RegionalData)
            {
                // Every region in the overall list must also be in the regions argument, because
                // First throws when the prefilled quarter lists lack it; each region's growth
                // compares the current quarter with the previous one.
                var current = results.QuarterlySales[0].RegionalData.First(record => record.RegionId == region.RegionId);
                var previous = results.QuarterlySales[1].RegionalData.First(record => record.RegionId == region.RegionId);

                region.EVRegistrationsGrowth = base.Growth(current.EVRegistrations, previous.EVRegistrations) * 100;
                region.ChargersGrowth = base.Growth(current.Chargers, previous.Chargers) * 100;
            }

            // Only the last two years get ownership shares: company and private EV counts as
            // percentages of all private or fleet cars registered up to that year, so 300 company
            // EVs among 10,000 cars give 3.
            var electricVehiclesOwnershipPreviousYear = results.YearlyElectricVehiclesOwnership[results.YearlyElectricVehiclesOwnership.Count - 2];
            var allCarsPreviousYear = vehicles.PrivateOrFleet.Count(record => record.RegisterDate.Year <= currentQuarterYear - 1);
            electricVehiclesOwnershipPreviousYear.ElectricVehiclesCompanyOwnershipGrowth = base.Divide(electricVehiclesOwnershipPreviousYear.CompanyVehiclesCount, allCarsPreviousYear) * 100;
            electricVehiclesOwnershipPreviousYear.ElectricVehiclesPrivateOwnershipGrowth = base.Divide(electricVehiclesOwnershipPreviousYear.PrivateVehiclesCount, allCarsPreviousYear) * 100;

            var electricVehiclesOwnershipCurrentYear = results.YearlyElectricVehiclesOwnership[results.YearlyElectricVehiclesOwnership.Count - 1];
            var allCars = vehicles.PrivateOrFleet.Count(record => record.RegisterDate.Year <= currentQuarterYear);
            electricVehiclesOwnershipCurrentYear.ElectricVehiclesCompanyOwnershipGrowth = base.Divide(electricVehiclesOwnershipCurrentYear.CompanyVehiclesCount, allCars) * 100;
            electricVehiclesOwnershipCurrentYear.ElectricVehiclesPrivateOwnershipGrowth = base.Divide(electricVehiclesOwnershipCurrentYear.PrivateVehiclesCount, allCars) * 100;

            // Per-year averages come from the cumulative sums and the matching counts gathered
            // above.
            for (var index = 0; index < results.YearlyChargingCapabilities.Count; index++)
            {
                results.YearlyChargingCapabilities[index].AverageCapabilityAC =
                    base.Divide(results.YearlyChargingCapabilities[index].SumCapabilityAC, results.YearlyChargingCapabilities[index].ACRelevantVehiclesCount);
                results.YearlyChargingCapabilities[index].AverageCapabilityDC =
                    base.Divide(results.YearlyChargingCapabilities[index].SumCapabilityDC, results.YearlyChargingCapabilities[index].DCRelevantVehiclesCount);
            }

            // Tesla and non-Tesla rapid chargers share one free percentage computed from their
            // pooled free and total counts, while slow and fast each get their own.
            results.Chargers[ChargerConnectionEnum.Slow].FreePercentage = this.CalculateChargergersFreePercentage(results.Chargers[ChargerConnectionEnum.Slow]);
            results.Chargers[ChargerConnectionEnum.Fast].FreePercentage = this.CalculateChargergersFreePercentage(results.Chargers[ChargerConnectionEnum.Fast]);
            results.Chargers[ChargerConnectionEnum.RapidTesla].FreePercentage =
                results.Chargers[ChargerConnectionEnum.RapidNonTesla].FreePercentage = this.CalculateChargergersFreePercentage(
                                                                                            results.Chargers[ChargerConnectionEnum.RapidNonTesla],
                                                                                            results.Chargers[ChargerConnectionEnum.RapidTesla]);

            return results;
        }

        /// <summary>
        /// Find out the start date, end date and index of the quarter preceding the given one
        /// </summary>
        /// <param name="currentQuarter">Quarter object</param>
        /// <returns>Returns start date, end date and index</returns>
        private QuarterDTO CalculatePreviousQuarter(QuarterDTO currentQuarter)
        {
            // Moving the end date back three months can land before the month's last day, so the
            // end is rebuilt as that month's last day. The index wraps from 1 to 4, and the start
            // is simply moved back three months, which stays on the first of a month.
            var dateBefore = currentQuarter.EndDate.AddMonths(-3);
            return new QuarterDTO
            {
                Index = currentQuarter.Index - 1 > 0 ? currentQuarter.Index - 1 : CalculationsService.numberOfQuartersStatistics - 3,
                StartDate = currentQuarter.StartDate.AddMonths(-3),
                EndDate = new DateTime(dateBefore.Year, dateBefore.Month, DateTime.DaysInMonth(dateBefore.Year, dateBefore.Month))
            };
        }

        /// <summary>
        /// Creates a fresh RegionDTO per region with zeroed counters; each call returns new
        /// objects, so the two quarters never share counters.
        /// </summary>
        private List<RegionDTO> InitializeRegionalData(List<Region> regions)
        {
            var regionalData = new List<RegionDTO>();
            foreach (var region in regions)
            {
                regionalData.Add(new RegionDTO
                {
                    RegionId = region.Id,
                    RegionName = region.Name
                });
            }

            return regionalData;
        }

        /// <summary>
        /// Accepts the three operational titles and "Unknown" by exact string comparison; any other
        /// title excludes the connection from every power class.
        /// </summary>
        private static bool HasValidConnectionStatusTitle(ChargerConnection chargerConnection) =>
            (chargerConnection.ConnectionStatusTitle == "Operational"
                || chargerConnection.ConnectionStatusTitle == "Partly Operational (Mixed)"
                || chargerConnection.ConnectionStatusTitle == "Currently Available (Automated Status)")
                    || chargerConnection.ConnectionStatusTitle == "Unknown";

        /// <summary>
        /// Grouping by Id and then summing the group sums gives the same total as summing Quantity
        /// over every matching connection, and a null Quantity adds nothing.
        /// </summary>
        private int CalculateSlowChargers(ChargersApi chargerBay) =>
            chargerBay.ChargerConnections
                .Where(record => this.SlowChargers(record))
                    .ToList().GroupBy(record => record.Id,
                        (id, records) =>
                        {
                            return records.Sum(item => item.Quantity);
                        })
                        .Sum(record => record.Value);

        private int CalculateFastChargers(ChargersApi chargerBay) =>
            chargerBay.ChargerConnections
                .Where(record => this.FastChargers(record))
                    .ToList().GroupBy(record => record.Id,
                        (id, records) =>
                        {
                            return records.Sum(item => item.Quantity);
                        })
                        .Sum(record => record.Value);
        private int CalculateTeslaRapidChargers(ChargersApi chargerBay) =>
           chargerBay.ChargerConnections
               .Where(record => this.TeslaRapidChargers(record))
                   .ToList().GroupBy(record => record.Id,
                       (id, records) =>
                       {
                           return records.Sum(item => item.Quantity);
                       })
                       .Sum(record => record.Value);

        /// <summary>
        /// Takes the single largest Quantity among the matching connections rather than a sum. Each
        /// ChargerUuId group becomes a dictionary from Id to the whole group, and Max runs over
        /// those groups; ToDictionary throws if two matching connections in one group share an Id,
        /// and with no match the null maximum becomes 0.
        /// </summary>
        private int CalculateNonTeslaRapidChargers(ChargersApi chargerBay) =>
            chargerBay.ChargerConnections
                .Where(record => this.NonTeslaRapidChargers(record))
                    .ToList().GroupBy(record => record.ChargerUuId,
                        (uuId, records) =>
                        {
                            return records.ToDictionary(item => item.Id, item => records.ToList());
                        }).SelectMany(record => record.Values)
                            .Max(record => record.Max(item => item.Quantity)) ?? 0;

        /// <summary>
        /// Averages battery size over vehicles registered in or before the quarter's end year and
        /// compares it with the same average one year earlier, so 66 against 60 gives (1.1 − 1) ×
        /// 100 = 10. The earlier cut-off reads currentQuarter.Year, while the current one reads the
        /// year of EndDate.
        /// </summary>
        public BatterySizeDTO CalculateBatterySizeAverage(VehiclesDTO vehicles, QuarterDTO currentQuarter)
        {
            var result = new BatterySizeDTO();
            var records = vehicles.All.Where(record => record.BatterySize.HasValue && record.RegisterDate.Year <= currentQuarter.EndDate.Year).ToList();

            var sum = records.Sum(record => record.BatterySize.Value);

            result.AverageSize = base.Divide(sum, records.Count);

            // Calculate growth
            var previousYearRecords = vehicles.All.Where(record => record.BatterySize.HasValue && record.RegisterDate.Year <= currentQuarter.Year - 1).ToList();

            var sumPreviousYear = previousYearRecords.Sum(record => record.BatterySize.Value);

            var previousYearAverage = base.Divide(sumPreviousYear, previousYearRecords.Count);

            result.Growth = (base.Divide(result.AverageSize, previousYearAverage) - 1) * 100;
            return result;
        }

        /// <summary>
        /// Dictionary.Add throws if the year is already present, so each year is initialised once
        /// per charger type; the same instance is returned.
        /// </summary>
        private ChargerDTO InitializeChargersTotalsData(ChargerDTO chargers, int year)
        {
            chargers.YearlyTotals.Add(year, 0);
            chargers.YearlyFreeTotals.Add(year, 0);
            chargers.YearlyUnknownTotals.Add(year, 0);
            chargers.YearlyChargedTotals.Add(year, 0);

            return chargers;
        }

        /// <summary>
        /// With a second ChargerDTO the free and total counts are pooled before dividing, so 10
        /// free of 40 plus 5 free of 60 gives 15 of 100, which is 15%.
        /// </summary>
        private decimal CalculateChargergersFreePercentage(ChargerDTO chargers, ChargerDTO combinedChargers = null)
        {
            var totalFreeCount = chargers.FreeUsageCostCount;
            var totalCount = chargers.Total;
            if (combinedChargers != null)
            {
                totalFreeCount += combinedChargers.FreeUsageCostCount;
                totalCount += combinedChargers.Total;
            }
            return base.Divide(totalFreeCount, totalCount) * 100;
        }

        /// <summary>
        /// Mutates and returns the ChargerDTO passed in; the yearly total always grows for a known
        /// year, and the charged total grows only when the bay is neither free nor unknown.
        /// </summary>
        private ChargerDTO CalculateChargersYearlyTotals(ChargerDTO chargers, int calculatedChargersCount, ChargersApi chargerBay, bool isFreeChargerBay, bool isUnknownChargerBay)
        {
            if (chargers.YearlyTotals.ContainsKey(chargerBay.DateCreated.Year))
            {
                chargers.YearlyTotals[chargerBay.DateCreated.Year] += calculatedChargersCount;
                if (isFreeChargerBay)
                {
                    chargers.YearlyFreeTotals[chargerBay.DateCreated.Year] += calculatedChargersCount;
                }
                if (isUnknownChargerBay)
                {
                    chargers.YearlyUnknownTotals[chargerBay.DateCreated.Year] += calculatedChargersCount;
                }
                if (!isFreeChargerBay && !isUnknownChargerBay)
                {
                    chargers.YearlyChargedTotals[chargerBay.DateCreated.Year] += calculatedChargersCount;
                }
            }

            return chargers;
        }

        /// <summary>
        /// quarters must not be empty, because the latest quarter is read without a null check, and
        /// daily sessions divide its sessions per charger by 365 over 4. Each year's average is its
        /// summed sessions over its highest QuarterIndex, so 100 and 120 in quarters 1 and 2 give
        /// 110, and a year with no rows averages 0 over 1. Each growth figure is one year's average
        /// over the previous year's, minus one, as a percentage.
        /// </summary>
        public ChargersUsageDTO CalculateChargerUsageSessions(List<QuarterlySessionsPerCharger> quarters)
        {
            var result = new ChargersUsageDTO();
            var currentQuarter = quarters.OrderByDescending(record => record.QuarterYear)
                                        .ThenByDescending(record => record.QuarterIndex)
                                        .FirstOrDefault();
            result.CurrentYear = currentQuarter.QuarterYear;
            result.ChargerUsageSessionsPerDay = base.Divide(currentQuarter.SessionsPerCharger, base.Divide(365, 4));

            var currentYerQuarters = quarters.Where(record => record.QuarterYear == currentQuarter.QuarterYear)
                                            .OrderByDescending(record => record.QuarterIndex);
            var previousYerQuarters = quarters.Where(record => record.QuarterYear == currentQuarter.QuarterYear - 1)
                                            .OrderByDescending(record => record.QuarterIndex);
            var previousYearMinusOneQuarters = quarters.Where(record => record.QuarterYear == currentQuarter.QuarterYear - 2)
                                            .OrderByDescending(record => record.QuarterIndex);

            var current = currentYerQuarters.Sum(record => record.SessionsPerCharger);
            var previousYear = previousYerQuarters.Sum(record => record.SessionsPerCharger);
            var previousYearMinusOne = previousYearMinusOneQuarters.Sum(record => record.SessionsPerCharger);

            var currentYearAverage = base.Divide(current, currentYerQuarters.FirstOrDefault()?.QuarterIndex ?? 1);
            var previousYearAverage = base.Divide(previousYear, previousYerQuarters.FirstOrDefault()?.QuarterIndex ?? 1);
            var previousYearMinusOneAverage = base.Divide(previousYearMinusOne, previousYearMinusOneQuarters.FirstOrDefault()?.QuarterIndex ?? 1);

            result.ChargerUsageSessionsGrowthInCurrentYear = (base.Divide(currentYearAverage, previousYearAverage) - 1) * 100;
            result.ChargerUsageSessionsGrowthInPreviousYear = (base.Divide(previousYearAverage, previousYearMinusOneAverage) - 1) * 100;

            result.QuarterlySessionsPerCharger = quarters;

            return result;
        }

        /// <summary>
        /// Weights each dwelling type by its parking coefficient per district, nationally for every
        /// district and locally only for districts in the drive-time list. Records without
        /// DistrictId are skipped, and a repeated DistrictId makes Dictionary.Add throw. Each
        /// market's value is the weighted total over all properties: 100 detached at 0.9 plus 50
        /// terraced at 0.4 over 150 properties gives 110 / 150 ≈ 0.73.
        /// </summary>
        private MarketScore CalculateParkingScore(List<SocioHousehold> households, SocioHouseholdsParking parkingCoeficients, List<int> driveTimeDestricts)
        {
            var nationalTotalScore = new Dictionary<int, decimal>();
            var driveTimeDestrictsTotalScore = new Dictionary<int, decimal>();
            var nationalTotalHouseholdsInDistricts = default(decimal);
            var driveTimeDestrictsTotalHouseholdsInDistricts = default(decimal);

            foreach (var segmentRecord in households)
            {
                if (segmentRecord.DistrictId.HasValue)
                {
                    nationalTotalScore.Add(segmentRecord.DistrictId.Value,
                        segmentRecord.Detached * parkingCoeficients.Detached
                        + segmentRecord.SemiDetached * parkingCoeficients.SemiDetached
                        + segmentRecord.Terraced * parkingCoeficients.Terraced
                        + segmentRecord.FlatPurposeBuilt * parkingCoeficients.FlatPurposeBuilt
                        + segmentRecord.FlatConversion * parkingCoeficients.FlatConversion
                        + segmentRecord.FlatWithinCommercialBuilding * parkingCoeficients.FlatWithinCommercialBuilding
                        + segmentRecord.CaravanOrTemporary * parkingCoeficients.CaravanOrTemporary);

                    if (driveTimeDestricts.Contains(segmentRecord.DistrictId.Value))
                    {
                        driveTimeDestrictsTotalScore.Add(segmentRecord.DistrictId.Value,
                            segmentRecord.Detached * parkingCoeficients.Detached
                            + segmentRecord.SemiDetached * parkingCoeficients.SemiDetached
                            + segmentRecord.Terraced * parkingCoeficients.Terraced
                            + segmentRecord.FlatPurposeBuilt * parkingCoeficients.FlatPurposeBuilt
                            + segmentRecord.FlatConversion * parkingCoeficients.FlatConversion
                            + segmentRecord.FlatWithinCommercialBuilding * parkingCoeficients.FlatWithinCommercialBuilding
                            + segmentRecord.CaravanOrTemporary * parkingCoeficients.CaravanOrTemporary);
                        driveTimeDestrictsTotalHouseholdsInDistricts += segmentRecord.AllProperties;
                    }

                    nationalTotalHouseholdsInDistricts += segmentRecord.AllProperties;
                }
            }

            var result = new MarketScore
            {
                InNationalMarket = base.Divide(nationalTotalScore.Sum(item => item.Value), nationalTotalHouseholdsInDistricts),
                InLocalMarket = base.Divide(driveTimeDestrictsTotalScore.Sum(item => item.Value), driveTimeDestrictsTotalHouseholdsInDistricts)
            };

            result.Score = base.Divide(result.InLocalMarket, result.InNationalMarket);

            return result;
        }

        /// <summary>
        /// Slow class is strictly between 0 and 7 kW; a 7 kW connection already counts as fast.
        /// </summary>
        private Func<ChargerConnection, bool> SlowChargers = (chargerConnection) =>
        {
            const int slowChargersLevel = 7;
            return HasValidConnectionStatusTitle(chargerConnection) && chargerConnection.ConnectionPowerkW > 0 && chargerConnection.ConnectionPowerkW < slowChargersLevel;
        };

        /// <summary>
        /// Fast class is 7 to 22 kW inclusive.
        /// </summary>
        private Func<ChargerConnection, bool> FastChargers = (chargerConnection) =>
        {
            const int fastChargersMinLevel = 7;
            const int fastChargersMaxLevel = 22;
            return HasValidConnectionStatusTitle(chargerConnection) && chargerConnection.ConnectionPowerkW >= fastChargersMinLevel && chargerConnection.ConnectionPowerkW <= fastChargersMaxLevel;
        };

        /// <summary>
        /// Tesla-rapid class is any power of 120 kW or more; the check looks only at power and
        /// status, not at the make.
        /// </summary>
        private Func<ChargerConnection, bool> TeslaRapidChargers = (chargerConnection) =>
        {
            const int teslaRapidChargersLevel = 120;
            return HasValidConnectionStatusTitle(chargerConnection) && chargerConnection.ConnectionPowerkW >= teslaRapidChargersLevel;
        };

        /// <summary>
        /// Non-Tesla rapid class lies strictly between 22 and 120 kW, so the four classes split
        /// positive power with no overlap and no gap.
        /// </summary>
        private Func<ChargerConnection, bool> NonTeslaRapidChargers = (chargerConnection) =>
        {
            const int fastChargersMaxLevel = 22;
            const int nonTeslaRepidChargersMaxLevel = 120;
            return HasValidConnectionStatusTitle(chargerConnection) && chargerConnection.ConnectionPowerkW > fastChargersMaxLevel && chargerConnection.ConnectionPowerkW < nonTeslaRepidChargersMaxLevel;
        };
    }
}
