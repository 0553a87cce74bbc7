/*
 * Its only member is valued 1, so the default 0 names no member.
 */
namespace TelleRo.Cms.EF.Entities
{
    public enum SupPlatCopyType
    {
        CHiLD = 1
    }
}
