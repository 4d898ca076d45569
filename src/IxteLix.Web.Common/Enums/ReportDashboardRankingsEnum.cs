/*
 * Dashboard ranking bands valued 0 to 2, each carrying its display text in a Description
 * attribute.
 */
using System.ComponentModel;

namespace IxteLix.Web.Common.Enums
{
    public enum ReportDashboardRankingsEnum
    {
        [Description("Below Average")]
        BelowAverage = 0,
        [Description("In Line")]
        InLine = 1,
        [Description("Above Average")]
        AboveAverage = 2
    }
}
