/*
 * Multiscreen mode and master player IP address, both held as strings.
 */
namespace TelleRo.Cms.Dto.Rest.PlayerMultiscreen
{
    public class MultiscreenSettings
    {
        public string MasterPlayerIPAddress { get; set; }

        public string MultiscreenMode { get; set; }
    }
}
