/*
 * Role names as string constants; being const, their values are compiled into each caller.
 */
namespace IxteLix.Web.Common
{
    public static class UserRolesEnum
    {
        public const string ADMINISTRATOR = "Administrator";
        public const string USER = "User";
    }
}
