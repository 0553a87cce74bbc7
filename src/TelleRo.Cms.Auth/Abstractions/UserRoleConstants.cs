/*
 * Role name constants; SuperUser is the only one, held as a string.
 */
namespace TelleRo.Cms.Auth.Abstractions
{
    public static class UserRoleConstants
    {
        public const string SuperUser = "SuperUser";
    }
}
