/*
 * Holds text criteria for finding player updates. Its fields mirror the string fields of
 * PlayerUpdateDto except Filename and Description.
 */
namespace TelleRo.WebApi.Data.Models.RemoteControl
{
    public class PlayerUpdateDtoFilter
    {
        public string Type { get; set; }

        public string Version { get; set; }

        public string ReleaseType { get; set; }

        public string PlayerType { get; set; }

        public string OsType { get; set; }

        public string OsArch { get; set; }

        public string OsVersion { get; set; }

        public string Checksum { get; set; }
    }
}
