/*
 * Builds one Repository and an AutoMapper mapper with no maps, hands both to the business
 * services, and runs the application's main flow in order, printing each result. The flow reloads
 * charge points, adds a site and lists its drive-time districts, builds a report and generates its
 * PDF, builds the dashboard, and invites a user. All four services share the one Repository, and
 * so one database context. The site id that AddSite returns feeds the report steps.
 * SetTitlesAndImages fills the report object before Generate takes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AutoMapper;
using IxteLix.Web.Common.Enums;
using IxteLix.Web.Data.EntityFramework;
using MivoRix.Web.BusinessLogic;
using MivoRix.Web.BusinessLogic.Calculations;
using MivoRix.Web.BusinessLogic.Services;
using MivoRix.Web.BusinessLogic.Services.NewsFeed;

namespace IxteLix.Web.Example
{
    // Does the IxteLix web application's part: creates the services over the database and runs the main flow on the sample market.
    public static class Program
    {
        public static void Main()
        {
            var repository = new Repository();
            var mapper = new MapperConfiguration(cfg => { }).CreateMapper();
            var reportsService = new ReportsService(new CalculationsService(), repository, mapper, new NewsFeedService());
            var sitesService = new SitesService(repository, mapper);
            var nomenclaturesService = new NomenclaturesService(repository);
            var usersService = new UsersService(repository);

            nomenclaturesService.ReloadChargersFromAPI("user-admin");
            nomenclaturesService.GetChargersStatus(out var numberOfChargers);
            Console.WriteLine($"Charge points reloaded from the register: {numberOfChargers}");

            var siteId = sitesService.AddSite(2001, "Windsor Office Park", "Sheet Street, Windsor", "SL4 1AA", 60, 300, 70m, 2, 1, 13);
            // The two strings name navigation paths to load with the site; they match
            // Site.SiteDriveTimeDistricts and SiteDriveTimeDistrict.PostalDistrict.
            var districts = new DriveTimeDistrictsDTO(sitesService.GetSite(siteId, "SiteDriveTimeDistricts", "SiteDriveTimeDistricts.PostalDistrict").SiteDriveTimeDistricts);
            Console.WriteLine($"Site {siteId} added at SL4 1AA; drive-time districts:");
            // Enum.GetValues<T> yields every value of DriveTimeSegmentIdsEnum in ascending value
            // order, so each segment gets its own line.
            foreach (var segment in Enum.GetValues<DriveTimeSegmentIdsEnum>())
            {
                Console.WriteLine($"  {segment}: {string.Join(", ", districts.GetDistrictNames(segment))}");
            }

            var report = reportsService.BuildReport(siteId);
            Console.WriteLine($"Report for {report.ReportFor}: IxteLix score {report.IxteLixSiteStrenghtIndicator.Value}% ({report.IxteLixSiteStrenghtIndicator.Category})");
            Console.WriteLine($"  Recommended: {report.RecommendedNumberOfChargers} = {report.RecommendedSpeedRapidChargers} + {report.RecommendedSpeedFastChargers}");
            Console.WriteLine($"  Forecast: {string.Join(", ", report.ForecastProjectedRequirements.Select(record => $"{record.Year}: {record.EVChargingBaysRequired} bays"))}");

            // Must run before Generate, which takes this same object once its titles and image
            // paths are set.
            SetTitlesAndImages(report);
            var record = reportsService.Generate("user-admin", siteId, report);
            // The printed path joins the base directory, a files folder and record.FilePath; if
            // FilePath were rooted, Path.Combine would return it alone.
            Console.WriteLine($"PDF written: {Path.Combine(AppContext.BaseDirectory, "files", record.FilePath)} (report {record.Id}, {record.FileName})");

            var dashboard = reportsService.BuildDashbord();
            // The format '0.0' shows growth with one decimal, and '#,##0' groups thousands with no
            // decimals; for example, 12345.6 prints as 12,346 under an English culture.
            Console.WriteLine($"Dashboard {dashboard.CurrentQuarter.Year} Q{dashboard.CurrentQuarter.Index}: {dashboard.CurrentQuarter.Sales} EVs sold ({dashboard.CurrentQuarter.SalesGrowth:0.0}%), " +
                              $"{dashboard.NumberOfEVs} EVs, {dashboard.NumberOfChargingBays} charging bays at {dashboard.NumberOfChargingLocations} locations, {dashboard.TonsCO2SavedUpAYear.Value:#,##0} t CO2 saved in {dashboard.TonsCO2SavedUpAYear.Year}");
            foreach (var news in dashboard.NewsFeed)
            {
                Console.WriteLine($"  News: {news.Title}");
            }

            var address = $"new.user.{DateTime.Now:HHmmss}@example.com";
            usersService.Invite("user-admin", address, 2);
            // Takes the newest file by last-write time in stubs/mail, under the current directory.
            // FirstOrDefault gives null for an empty folder, which prints as nothing through
            // mail?., while a missing folder makes GetFiles throw.
            var mail = new DirectoryInfo(Path.Combine("stubs", "mail")).GetFiles().OrderByDescending(file => file.LastWriteTime).FirstOrDefault();
            Console.WriteLine($"Invitation mailed to {address} through SMTP 127.0.0.1:2525; the stand-in kept it as {mail?.FullName}");
        }

        // As the web application's report page does: section titles, chart images and speedometer icons (here blank placeholders).
        private static void SetTitlesAndImages(ReportDTO report)
        {
            const string placeholder = "static/report-forecast-v2.png";
            // Set before the loop so that the loop sees it as non-null and gives it the
            // placeholder image too.
            report.FutureEVChargingBayRequirements = new ReportVisualDTO<List<ProjectedRequirements>> { Data = report.ForecastProjectedRequirements };
            // Only writable properties are visited, so a score or visual behind a read-only
            // property keeps its image path.
            foreach (var property in typeof(ReportDTO).GetProperties().Where(property => property.CanWrite))
            {
                var value = property.GetValue(report);
                // Overwrites each writable string property ending in Title with its own name minus
                // 'SectionTitle'; for example, OverviewSectionTitle becomes 'Overview'. A name
                // ending in Title without SectionTitle keeps its whole name as the text.
                if (property.PropertyType == typeof(string) && property.Name.EndsWith("Title"))
                {
                    property.SetValue(report, property.Name.Replace("SectionTitle", string.Empty));
                }
                else if (value is ReportScoreDTO score)
                {
                    score.SpeedometerIconPath = placeholder;
                }
                else if (value != null && property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(ReportVisualDTO<>))
                {
                    property.PropertyType.GetProperty("ImagePath").SetValue(value, placeholder);
                }
            }
        }
    }
}
