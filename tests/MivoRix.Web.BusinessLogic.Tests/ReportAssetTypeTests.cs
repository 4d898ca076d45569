/*
 * Checks how the report's charger recommendation splits bays between rapid and fast chargers for
 * different asset types and bay counts. Recommend rewrites site 1's asset type and parking spaces
 * in the class's database and builds the report. It returns the first forecast year's bays, the
 * rapid and fast counts read from the leading number of their texts, and the overview.
 */
using System;
using System.Linq;
using Xunit;

namespace MivoRix.Web.BusinessLogic.Tests
{
    // The share of rapid chargers in the recommendation, and the overview's words, follow the site's asset type.
    public class ReportAssetTypeTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture _database;

        public ReportAssetTypeTests(DatabaseFixture database)
        {
            _database = database;
        }

        private Tuple<int, int, int, string> Recommend(int assetTypeId, int parkingSpaces)
        {
            _database.Execute($"UPDATE \"Site\" SET \"AssetTypeId\" = {assetTypeId}, \"NumParkingSpaces\" = {parkingSpaces} WHERE \"Id\" = 1");
            var report = ReportsServiceTests.NewReportsService(_database).BuildReport(1);
            var bays = report.ForecastProjectedRequirements.First().EVChargingBaysRequired;
            var rapid = int.Parse(report.RecommendedSpeedRapidChargers.Split(' ')[0]);
            var fast = int.Parse(report.RecommendedSpeedFastChargers.Split(' ')[0]);
            // The rapid and fast counts together must account for every recommended bay.
            Assert.Equal(bays, rapid + fast);
            return Tuple.Create(bays, rapid, fast, report.Overview);
        }

        [Fact]
        public void Offices_and_industrial_sites_get_an_eighth_rapid_above_four_bays()
        {
            var few = Recommend(7, 20);
            Assert.InRange(few.Item1, 1, 4);
            Assert.Equal(0, few.Item2);

            foreach (var assetTypeId in new[] { 1, 3 })
            {
                var many = Recommend(assetTypeId, 400);
                Assert.InRange(many.Item1, 5, 1000);
                // Above four bays, an eighth rounded up is rapid: 10 bays give ceil(1.25) = 2.
                Assert.Equal((int)Math.Ceiling(many.Item1 / 8m), many.Item2);
            }
        }

        [Fact]
        public void Supermarkets_and_retail_parks_get_mostly_rapid_chargers()
        {
            var few = Recommend(9, 20);
            Assert.InRange(few.Item1, 1, 3);
            Assert.Equal(few.Item1, few.Item2);
            Assert.Equal("Slough Retail Park is a supermarket located in Bath Road, Slough. It has 20 parking spaces and 4 charging bays today.", few.Item4);

            var some = Recommend(9, 100);
            Assert.InRange(some.Item1, 4, 30);
            // In this band, two thirds rounded up are rapid: 9 bays give 6.
            Assert.Equal((int)Math.Ceiling(some.Item1 * 2 / 3m), some.Item2);

            var many = Recommend(4, 400);
            Assert.InRange(many.Item1, 31, 1000);
            // A floor of 20 applies: 31 bays give ceil(18.6) = 19, raised to 20, while 40 bays
            // give 24.
            Assert.Equal(Math.Max(20, (int)Math.Ceiling(many.Item1 * 3 / 5m)), many.Item2);
        }

        [Fact]
        public void Shopping_centres_and_leisure_sites_get_under_half_rapid_chargers()
        {
            var some = Recommend(8, 100);
            Assert.InRange(some.Item1, 1, 20);
            Assert.Equal(some.Item1 / 2, some.Item2);

            var more = Recommend(6, 200);
            Assert.InRange(more.Item1, 21, 40);
            // Integer division rounds down here: 30 bays give 90 / 7 = 12, and 21 bays give 9,
            // raised to the floor of 10.
            Assert.Equal(Math.Max(10, more.Item1 * 3 / 7), more.Item2);

            var many = Recommend(12, 600);
            Assert.InRange(many.Item1, 41, 10000);
            // 41 bays give 82 / 5 = 16, raised to 17, while 50 bays give 20.
            Assert.Equal(Math.Max(17, many.Item1 * 2 / 5), many.Item2);
        }
    }
}
