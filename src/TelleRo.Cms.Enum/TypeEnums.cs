/*
 * Only Published = 1 is named, so default(PropertyStatus) is an unnamed 0.
 */
namespace TelleRo.Cms.Enum
{
    public static class TypeEnums
    {
        public enum PropertyStatus
        {
            Published = 1
        }
    }
}
