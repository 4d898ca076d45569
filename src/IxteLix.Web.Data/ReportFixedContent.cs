/*
 * Settable record of fixed report text blocks, with name, phone and email for a leading and a
 * backup contact; it holds no logic of its own.
 */
namespace IxteLix.Web.Data
{
    public class ReportFixedContent
    {
        public int Id { get; set; }
        public string Overview { get; set; }
        public string Forecast { get; set; }
        public string Copyright { get; set; }
        public string CopyrightSign { get; set; }
        public string NextSteps { get; set; }
        public string FutureEVChargingBaysExpectation { get; set; }
        public string LeadingContactName { get; set; }
        public string LeadingContactPhone { get; set; }
        public string LeadingContactEmail { get; set; }
        public string BackupContactName { get; set; }
        public string BackupContactPhone { get; set; }
        public string BackupContactEmail { get; set; }
        public string Disclaimer { get; set; }
    }
}
