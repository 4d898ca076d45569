/*
 * Integration tests for ReportsService.BuildDashbord on the seeded database, checking national
 * quarterly figures, regions, popular and premium EVs, CO2, chargers, usage, projections and the
 * map. The news feed is fetched from the search on the first build and read back from the NewsFeed
 * table afterwards. NewsFeedService is also tested directly.
 */
using System.Linq;
using IxteLix.Web.Common.Enums;
using MivoRix.Web.BusinessLogic.Services;
using MivoRix.Web.BusinessLogic.Services.NewsFeed;
using Xunit;

namespace MivoRix.Web.BusinessLogic.Tests
{
    public class DashboardTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture _database;
        private readonly ReportsService _service;

        public DashboardTests(DatabaseFixture database)
        {
            _database = database;
            // ReportsServiceTests.NewReportsService builds the service on this fixture's database.
            _service = ReportsServiceTests.NewReportsService(database);
        }

        [Fact]
        public void BuildDashbord_gives_the_national_picture_of_the_current_quarter_from_the_seed()
        {
            var dashboard = _service.BuildDashbord();

            // "Current Quarter" 20264: 124 EVs and 9 bays in 2026 Q4 against 123 and 12 in Q3.
            Assert.Equal(new[] { 124, 123 }, new[] { dashboard.CurrentQuarter.Sales, dashboard.PreviousQuarter.Sales });
            // Bays fall from 12 to 9, which is −25%.
            Assert.Equal(new[] { 9, 12 }, new[] { dashboard.CurrentQuarter.ChargingBays, dashboard.PreviousQuarter.ChargingBays });
            // Growth is (124 − 123) / 123 × 100.
            Assert.Equal(100m / 123, dashboard.CurrentQuarter.SalesGrowth, 10);
            Assert.Equal(-25m, dashboard.CurrentQuarter.ChargingBaysGrowth);
            var london = dashboard.RegionalData.Single(region => region.RegionName == "London");
            Assert.Equal(new[] { 800, 6 }, new[] { london.EVRegistrations, london.Chargers });
            Assert.Equal(100m * 26 / 24 - 100, london.EVRegistrationsGrowth, 10);

            Assert.Equal(new[] { "Model 3", "Leaf", "i3", "Niro", "ID.3" }, dashboard.PopularEVs.Select(ev => ev.Brand));
            // Shares are percentages, and PrivateMarketShare is nullable, hence Value.
            Assert.Equal(100m * 857 / 3000, dashboard.PopularEVs[0].PrivateMarketShare.Value, 10);
            Assert.Equal(28.5m, dashboard.PopularEVs[0].FleetMarketShare);
            Assert.Equal(new[] { "Leaf", "Model 3" }, dashboard.PremiumCars.Select(car => car.Brand));
            // This growth is a double, compared to six decimal places.
            Assert.Equal(100.0 / 17, dashboard.PremiumCars[0].Growth, 6);

            // 4000 EVs: 2400 + 800 + 800 by electric type.
            Assert.Equal(4000, dashboard.NumberOfEVs);
            Assert.Equal(new[] { 2400, 800, 800 }, new[] { dashboard.EVsMarket.TotalPureElectric, dashboard.EVsMarket.TotalPluginHybrid, dashboard.EVsMarket.TotalRangeExtender });
            Assert.Equal(2026, dashboard.TonsCO2SavedUpAYear.Year);
            // Each term is vehicles × yearly km × grams of CO2 per km, divided by 1,000,000 to
            // give tonnes.
            Assert.Equal(2400 * 11000 * 150m / 1000000 + 800 * 12000 * 90m / 1000000 + 800 * 12000 * 110m / 1000000, dashboard.TonsCO2SavedUpAYear.Value);

            Assert.Equal(new[] { 6, 8, 18, 10 }, new[] { ChargerConnectionEnum.Slow, ChargerConnectionEnum.Fast, ChargerConnectionEnum.RapidTesla, ChargerConnectionEnum.RapidNonTesla }.Select(type => dashboard.Chargers[type].Total));
            Assert.Equal(new[] { 100m, 50m }, new[] { dashboard.Chargers[ChargerConnectionEnum.Slow].FreePercentage, dashboard.Chargers[ChargerConnectionEnum.Fast].FreePercentage });
            Assert.Equal(400m / 28, dashboard.Chargers[ChargerConnectionEnum.RapidTesla].FreePercentage, 10);
            // Bays are the sum of the four connection totals, 6 + 8 + 18 + 10 = 42, spread over 11
            // locations.
            Assert.Equal(new[] { 42, 11 }, new[] { dashboard.NumberOfChargingBays, dashboard.NumberOfChargingLocations });

            Assert.Equal(2026, dashboard.ChargerUsage.CurrentYear);
            // Growth compares yearly average sessions: 71.5 against 59.5, and 59.5 against 47.5 a
            // year earlier.
            Assert.Equal((71.5m / 59.5m - 1) * 100, dashboard.ChargerUsage.ChargerUsageSessionsGrowthInCurrentYear, 10);
            Assert.Equal((59.5m / 47.5m - 1) * 100, dashboard.ChargerUsage.ChargerUsageSessionsGrowthInPreviousYear, 10);

            Assert.Equal(31, dashboard.YearlyMarketProjections.Count);
            Assert.Equal(15.9m, dashboard.YearlyMarketProjections.Single(projection => projection.Year == 2027).NationalMarketPenetration);
            // Ten map districts at 400 EVs each match the 4000 EVs counted above.
            Assert.Equal(10, dashboard.Map.Chargers.Count);
            Assert.Equal(10, dashboard.Map.DistrictEVsConcentration.Count);
            Assert.All(dashboard.Map.DistrictEVsConcentration, district => Assert.Equal(400, district.NumberEVs));
        }

        [Fact]
        public void The_dashboards_news_come_from_the_search_once_a_day_and_then_from_the_store()
        {
            // The first build fetches the articles and stores them as JSON in NewsFeed. After that
            // row is rewritten, the next build returns the stored copy instead of fetching again.
            var first = _service.BuildDashbord().NewsFeed;
            Assert.Equal(4, first.Count);
            Assert.Equal("UK EV charging points pass a new milestone", first[0].Title);
            Assert.Equal("https://news.example/uk-ev-charging-milestone", first[0].Url);
            Assert.Equal(1, _database.Scalar<int>("SELECT count(*) FROM \"NewsFeed\" WHERE \"JsonValue\" LIKE '%pass a new milestone%'"));

            _database.Execute("UPDATE \"NewsFeed\" SET \"JsonValue\" = '[{\"Title\":\"Stored news\"}]'");
            Assert.Equal("Stored news", _service.BuildDashbord().NewsFeed.Single().Title);
        }

        [Fact]
        public void NewsFeedService_returns_the_articles_of_its_query_newest_first()
        {
            // Called directly, with no database. The first item's title is read from its page
            // map's og metatag.
            var items = new NewsFeedService().Get().Items;

            Assert.Equal(5, items.Length);
            Assert.Equal("UK EV charging points pass a new milestone", items[0].Pagemap.Metatags[0].OgTitle);
            Assert.Equal("Workplace EV charging scheme extended", items.Last().Title);
        }
    }
}
