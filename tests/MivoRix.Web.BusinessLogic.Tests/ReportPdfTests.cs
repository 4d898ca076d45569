/*
 * Generates the report PDF end to end against the class's seeded database and reads it back with
 * PdfPig. BuildReportAsThePageDoes builds the report for site 1 and uses reflection to fill the
 * section titles and image paths that Generate lays out. One test checks the stored record, its
 * JSON data, and the PDF's page count and text. The other gives a missing image and expects no
 * Report row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MivoRix.Web.BusinessLogic.Calculations;
using MivoRix.Web.BusinessLogic.Services;
using Newtonsoft.Json;
using UglyToad.PdfPig;
using Xunit;

namespace MivoRix.Web.BusinessLogic.Tests
{
    public class ReportPdfTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// This image path goes to every chart and speedometer unless a test passes another.
        /// </summary>
        private const string Placeholder = "static/report-forecast-v2.png";
        private readonly DatabaseFixture _database;
        private readonly ReportsService _service;

        public ReportPdfTests(DatabaseFixture database)
        {
            _database = database;
            _service = ReportsServiceTests.NewReportsService(database);
        }

        // What the web application's report page adds before generating: titles and chart images.
        private ReportDTO BuildReportAsThePageDoes(string imagePath = Placeholder)
        {
            var report = _service.BuildReport(1);
            // This is set before the loop so that this visual also receives the image path.
            report.FutureEVChargingBayRequirements = new ReportVisualDTO<List<ProjectedRequirements>> { Data = report.ForecastProjectedRequirements };
            foreach (var property in typeof(ReportDTO).GetProperties().Where(property => property.CanWrite))
            {
                var value = property.GetValue(report);
                if (property.PropertyType == typeof(string) && property.Name.EndsWith("Title"))
                {
                    // Each writable string property ending in Title gets text made from its own
                    // name: XSectionTitle becomes "X Title", and other Title names are written
                    // unchanged.
                    property.SetValue(report, property.Name.Replace("SectionTitle", " Title"));
                }
                else if (value is ReportScoreDTO score)
                {
                    score.SpeedometerIconPath = imagePath;
                }
                else if (value != null && property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(ReportVisualDTO<>))
                {
                    // ReportVisualDTO has a different type argument on each property, so ImagePath
                    // is set through reflection on the closed type instead of a cast.
                    property.PropertyType.GetProperty("ImagePath").SetValue(value, imagePath);
                }
            }
            return report;
        }

        [Fact]
        public void Generate_writes_the_report_as_a_seven_page_pdf_and_records_it()
        {
            var report = BuildReportAsThePageDoes();

            var record = _service.Generate("user-admin", 1, report);

            Assert.StartsWith("projects/1001/", record.FilePath);
            // The file name carries today's date as day, abbreviated month and year.
            Assert.Equal("IxteLixReport - " + DateTime.Today.ToString("dd MMM yyyy") + ".pdf", record.FileName);
            var stored = _service.Get(record.Id);
            Assert.Equal(1, stored.SiteId);
            Assert.Equal("user-admin", stored.CreatedBy);
            Assert.Equal(record.FilePath, stored.FilePath);
            // The record's Data holds the report as JSON, and deserializing it gives back the
            // recommendation.
            Assert.Equal(report.RecommendedNumberOfChargers, JsonConvert.DeserializeObject<ReportDTO>(stored.Data).RecommendedNumberOfChargers);

            // The PDF is written under the files folder of the test output, at the record's
            // relative path.
            using (var pdf = PdfDocument.Open(Path.Combine(AppContext.BaseDirectory, "files", record.FilePath)))
            {
                Assert.Equal(7, pdf.NumberOfPages);
                // Words are joined with spaces and pages with newlines, so phrases can be found
                // even though the PDF yields them word by word.
                var text = string.Join("\n", pdf.GetPages().Select(page => string.Join(" ", page.GetWords().Select(word => word.Text))));
                Assert.Contains("Slough Retail Park, Bath Road, Slough", text);
                Assert.Contains(report.RecommendedNumberOfChargers, text);
                Assert.Contains("2035", text);
                // The last forecast year's bays appear with thousands separators.
                Assert.Contains(report.ForecastProjectedRequirements.Last().EVChargingBaysRequired.ToString("#,##0"), text);
                Assert.Contains("Alex Morgan", text);
            }
        }

        [Fact]
        public void Generate_fails_without_recording_a_report_when_an_image_is_missing()
        {
            var report = BuildReportAsThePageDoes("static/no-such-chart.png");

            Assert.ThrowsAny<Exception>(() => _service.Generate("user-admin", 1, report));
            // The failure must leave the Report table empty.
            Assert.Equal(0, _database.Scalar<int>("SELECT count(*) FROM \"Report\""));
        }
    }
}
