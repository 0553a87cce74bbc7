namespace TelleRo.Cms.EF.Entities
{
    public enum CopyrightEnum
    {
        Child,
        Entscheider,
        Mankeel,
        Orbital
    }
}
