/*
 * Charger speed categories with fixed values 1 to 4; rapid chargers come in two separate members.
 */
namespace IxteLix.Web.Common.Enums
{
    public enum ChargerConnectionEnum
    {
        Slow = 1,
        Fast = 2,
        RapidTesla = 3,
        RapidNonTesla = 4
    }
}
