/*
 * Electric vehicle categories with fixed integer values 1 through 3.
 */
namespace IxteLix.Web.Common.Enums
{
    public enum ElectrictTypesEnum
    {
        PureElectric = 1,
        PlugInHybrid = 2,
        RangeExtender = 3
    }
}
