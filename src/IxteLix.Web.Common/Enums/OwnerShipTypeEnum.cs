/*
 * Ownership categories with values 1 and 2; zero matches neither member.
 */
namespace IxteLix.Web.Common.Enums
{
    public enum OwnerShipTypeEnum
    {
        Company = 1,
        Private = 2
    }
}
