/*
 * Screen orientation lookup row with a long id and a name.
 */
namespace TelleRo.WebApi.Data.Players.Models
{
    public class DbPlayerScreenOrientation
    {
        public long Id { get; set; }

        public string Name { get; set; }
    }
}
