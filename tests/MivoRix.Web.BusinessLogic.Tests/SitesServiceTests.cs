/*
 * Tests the sites service on the class's seeded database. It covers adding and editing sites with
 * the districts each drive-time segment reaches, validation of postcode, name and project ref,
 * refusal by the travel-time service, and reading postcode lists. Segments turns a site's
 * drive-time districts into one sorted array of district names for each DriveTimeSegmentIdsEnum
 * value, in enum order. The travel-time test swaps the service's static HTTP client by reflection
 * and resets it in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using AutoMapper;
using IxteLix.Web.Common.Enums;
using IxteLix.Web.Data;
using MivoRix.Web.BusinessLogic.Calculations;
using Xunit;

namespace MivoRix.Web.BusinessLogic.Tests
{
    public class SitesServiceTests : IClassFixture<DatabaseFixture>
    {
        private readonly SitesService _service;

        public SitesServiceTests(DatabaseFixture database)
        {
            _service = new SitesService(database.NewRepository(), new MapperConfiguration(cfg => { }).CreateMapper());
        }

        private string[][] Segments(int siteId)
        {
            var site = _service.GetSite(siteId, "SiteDriveTimeDistricts", "SiteDriveTimeDistricts.PostalDistrict");
            var districts = new DriveTimeDistrictsDTO(site.SiteDriveTimeDistricts);
            // Enum.GetValues lists segments in ascending value order, and each array is sorted so
            // that assertions do not depend on the order rows are stored in.
            return Enum.GetValues<DriveTimeSegmentIdsEnum>().Select(segment => districts.GetDistrictNames(segment).OrderBy(name => name).ToArray()).ToArray();
        }

        [Fact]
        public void Sites_are_added_and_edited_with_the_districts_within_each_drive_time()
        {
            var id = _service.AddSite(2002, "Windsor Office Park", "Sheet Street, Windsor", "SL4 1AA", 60, 200, 50m, 2, 1, 7);

            // Driving times from the stand-in: SL1-SL4 within 15 minutes, SL6 within 30, RG1 within 45, HP1, W1 and EC1 within 60.
            var near = new[] { "SL1", "SL2", "SL3", "SL4" };
            // Segments are cumulative: each holds every district of the shorter ones plus those
            // newly reached.
            Assert.Equal(new[] { near, near.Append("SL6").ToArray(), near.Append("SL6").Append("RG1").OrderBy(name => name).ToArray(),
                                 near.Concat(new[] { "SL6", "RG1", "HP1", "W1", "EC1" }).OrderBy(name => name).ToArray() }, Segments(id));

            _service.EditSite(id, 2003, "Windsor Office Park II", "Sheet Street, Windsor", "SL4 1AA", 60, 250, 60m, 3, 1, 13);
            var edited = _service.GetSite(id, "AssetType", "PostalCode");
            Assert.Equal(new object[] { 2003, "Windsor Office Park II", 250, 60m, 3, "OFFICE (Out of town)", "SL4 1AA" },
                         new object[] { edited.SiteId, edited.SiteName, edited.NumParkingSpaces, edited.ParkingOccupacy, edited.ChargingBays, edited.AssetType.ClassWithDetail, edited.PostalCode.Code });
            // Editing with the same postcode keeps the same first-segment districts.
            Assert.Equal(near, Segments(id)[0]);

            // RG1 is reached through its other postcode, the site's own giving a travel time of 0.
            _service.EditSite(id, 2003, "Windsor Office Park II", "Oxford Road, Reading", "RG1 1AA", 60, 250, 60m, 3, 1, 13);
            // With the new postcode the districts are read again. Only RG1 lies in the first
            // segment, SL6 joins next, SL1 to SL4 join in the third, and HP1, W1 and EC1 drop out
            // entirely.
            Assert.Equal(new[] { new[] { "RG1" }, new[] { "RG1", "SL6" }, new[] { "RG1", "SL1", "SL2", "SL3", "SL4", "SL6" },
                                 new[] { "RG1", "SL1", "SL2", "SL3", "SL4", "SL6" } }, Segments(id));

            var sites = _service.GetSites("Asset");
            Assert.Equal(new[] { "Slough Retail Park", "Windsor Office Park II" }, sites.Select(site => site.SiteName).OrderBy(name => name));
            Assert.All(sites, site => Assert.Equal("Acme Retail Fund", site.Asset.AssetName));
            // PostalCode was not in the include list, so it stays unloaded.
            Assert.Null(sites.First().PostalCode);
        }

        [Fact]
        public void A_site_needs_a_known_postcode_with_coordinates_and_a_name_and_project_ref_of_its_own()
        {
            // Each call breaks one rule and keeps the others valid, so each message points to a
            // single check; SL1 1AA serves as a known postcode that has coordinates.
            Assert.Equal("Postal code 'ZZ9 9ZZ' does not exist in the database.", Assert.Throws<Exception>(() => _service.AddSite(3001, "New", "", "ZZ9 9ZZ", 60, 10, 50m, 0, 1, 3)).Message);
            Assert.Equal("Postal code 'SL1 9ZZ' does not have coordinates set in the database.", Assert.Throws<Exception>(() => _service.AddSite(3001, "New", "", "SL1 9ZZ", 60, 10, 50m, 0, 1, 3)).Message);
            Assert.Equal("Site name cannot be empty.", Assert.Throws<Exception>(() => _service.AddSite(3001, " ", "", "SL1 1AA", 60, 10, 50m, 0, 1, 3)).Message);
            Assert.Equal("Site Project Ref cannot be empty.", Assert.Throws<Exception>(() => _service.AddSite(null, "New", "", "SL1 1AA", 60, 10, 50m, 0, 1, 3)).Message);
            Assert.Equal("Site 'Slough Retail Park' already exists in the system.", Assert.Throws<Exception>(() => _service.AddSite(3001, "Slough Retail Park", "", "SL1 1AA", 60, 10, 50m, 0, 1, 3)).Message);
            Assert.Equal("Site with Project Ref '1001' already exists in the system.", Assert.Throws<Exception>(() => _service.AddSite(1001, "New", "", "SL1 1AA", 60, 10, 50m, 0, 1, 3)).Message);
            // None of the refused calls may save a site.
            Assert.DoesNotContain(_service.GetSites(), site => site.SiteName == "New");
        }

        [Fact]
        public void A_site_is_not_saved_when_the_travel_time_service_refuses_the_request()
        {
            // A client without the API's headers, which the service answers with 401.
            var client = typeof(SitesService).GetField("_httpClient", BindingFlags.NonPublic | BindingFlags.Static);
            client.SetValue(null, new HttpClient());
            try
            {
                // The service wraps the HTTP failure: the outer message names the postcode and the
                // inner one the status.
                var error = Assert.Throws<Exception>(() => _service.AddSite(3002, "Refused", "", "SL1 1AA", 60, 10, 50m, 0, 1, 3));
                Assert.Equal("The drive-time districts of 'SL1 1AA' could not be read from the travel-time service.", error.Message);
                Assert.Equal("The travel-time service answered 401 Unauthorized.", error.InnerException.Message);
            }
            finally
            {
                client.SetValue(null, null);
            }
            Assert.DoesNotContain(_service.GetSites(), site => site.SiteName == "Refused");
        }

        [Fact]
        public void ReadPostalCodes_returns_the_distinct_first_words_of_the_lines()
        {
            // Quotes around the first word are dropped, text after the first space is ignored, and
            // the repeated SL1 is kept once, in first-seen order.
            var stream = new MemoryStream(Encoding.UTF8.GetBytes("\"SL1\" Slough\nSL2 2AA\n\"SL1\" again\nRG1\n"));

            Assert.Equal(new[] { "SL1", "SL2", "RG1" }, _service.ReadPostalCodes(stream));
            // A null stream gives null rather than an empty list.
            Assert.Null(_service.ReadPostalCodes(null));
        }
    }
}
