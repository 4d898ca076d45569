/*
 * Builds a seven-page report PDF from a ReportDTO and returns its path relative to the "files/"
 * root. A form template is read into memory, and its "Input Field N" fields are filled with DTO
 * text through a PdfStamper writing to a memory stream. Images are drawn over pages 2 to 6, and
 * the form is flattened. The stamped pages are then copied through PdfCopy into a new file named
 * with a fresh GUID under the project's folder. Every template, font and image path is resolved
 * with FilesService.GetPhysicalPath against the same "files/" root.
 */
#region using directives
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using IxteLix.Web.Data;
using IxteLix.Web.Common;
using Newtonsoft.Json;
using IxteLix.Web.Data.EntityFramework;
using MivoRix.Web.BusinessLogic.Calculations;
#endregion

namespace MivoRix.Web.BusinessLogic
{
    /// <summary>
    /// Holds no instance state, so each GeneratePdfFile call is independent; the only shared data
    /// is the static list of multiline field indexes, which is only read.
    /// </summary>
    public class ReportPdfGenerator
    {
        /// <summary>
        /// Pages 1 through this number are copied from the stamped template into the output, so it
        /// has to match the template's page count.
        /// </summary>
        private const int NUMBER_OF_REPORT_PAGES = 7;
        /// <summary>
        /// Numbers of the template fields that get the multiline flag so long text wraps, for
        /// example 13 (Overview), 88 (Forecast) and 106 (strength indicator text).
        /// </summary>
        private static List<int> _multilineInputFieldIndexes = new List<int>{ 6 ,9, 13, 15, 23, 25, 27, 29, 40, 41, 52, 61, 65, 88, 106 };

        #region public methods
        /// <summary>
        /// Each call writes a new file because the name is a new GUID, so repeated reports for the
        /// same ProjectRef never overwrite each other; the returned value is the relative path, not
        /// the physical one.
        /// </summary>
        public string GeneratePdfFile(ReportDTO dto)
        {
            //Output path relative to domain root directory
            var outputFilePath = string.Format("projects/{0}/{1}.pdf", dto.ProjectRef, Guid.NewGuid());
            var outputFilePhysicalPath = FilesService.GetPhysicalPath(outputFilePath, "files/");

            // FileMode.OpenOrCreate effectively creates the file here, since the GUID name is new.
            using (FileStream fs = new FileStream(outputFilePhysicalPath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
            {
                // Both fonts are embedded with Identity-H encoding so the generated field
                // appearances can show characters outside a single-byte code page; they are
                // registered below as substitution fonts.
                BaseFont bf = BaseFont.CreateFont(FilesService.GetPhysicalPath(@"static\fonts\Fontfabric---Mont-Regular.otf", "files/"), BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
                BaseFont bf_bold = BaseFont.CreateFont(FilesService.GetPhysicalPath(@"static\fonts\Fontfabric---Mont-Bold.otf", "files/"), BaseFont.IDENTITY_H, BaseFont.EMBEDDED);

                Document doc = new Document();
                // PdfCopy writes the final document into fs; CloseStream is false so writer.Close
                // leaves fs open and the using block disposes it.
                PdfCopy writer = new PdfCopy(doc, fs);
                writer.CloseStream = false;
                // The document and copier must both be open before any page is added in the loop
                // at the end.
                doc.Open();
                writer.Open();

                // The template bytes are read fresh on every call by GetTemplate.
                var reader = new PdfReader(GetTemplate());

                using (MemoryStream temp = new MemoryStream())
                {
                    // The stamper writes to an in-memory stream rather than the output file, so
                    // the filled and flattened result can be read back and copied page by page
                    // afterwards.
                    var stamper = new PdfStamper(reader, temp);
                    AcroFields pdfFormFields = stamper.AcroFields;
                    // Appearance streams must be generated because flattening keeps only each
                    // field's appearance, not its raw value.
                    pdfFormFields.GenerateAppearances = true;
                    pdfFormFields.AddSubstitutionFont(bf);
                    pdfFormFields.AddSubstitutionFont(bf_bold);

                    //Set multi-line fields
                    foreach(int inputFieldIndex in _multilineInputFieldIndexes)
                        pdfFormFields.SetFieldProperty(string.Format("Input Field {0}", inputFieldIndex), "setfflags", PdfFormField.FF_MULTILINE, null);

                    //Header
                    pdfFormFields.SetField("Input Field 1", dto.ReportForSectionTitle);
                    pdfFormFields.SetField("Input Field 2", dto.ReportFor);
                    pdfFormFields.SetField("Input Field 3", dto.ClientSectionTitle);
                    pdfFormFields.SetField("Input Field 6", dto.Client);
                    pdfFormFields.SetField("Input Field 4", dto.ProjectRefSectionTitle);
                    pdfFormFields.SetField("Input Field 7", dto.ProjectRef);
                    pdfFormFields.SetField("Input Field 5", dto.DateSectionTitle);
                    // The date is formatted as zero-padded day.month.four-digit year with the
                    // invariant culture, so the output does not depend on the server's culture.
                    pdfFormFields.SetField("Input Field 8", dto.Date.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture));
                    pdfFormFields.SetField("Input Field 9", dto.Copyright);
                    pdfFormFields.SetField("Input Field 10", dto.CopyrightSignature);

                    //Page 1
                    pdfFormFields.SetField("Input Field 11", dto.Page1Title);
                    pdfFormFields.SetField("Input Field 12", dto.OverviewSectionTitle);
                    pdfFormFields.SetField("Input Field 13", dto.Overview);
                    pdfFormFields.SetField("Input Field 14", dto.IxteLixSiteStrenghtIndicatorSectionTitle);
                    // The score is formatted with a null format argument and a literal "%" is
                    // appended; field 17 always holds the fixed text "100%".
                    pdfFormFields.SetField("Input Field 18", FormatService.NumberToString(dto.IxteLixSiteStrenghtIndicator.Value, null) + "%");
                    pdfFormFields.SetField("Input Field 106", dto.IxteLixSiteStrenghtIndicator.Text);
                    pdfFormFields.SetField("Input Field 17", "100%");
                    pdfFormFields.SetField("Input Field 15", dto.RecommendedNumberOfChargersSectionTitle);
                    pdfFormFields.SetField("Input Field 19", dto.RecommendedNumberOfChargers);
                    pdfFormFields.SetField("Input Field 16", dto.RecommendedSpeedSectionTitle);
                    pdfFormFields.SetField("Input Field 20", dto.RecommendedSpeedFastChargers);
                    pdfFormFields.SetField("Input Field 109", dto.RecommendedSpeedRapidChargers);
                    // Each indicator's Name and Category are joined with " - " into one line,
                    // while its longer Text goes into a multiline field.
                    pdfFormFields.SetField("Input Field 21", dto.LocalEVPenetration.Name + " - " + dto.LocalEVPenetration.Category);
                    pdfFormFields.SetField("Input Field 23", dto.LocalEVPenetration.Text);
                    pdfFormFields.SetField("Input Field 24", dto.LocalEVChargingInfrastructure.Name + " - " + dto.LocalEVChargingInfrastructure.Category);
                    pdfFormFields.SetField("Input Field 25", dto.LocalEVChargingInfrastructure.Text);
                    pdfFormFields.SetField("Input Field 26", dto.ExpectedEVAdoptionRate.Name + " - " + dto.ExpectedEVAdoptionRate.Category);
                    pdfFormFields.SetField("Input Field 27", dto.ExpectedEVAdoptionRate.Text);
                    pdfFormFields.SetField("Input Field 28", dto.DemandBasedOnAssetType.Name + " - " + dto.DemandBasedOnAssetType.Category);
                    pdfFormFields.SetField("Input Field 29", dto.DemandBasedOnAssetType.Text);
                    pdfFormFields.SetField("Input Field 31", dto.NextStepsSectionTitle);
                    pdfFormFields.SetField("Input Field 32", dto.NextSteps);

                    //Page 2
                    pdfFormFields.SetField("Input Field 22", dto.FutureEVChargingBayRequirementsSectionTitle);
                    pdfFormFields.SetField("Input Field 30", dto.FutureEVChargingBaysExpectation);
                    // GetOverContent draws above the page's existing content; the coordinates
                    // passed to InsertImage are in PDF points measured from the bottom-left corner
                    // of page 2.
                    PdfContentByte over = stamper.GetOverContent(2);
                    // The site strength icon gets a larger box than the four indicator icons below
                    // it, which share one size and x position and step down by 50 points in y
                    // (225, 175, 125, 75).
                    InsertImage(over, dto.IxteLixSiteStrenghtIndicator.SpeedometerIconPath, 72, 66.96f, 50f, 295f);
                    InsertImage(over, dto.LocalEVPenetration.SpeedometerIconPath, 44.64f, 41.04f, 45.1f, 225f);
                    InsertImage(over, dto.LocalEVChargingInfrastructure.SpeedometerIconPath, 44.64f, 41.04f, 45.1f, 175f);
                    InsertImage(over, dto.ExpectedEVAdoptionRate.SpeedometerIconPath, 44.64f, 41.04f, 45.1f, 125f);
                    InsertImage(over, dto.DemandBasedOnAssetType.SpeedometerIconPath, 44.64f, 41.04f, 45.1f, 75f);
                    InsertImage(over, dto.FutureEVChargingBayRequirements.ImagePath, 282.24f, 148.32f, 467.28f, 110f);

                    //Page 3
                    pdfFormFields.SetField("Input Field 33", dto.Page2Title);
                    pdfFormFields.SetField("Input Field 34", dto.DemandScoreSectionTitle);
                    pdfFormFields.SetField("Input Field 35", FormatService.NumberToString(dto.DemandScore.Value, null) + "%");
                    pdfFormFields.SetField("Input Field 36", dto.PEVLocalMarketDensitySectionTitle);
                    pdfFormFields.SetField("Input Field 38", dto.PEVLocalMarketDensity.Category);
                    pdfFormFields.SetField("Input Field 40", dto.PEVLocalMarketDensity.Text);
                    pdfFormFields.SetField("Input Field 37", dto.LocalNetworkRelianceSectionTitle);
                    pdfFormFields.SetField("Input Field 39", dto.LocalNetworkReliance.Category);
                    pdfFormFields.SetField("Input Field 41", dto.LocalNetworkReliance.Text);
                    pdfFormFields.SetField("Input Field 43", dto.EVsByEnergySourceInLocalMarketSectionTitle);
                    pdfFormFields.SetField("Input Field 42", dto.PluginEVDrivetimeSectionTitle);
                    pdfFormFields.SetField("Input Field 44", FormatService.NumberToString(dto.PluginEVDrivetime15Min, null));
                    pdfFormFields.SetField("Input Field 45", FormatService.NumberToString(dto.PluginEVDrivetime30Min, null));
                    pdfFormFields.SetField("Input Field 46", FormatService.NumberToString(dto.PluginEVDrivetime45Min, null));
                    pdfFormFields.SetField("Input Field 47", FormatService.NumberToString(dto.PluginEVDrivetime60Min, null));
                    pdfFormFields.SetField("Input Field 48", dto.MarketGrowthSectionTitle);
                    pdfFormFields.SetField("Input Field 51", dto.MarketGrowth.Category);
                    pdfFormFields.SetField("Input Field 52", dto.MarketGrowth.Text);
                    pdfFormFields.SetField("Input Field 49", dto.EVMarketIndexGrowthSectionTitle);
                    pdfFormFields.SetField("Input Field 50", dto.MostPopularEVsSectionTitle);
                    // The same variable is reused for each page's over-content canvas; only the
                    // page number changes.
                    over = stamper.GetOverContent(3);
                    InsertImage(over, dto.DemandScore.SpeedometerIconPath, 59.76f, 55.44f, 519.16f, 475f);
                    InsertImage(over, dto.EVsByEnergySourceInLocalMarket.ImagePath, 285, 120f, 430f, 220f);
                    InsertImage(over, dto.EVMarketIndexGrowth.ImagePath, 277.50f, 165f, 185f, 10f);
                    InsertImage(over, dto.MostPopularEVs.ImagePath, 318.75f, 180f, 475f, 12.5f);

                    //Page 4
                    pdfFormFields.SetField("Input Field 53", dto.Page3Title);
                    pdfFormFields.SetField("Input Field 54", dto.SupplyScoreSectionTitle);
                    pdfFormFields.SetField("Input Field 55", FormatService.NumberToString(dto.SupplyScore.Value, null) + "%");
                    pdfFormFields.SetField("Input Field 56", dto.SupplyOfChargingInfrastructureSectionTitle);
                    pdfFormFields.SetField("Input Field 58", dto.SupplyOfChargingInfrastructure.Category);
                    pdfFormFields.SetField("Input Field 61", dto.SupplyOfChargingInfrastructure.Text);
                    pdfFormFields.SetField("Input Field 62", dto.NumberOfRegisteredVehiclesPerChargerSectionTitle);
                    pdfFormFields.SetField("Input Field 63", dto.NetworkSpeedSectionTitle);
                    pdfFormFields.SetField("Input Field 64", dto.NetworkSpeed.Category);
                    pdfFormFields.SetField("Input Field 65", dto.NetworkSpeed.Text);
                    pdfFormFields.SetField("Input Field 67", dto.NetworkSpeedDistributionSectionTitle);
                    pdfFormFields.SetField("Input Field 57", dto.NetworkLocalChargersTotalSectionTitle);
                    pdfFormFields.SetField("Input Field 59", FormatService.NumberToString(dto.NetworkLocalChargersTotal.Value, null));
                    pdfFormFields.SetField("Input Field 60", dto.NetworkLocalChargersTotal.Name);
                    over = stamper.GetOverContent(4);
                    InsertImage(over, dto.SupplyScore.SpeedometerIconPath, 59.76f, 55.44f, 519.16f, 475f);
                    InsertImage(over, dto.NumberOfRegisteredVehiclesPerCharger.ImagePath, 238.75f, 99.50f, 63f, 243.7f);
                    InsertImage(over, dto.NetworkSpeedDistribution.ImagePath, 258.75f, 147.50f, 50f, 40f);
                    InsertImage(over, dto.Map.ImagePath, 428f, 360.75f, 362f, 33f);
                    // The charger legend is a fixed file, drawn whatever the DTO holds.
                    InsertImage(over, "static/maps/legend-chargers.png", 80.78f, 115f, 630.90f, 274.2f);

                    //Page 5
                    pdfFormFields.SetField("Input Field 68", dto.Page4Title);
                    // The title must not be null, since Split is called on it directly; it is
                    // split on single spaces to spread it across two fields.
                    var evAdoptionScoreTitle = dto.EVAdoptionScoreSectionTitle.Split(' ');
                    // With more than two words, only the first two go in field 69; with two or
                    // fewer, the whole title goes there.
                    pdfFormFields.SetField("Input Field 69", evAdoptionScoreTitle.Length > 2 ? evAdoptionScoreTitle[0] + " " + evAdoptionScoreTitle[1] : dto.EVAdoptionScoreSectionTitle);
                    // The remaining words go before the score, so a four-word title "A B C D" with
                    // a formatted score of 42 gives "A B" and "C D 42%"; with two or fewer words
                    // field 70 gets " 42%" with a leading space.
                    pdfFormFields.SetField("Input Field 70", (evAdoptionScoreTitle.Length > 2 ? string.Join(" ", evAdoptionScoreTitle.Skip(2)) : string.Empty) + " " + FormatService.NumberToString(dto.EVAdoptionScore.Value, null) + "%");
                    // The counts are suffixed with fixed English words, not with DTO titles like
                    // the other fields.
                    pdfFormFields.SetField("Input Field 72", FormatService.NumberToString(dto.NumberOfPeople, null) + " People");
                    pdfFormFields.SetField("Input Field 73", FormatService.NumberToString(dto.NumberOfHouseholds, null) + " Households");
                    pdfFormFields.SetField("Input Field 74", dto.AverageNumberOfCarsOwnedByHouseholdSectionTitle);
                    pdfFormFields.SetField("Input Field 75", dto.CarOwnership.Name);
                    pdfFormFields.SetField("Input Field 76", dto.CarOwnership.Category);
                    pdfFormFields.SetField("Input Field 77", dto.DriveToWork.Name);
                    pdfFormFields.SetField("Input Field 78", dto.ShareOfWorkersDrivingToWorkSectionTitle);
                    pdfFormFields.SetField("Input Field 79", dto.DriveToWork.Category);
                    pdfFormFields.SetField("Input Field 80", dto.ParkingDataScore.Name);
                    pdfFormFields.SetField("Input Field 81", dto.ShareOfHouseholdsWithDedicatedParkingSpaceSectionTitle);
                    pdfFormFields.SetField("Input Field 82", dto.ParkingDataScore.Category);
                    pdfFormFields.SetField("Input Field 83", dto.Wealth.Name);
                    pdfFormFields.SetField("Input Field 84", dto.AverageNetIncomeAfterHousingCostsSectionTitle);
                    pdfFormFields.SetField("Input Field 85", dto.Wealth.Category);
                    over = stamper.GetOverContent(5);
                    InsertImage(over, dto.EVAdoptionScore.SpeedometerIconPath, 59.76f, 55.44f, 519.16f, 475f);
                    InsertImage(over, dto.AverageNumberOfCarsOwnedByHousehold.ImagePath, 360f, 72f, 305f, 300f);
                    InsertImage(over, dto.ShareOfWorkersDrivingToWork.ImagePath, 360f, 72f, 305f, 215f);
                    InsertImage(over, dto.ShareOfHouseholdsWithDedicatedParkingSpace.ImagePath, 360f, 72f, 305f, 125f);
                    InsertImage(over, dto.AverageNetIncomeAfterHousingCosts.ImagePath, 360f, 72f, 305f, 35f);

                    //Page 6
                    pdfFormFields.SetField("Input Field 86", dto.Page5Title);
                    pdfFormFields.SetField("Input Field 87", dto.ForecastSectionTitle);
                    pdfFormFields.SetField("Input Field 88", dto.Forecast);
                    pdfFormFields.SetField("Input Field 89", dto.ForecastProjectedRequirementsYearTitle);
                    pdfFormFields.SetField("Input Field 90", dto.ForecastProjectedRequirementsChargingBaysRequiredTitle);
                    // Projected requirement rows fill consecutive field numbers after 90, two per
                    // row: the pre-increment puts the first row's year and bays in 91 and 92, the
                    // second in 93 and 94, and the third in 95 and 96.
                    var nextInputFieldId = 90;
                    foreach(ProjectedRequirements projectedRequirement in  dto.ForecastProjectedRequirements)
                    {
                        pdfFormFields.SetField(string.Format("Input Field {0}", ++nextInputFieldId), projectedRequirement.Year.ToString());
                        // If NumberToString yields null, an empty string is written instead.
                        pdfFormFields.SetField(string.Format("Input Field {0}", ++nextInputFieldId), FormatService.NumberToString(projectedRequirement.EVChargingBaysRequired, null) ?? "");
                    }
                    pdfFormFields.SetField("Input Field 97", dto.VehicleMarketPenetrationAndAnnualSalesForecastSectionTitle);
                    over = stamper.GetOverContent(6);
                    // The forecast chart is a fixed image file, not taken from the DTO.
                    InsertImage(over, @"static/report-forecast-v2.png", 715.46f, 275f, 30f, 10f);

                    //Page 7
                    pdfFormFields.SetField("Input Field 98", dto.ContactsSectionTitle);
                    pdfFormFields.SetField("Input Field 99", dto.LeadingContactName);
                    pdfFormFields.SetField("Input Field 101", dto.LeadingContactPhone);
                    pdfFormFields.SetField("Input Field 103", dto.LeadingContactEmail);
                    pdfFormFields.SetField("Input Field 100", dto.BackupContactName);
                    pdfFormFields.SetField("Input Field 102", dto.BackupContactPhone);
                    pdfFormFields.SetField("Input Field 104", dto.BackupContactEmail);

                    // Flattening turns the filled fields into static page content, so the output
                    // has no editable form; it has to be set before Close, which is when the
                    // stamper writes its result.
                    stamper.FormFlattening = true;
                    // Closing the stamper finishes the stamped PDF in temp; temp.ToArray below
                    // only sees a complete document after this call.
                    stamper.Close();

                    // Pages are appended in order 1 to 7; each iteration opens a new PdfReader
                    // over a fresh byte copy of the stamped result and imports one page from it.
                    for (int i = 1; i <= NUMBER_OF_REPORT_PAGES; i++)
                    {
                        writer.AddPage(writer.GetImportedPage(new PdfReader(temp.ToArray()), i));
                    }
                }
                // The template reader is closed only after all pages are copied; writer.Close then
                // completes the output, and fs stays open until the using block ends because
                // CloseStream is false.
                reader.Close();
                writer.Close();
                doc.Close();
            }
                
            // The path is relative to the "files/" root used by FilesService.GetPhysicalPath.
            return outputFilePath;
        }
        #endregion

        /// <summary>
        /// Returns the whole report template as bytes; its form field names "Input Field N" are the
        /// ones GeneratePdfFile fills.
        /// </summary>
        private Byte[] GetTemplate()
        {
            var filepath = FilesService.GetPhysicalPath(@"static\templates\IxteLix_Report.pdf", "files/");
            return System.IO.File.ReadAllBytes(filepath);
        }

        /// <summary>
        /// Draws the image at imagePath, resolved under the "files/" root, with its lower-left
        /// corner at (x, y) on the given canvas. When width and height are both given, ScaleToFit
        /// shrinks or grows it to fit that box while keeping its aspect ratio: a 200 by 100 image
        /// in a 72 by 66.96 box becomes 72 by 36. If either is null, the image keeps its natural
        /// size. Every caller here passes both values.
        /// </summary>
        private void InsertImage(PdfContentByte pdfContent, string imagePath, float? width, float? height, float x, float y)
        {
            var image = Image.GetInstance(FilesService.GetPhysicalPath(imagePath, "files/"));
            image.SetDpi((int)image.Width, (int)image.Height);
            if (width != null && height != null)
            {
                image.ScaleToFit(width.Value, height.Value);
            }
            image.SetAbsolutePosition(x, y);
            pdfContent.AddImage(image);
        }
    }
}
