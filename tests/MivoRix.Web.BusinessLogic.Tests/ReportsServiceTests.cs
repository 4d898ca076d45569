/*
 * Checks the report built for the seeded site against figures worked out from the seed, along with
 * the service's fixed texts. NewReportsService wires the service with a calculations service, a
 * repository on the fixture's database, an empty AutoMapper configuration and a news feed service.
 * The asset-type and PDF test classes build their services through it. A second test copies site 1
 * without its segment-1 drive-time districts to check the empty case.
 */
using System;
using System.Linq;
using AutoMapper;
using MivoRix.Web.BusinessLogic.Calculations;
using MivoRix.Web.BusinessLogic.Services;
using MivoRix.Web.BusinessLogic.Services.NewsFeed;
using Xunit;

namespace MivoRix.Web.BusinessLogic.Tests
{
    public class ReportsServiceTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture _database;
        private readonly ReportsService _service;

        public ReportsServiceTests(DatabaseFixture database)
        {
            _database = database;
            _service = NewReportsService(database);
        }

        public static ReportsService NewReportsService(DatabaseFixture database)
        {
            // The mapper configuration declares no maps.
            return new ReportsService(new CalculationsService(), database.NewRepository(), new MapperConfiguration(cfg => { }).CreateMapper(), new NewsFeedService());
        }

        [Fact]
        public void BuildReport_rates_the_sample_site_from_the_seed()
        {
            var report = _service.BuildReport(1);

            Assert.Equal("Slough Retail Park, Bath Road, Slough", report.ReportFor);
            Assert.Equal("Acme Retail Fund", report.Client);
            Assert.Equal("1001", report.ProjectRef);

            // Private EVs of the districts plus the fleet shared out by the segment's share of the cars (72,000 and 157,000 of 172,000).
            Assert.Equal(new int?[] { 1619, 1959, 2785, 3514 }, new[] { report.PluginEVDrivetime15Min, report.PluginEVDrivetime30Min, report.PluginEVDrivetime45Min, report.PluginEVDrivetime60Min });
            Assert.Equal(new[] { 703m, 2108m, 703m }, report.EVsByEnergySourceInLocalMarket.Data.Select(index => index.InLocalMarket));
            Assert.Equal("PEV Local Market Density", report.PEVLocalMarketDensity.Name);
            Assert.Contains("3,514 plug-in EVs", report.PEVLocalMarketDensity.Text);
            // Both shares in the text are rounded to two decimals.
            Assert.Contains("2.24% of local cars against 2.33% nationally", report.PEVLocalMarketDensity.Text);

            // Valid bays within 15 minutes: 2 slow, 6 fast, 12 rapid; 42 in the country.
            Assert.Equal(new[] { 2m, 6m, 12m, 20m }, new[] { report.NetworkSpeedSlow.Value, report.NetworkSpeedFast.Value, report.NetworkSpeedRapid.Value, report.NetworkLocalChargersTotal.Value });
            var distribution = report.NetworkSpeedDistribution.Data;
            // The local shares follow the bay counts above: 2, 6 and 12 of 20 are 10, 30 and 60
            // percent.
            Assert.Equal(new[] { 14m, 19m, 67m, 10m, 30m, 60m }, new[] { distribution.SlowChargersShareNational, distribution.FastChargersShareNational, distribution.RapidChargersShareNational, distribution.SlowChargersShareLocal, distribution.FastChargersShareLocal, distribution.RapidChargersShareLocal });
            Assert.Equal(new[] { 95.24m, 80.95m }, new[] { report.NumberOfRegisteredVehiclesPerCharger.Data.InNationalMarket, report.NumberOfRegisteredVehiclesPerCharger.Data.InLocalMarket });

            Assert.Equal(225000, report.NumberOfPeople);
            Assert.Equal(80280, report.NumberOfHouseholds);
            Assert.Equal(502.67m, Math.Round(report.AverageNetIncomeAfterHousingCosts.Data.InLocalMarket, 2));

            // Every score with a range carries its category and its text.
            foreach (var score in new[] { report.IxteLixSiteStrenghtIndicator, report.LocalEVPenetration, report.LocalEVChargingInfrastructure, report.ExpectedEVAdoptionRate,
                                          report.PEVLocalMarketDensity, report.LocalNetworkReliance, report.MarketGrowth, report.SupplyOfChargingInfrastructure,
                                          report.NetworkSpeed, report.CarOwnership, report.DriveToWork, report.ParkingDataScore, report.Wealth })
            {
                // The bands include their upper bound: 90 is Below Average, 95 and 110 are In
                // Line, and 110.5 is Above Average.
                Assert.Equal(score.Value <= 90 ? "Below Average" : score.Value <= 110 ? "In Line" : "Above Average", score.Category);
                // A leftover { means a text template still has an unfilled placeholder, and the
                // score's Name labels the failure.
                Assert.False(string.IsNullOrEmpty(score.Text) || score.Text.Contains("{"), score.Name);
            }
            Assert.Equal("In Line", report.DemandBasedOnAssetType.Category);
            Assert.Equal("A bulky goods retail park (retail) site draws the usual charging demand.", report.DemandBasedOnAssetType.Text);

            // Forecast for 2027, 2030 and 2035; the first year's bays are the recommendation.
            Assert.Equal(new[] { 2027, 2030, 2035 }, report.ForecastProjectedRequirements.Select(record => record.Year));
            var bays = report.ForecastProjectedRequirements.Select(record => record.EVChargingBaysRequired).ToList();
            // Bays must be positive and rise strictly from one forecast year to the next.
            Assert.True(bays[0] > 0 && bays[0] < bays[1] && bays[1] < bays[2]);
            // The recommendation text is the first forecast year's bays followed by "Bays".
            Assert.Equal($"{bays[0]} Bays", report.RecommendedNumberOfChargers);
            Assert.Equal(2027, report.ShortTermProjectionYear);
            Assert.Equal("The forecast of charging bays the site needs runs from 2027 to 2035.", report.Forecast);

            Assert.Equal(51.5105m, report.Map.Data.Lat);
            Assert.Equal(new[] { 4, 3, 6, 4, 3 }, report.Map.Data.Chargers.Select(charger => charger.NumberOfBays));
            Assert.Equal(new[] { 2, 4, 3, 4, 2 }, report.Map.Data.Chargers.Select(charger => charger.Type));
            Assert.Equal(new[] { "SL1", "SL2", "SL3", "SL4", "SL6" }, report.Map.Data.DistrictEVsConcentration.Select(district => district.District).OrderBy(name => name));
            // Each district on the map carries 400 EVs.
            Assert.All(report.Map.Data.DistrictEVsConcentration, district => Assert.Equal(400, district.NumberEVs));

            // The overview fills the fixed Overview template checked in the last test with the
            // site's name, asset type wording, address, parking spaces and bays.
            Assert.Equal("Slough Retail Park is a Bulky Goods retail park located in Bath Road, Slough. It has 400 parking spaces and 4 charging bays today.", report.Overview);
            Assert.Equal($"© IxteLix {DateTime.Now.Year}", report.CopyrightSignature);
            Assert.Equal("Alex Morgan", report.LeadingContactName);
        }

        [Fact]
        public void A_site_with_no_district_within_15_minutes_has_no_local_charging_network()
        {
            // Inserts a copy of site 1 under its own SiteId and name; RETURNING hands the new Id
            // back through Scalar.
            var id = _database.Scalar<int>("INSERT INTO \"Site\" (\"SiteId\", \"SiteName\", \"Address\", \"PostalCodeId\", \"DriveTime\", \"NumParkingSpaces\", \"ParkingOccupacy\", \"ChargingBays\", \"AssetId\", \"AssetTypeId\") " +
                                           "SELECT 1002, 'Slough Retail Park East', \"Address\", \"PostalCodeId\", 60, 400, 75, 4, 1, 4 FROM \"Site\" WHERE \"Id\" = 1 RETURNING \"Id\"");
            // Only segment ids above 1 are copied, which leaves segment 1 of the new site without
            // districts.
            _database.Execute($"INSERT INTO \"SiteDriveTimeDistrict\" (\"SiteId\", \"SegmentMinuteId\", \"DistrictId\") SELECT {id}, \"SegmentMinuteId\", \"DistrictId\" FROM \"SiteDriveTimeDistrict\" WHERE \"SiteId\" = 1 AND \"SegmentMinuteId\" > 1");

            var report = _service.BuildReport(id);

            // With no district in that segment, supply, network speed and local infrastructure
            // must all score 0.
            Assert.Equal(new[] { 0m, 0m, 0m }, new[] { report.SupplyOfChargingInfrastructure.Value, report.NetworkSpeed.Value, report.LocalEVChargingInfrastructure.Value });
        }

        [Fact]
        public void GetReportFixedContect_returns_the_fixed_texts()
        {
            var content = _service.GetReportFixedContect();
            Assert.Equal("© IxteLix", content.CopyrightSign);
            // BuildReport fills the template's placeholders, as the Overview asserted above shows.
            Assert.StartsWith("{0} is a {1} {2}.", content.Overview);
        }
    }
}
