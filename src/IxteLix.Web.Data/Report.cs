/*
 * A generated report for a site: title, report data as text, the stored file's path and name, and
 * when and by whom it was created.
 */
using System;

namespace IxteLix.Web.Data
{
    public class Report
    {
        public int Id { get; set; }
        public int SiteId { get; set; }
        public string Title { get; set; }
        public string Data { get; set; }
        public string FilePath { get; set; }
        public string FileName { get; set; }
        public DateTime CreatedOn { get; set; }
        public string CreatedBy { get; set; }
    }
}
