/*
 * Unit tests for the site-report scores of CalculationsService, checked against hand-worked
 * numbers. They cover EV density, network reliance, market growth and its index, weighted sums,
 * charger density and speed, the socio-economic score, projected bay requirements and popular EV
 * shares. Most scores divide a local ratio by the national one, and each zero case tested here
 * yields a score of 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxteLix.Web.Data;
using MivoRix.Web.BusinessLogic.Calculations;
using Xunit;

namespace MivoRix.Web.BusinessLogic.Tests
{
    public class CalculationsServiceReportRulesTests
    {
        private readonly CalculationsService _service = new CalculationsService();

        [Fact]
        public void Pev_density_and_network_reliance_compare_the_local_share_with_the_national_one()
        {
            // Local 50 / 1000 = 0.05 and national 200 / 10000 = 0.02, so the score is 0.05 / 0.02
            // = 2.5.
            var density = _service.CalculatePEVDensityScore(50, 1000, 200, 10000);
            Assert.Equal(0.05m, density.LocalEVPenetration);
            Assert.Equal(0.02m, density.NationalEVPenetration);
            Assert.Equal(2.5m, density.Score);
            // A national total of 0 gives a score of 0.
            Assert.Equal(0m, _service.CalculatePEVDensityScore(50, 1000, 200, 0).Score);

            // A pure-electric share of 30 / 60 = 0.5 locally against 100 / 400 = 0.25 nationally
            // gives 2.
            var reliance = _service.CalculateNetworkRelianceScore(30, 60, 100, 400);
            Assert.Equal(0.5m, reliance.PureElectricShareLocalMarket);
            Assert.Equal(2m, reliance.Score);
        }

        [Fact]
        public void Market_growth_compares_the_average_yearly_growth_of_private_evs_over_three_years()
        {
            var year = DateTime.Today.Year;
            // Private EVs in district 1 reach 10, 20, 30 and 60 by the ends of the four past
            // years, and district 2 brings the national totals to 20, 30, 45 and 90. The 50
            // company EVs (ownership 1) do not enter these totals, and neither do the 50
            // current-year EVs.
            var vehicles = new VehiclesDTO(
                Make.Vehicles(10, new DateTime(year - 4, 6, 1), district: 1)
                .Concat(Make.Vehicles(10, new DateTime(year - 3, 6, 1), district: 1))
                .Concat(Make.Vehicles(10, new DateTime(year - 2, 6, 1), district: 1))
                .Concat(Make.Vehicles(30, new DateTime(year - 1, 6, 1), district: 1))
                .Concat(Make.Vehicles(10, new DateTime(year - 4, 6, 1), district: 2))
                .Concat(Make.Vehicles(5, new DateTime(year - 2, 6, 1), district: 2))
                .Concat(Make.Vehicles(15, new DateTime(year - 1, 6, 1), district: 2))
                .Concat(Make.Vehicles(50, new DateTime(year - 1, 6, 1), district: 1, ownership: 1))
                .Concat(Make.Vehicles(50, new DateTime(year, 1, 1), district: 1))
                .ToList());

            var growth = _service.CalculateMarketGrowthScore(vehicles, new List<int> { 1 });
            // Local yearly growth of 1, 0.5 and 1 averages 2.5 / 3. National growth of 0.5, 0.5
            // and 1 averages 2 / 3. The score is their ratio, 1.25.
            Assert.Equal(2.5m / 3, growth.AverageLocalMarketGrowth, 10);
            Assert.Equal(2m / 3, growth.AverageNationalMarketGrowth, 10);
            Assert.Equal(1.25m, growth.Score, 10);
            // A district whose first EVs came two years ago: growth from none, then none.
            Assert.Equal(1m / 3, _service.CalculateMarketGrowthScore(new VehiclesDTO(Make.Vehicles(10, new DateTime(year - 2, 6, 1), district: 3).ToList()), new List<int> { 3 }).AverageLocalMarketGrowth, 10);

            // The index rebases each running total to 100 in the first year: local 10 becomes 100
            // and 60 becomes 600, national 20 becomes 100 and 90 becomes 450.
            var index = _service.CalculateMarketGrowthIndex(vehicles, new List<int> { 1 });
            Assert.Equal(new[] { year - 4, year - 3, year - 2, year - 1 }, index.Select(record => record.Year));
            Assert.Equal(new[] { 100m, 200m, 300m, 600m }, index.Select(record => record.InLocalMarket));
            Assert.Equal(new[] { 100m, 150m, 225m, 450m }, index.Select(record => record.InNationalMarket));
        }

        [Fact]
        public void Weighted_scores_add_each_score_times_its_weight_and_count_a_missing_weight_as_zero()
        {
            var weights = new Dictionary<string, decimal>
            {
                { "Pev Density Score", 0.4m }, { "Market Growth Score", 0.3m }, { "Network Reliance Score", 0.3m },
                { "Charger Density Score", 0.5m },
                { "EV Market Score", 0.35m }, { "Local Charging Score", 0.25m }, { "Socio-economic Score", 0.25m }, { "Asset type score", 0.15m }
            };

            // 0.4 × 2 + 0.3 × 1 + 0.3 × 0.5 = 1.25.
            Assert.Equal(1.25m, _service.CalculateEVMarketScore(weights, 2m, 1m, 0.5m));
            // 0.5 × 2 = 1. The second score, 7, has no weight in the dictionary and adds nothing.
            Assert.Equal(1m, _service.CalculateLocalChargingNetworkScore(weights, 2m, 7m));
            // 0.35 × 1 + 0.25 × 2 + 0.25 × 1 + 0.15 × 2 = 1.4.
            Assert.Equal(1.4m, _service.CalculateIxteLixScore(weights, 1m, 2m, 1m, 2m));
        }

        [Fact]
        public void Charger_density_and_charging_speed_score_better_supply_lower()
        {
            // Local 10 to 100 is twice national 50 to 1000, and the score is the inverse, 0.5.
            Assert.Equal(0.5m, _service.CalculateChargerDensityScore(10, 100, 50, 1000));

            // Averages are 100 / 10 = 10 locally and 1000 / 50 = 20 nationally. Score is 20 / 10 =
            // 2, and AverageScore is (10 − 20) / 20 = −0.5.
            var speed = _service.CalculateChargingSpeedScore(100m, 10, 1000m, 50);
            Assert.Equal(2m, speed.Score);
            Assert.Equal(-0.5m, speed.AverageScore);
            // No chargers in the local market.
            Assert.Equal(0m, _service.CalculateChargerDensityScore(0, 100, 50, 1000));
            // With no local chargers, the speed score is 0.
            Assert.Equal(0m, _service.CalculateChargingSpeedScore(0m, 0, 1000m, 50).Score);
            Assert.Equal(20m, _service.CalculateChargingSpeedAverage(1000m, 50));
            // 5 / 2 = 2.5 nationally, and 2 / 3 rounded to two decimals gives 0.67 locally.
            Assert.Equal(new[] { 2.5m, 0.67m }, new[] { _service.CalculateNumberOfRegisteredVehiclesPerCharger(5, 2, 2, 3) }.SelectMany(index => new[] { index.InNationalMarket, index.InLocalMarket }));
        }

        [Fact]
        public void Socio_economic_score_weighs_car_ownership_driving_income_qualification_and_parking()
        {
            var weights = new[] { "Car Ownership Score", "Drive to Work Score", "Income Score", "Qualification Score", "Parking Score" }.ToDictionary(name => name, name => 0.2m);
            // Each sub-score is a local ratio over the national one. Cars per household are 300 /
            // 200 against 1000 / 1000, giving 1.5.
            var carNumbers = Make.Dto<CarNumbersDTO>(new { TotalNational = 1000, TotalInSegment60Min = 300 });
            var socioNumbers = Make.Dto<SocioNumbersDTO>(new
            {
                HouseholdsInNationalMarket = 1000, HouseholdsInLocalMarket = 200,
                PeopleInNationalMarket = 1000, PeopleInLocalMarket = 100, PeopleDrivingInNationalMarket = 200, PeopleDrivingInLocalMarket = 50,
                IncomeAfterHousingInNationalMarket = 50000m, QualificationsPeople16PlusInNationalMarketWithIncomeStatistics = 100,
                IncomeAfterHousingInLocalMarket = 12000m, QualificationsPeople16PlusInLocalMarketWithIncomeStatistics = 20,
                QualificationsPeopleLevel4InNationalMarket = 100, QualificationsPeople16PlusInNationalMarket = 400,
                QualificationsPeopleLevel4InLocalMarket = 30, QualificationsPeople16PlusInLocalMarket = 60
            });
            var households = new List<SocioHousehold>
            {
                new SocioHousehold { DistrictId = 1, Detached = 10, AllProperties = 10 },
                new SocioHousehold { DistrictId = 2, Terraced = 10, AllProperties = 10 },
                new SocioHousehold { DistrictId = null, Detached = 1000, AllProperties = 1000 }
            };
            var parking = new SocioHouseholdsParking { Detached = 0.9m, Terraced = 0.4m };
            // SegmentMinuteId 4 puts district 1 in the 60-minute segment, which makes district 1
            // the local market for parking.
            var districts = new DriveTimeDistrictsDTO(new List<SiteDriveTimeDistrict> { new SiteDriveTimeDistrict { SegmentMinuteId = 4, DistrictId = 1 } });

            var score = _service.CalculateSocioEconomicScore(weights, carNumbers, socioNumbers, households, parking, districts);

            // Drive to work is 50 / 100 against 200 / 1000. Income is 12000 / 20 against 50000 /
            // 100. Qualification is 30 / 60 against 100 / 400.
            Assert.Equal(1.5m, score.CarOwnership.Score);
            Assert.Equal(2.5m, score.DriveToWork.Score);
            Assert.Equal(1.2m, score.Income.Score);
            Assert.Equal(2m, score.Qualification.Score);
            // The row with a null DistrictId is left out: national parking is (10 × 0.9 + 10 ×
            // 0.4) / 20 = 0.65, and district 1 alone gives 0.9 locally.
            Assert.Equal(0.65m, score.HouseholdsWithDedicatedParkingSpace.InNationalMarket);
            Assert.Equal(0.9m, score.HouseholdsWithDedicatedParkingSpace.InLocalMarket);
            // The total is each weight times its score, with the parking score taken as 0.9 /
            // 0.65.
            Assert.Equal(0.2m * (1.5m + 2.5m + 1.2m + 2m + 0.9m / 0.65m), score.Score, 10);
            // Local households come from SocioNumbersDTO, not from the household rows.
            Assert.Equal(200, score.HourseholdsInLocalMarket);
        }

        [Fact]
        public void Projected_requirements_scale_the_national_penetration_by_the_score_and_the_occupied_spaces()
        {
            var projections = new List<EVMarketProjection> { new EVMarketProjection { Year = 2027, TotalEVsRegistered = 10, TotalCarsRegistered = 100 } };

            var requirements = _service.CalculateProjectedRequirements(1.2m, 100, 0.5m, projections, new List<int> { 2027, 2030 });

            // 10 / 100 × 1.2 = 0.12 for 2027.
            Assert.Equal(0.12m, requirements[0].LocalEVPenetration);
            Assert.Equal(8, requirements[0].EVChargingBaysRequired);
            // 2030 has no projection row, yet it still gets an entry, with 0 bays required.
            Assert.Equal(2030, requirements[1].Year);
            Assert.Equal(0, requirements[1].EVChargingBaysRequired);
        }

        [Fact]
        public void Most_popular_evs_give_each_brands_share_locally_nationally_and_by_market()
        {
            var end = new DateTime(2026, 12, 31);
            var vehicles = new VehiclesDTO(
                Make.Vehicles(3, end.AddYears(-1), district: 1)
                .Concat(Make.Vehicles(1, end.AddYears(-1), district: 2))
                .Concat(Make.Vehicles(4, end.AddYears(-1), district: 2, ownership: 1))
                .Concat(Make.Vehicles(4, end.AddYears(-1), district: 1, brand: 2))
                .Concat(Make.Vehicles(2, end.AddDays(1), district: 1))
                .ToList());
            var brands = new List<PopularBrandDTO> { Make.Dto<PopularBrandDTO>(new { BrandId = 1, ManufacturerId = 1, Brand = "Leaf", Manufacturer = "Nissan", NumberOfVehicles = 8 }) };

            var local = _service.CalculateMostPopularEVs(vehicles, brands, new List<int> { 1 }, 10, 40, 250, 1000).Single();
            Assert.Equal(20m, local.InNationalMarket);
            Assert.Equal(60m, local.InLocalMarket);

            // Only EVs up to the end date count. Brand 1 has 3 + 1 of the 8 private EVs, which is
            // 50%, and all 4 company EVs, 100% of the fleet. The 2 registered a day after the end
            // date are excluded.
            var national = _service.CalculateMostPopularEVs(vehicles, brands, end).Single();
            Assert.Equal(4, national.PrivateMarketTotal);
            Assert.Equal(50m, national.PrivateMarketShare);
            Assert.Equal(100m, national.FleetMarketShare);
            // Without an end date, the 2 later EVs count too: 4 + 2 = 6.
            Assert.Equal(6, _service.CalculateMostPopularEVs(vehicles, brands).Single().PrivateMarketTotal);
        }
    }
}
