/*
 * Contract that builds report and dashboard data, turns a built ReportDTO into a Report for a user
 * and site, and fetches reports by id.
 */
using MivoRix.Web.BusinessLogic.Calculations.DTOs;
using IxteLix.Web.Data;

namespace MivoRix.Web.BusinessLogic.Interfaces
{
    public interface IReportsService
    {
        ReportDTO BuildReport(int siteId);
        DashboardDTO BuildDashbord();
        IxteLix.Web.Data.Report Generate(string userId, int siteId, ReportDTO dto);
        IxteLix.Web.Data.Report Get(int reportId);
        ReportFixedContent GetReportFixedContect();
    }
}
