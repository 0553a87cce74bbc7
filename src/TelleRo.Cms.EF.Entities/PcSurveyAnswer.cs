/*
 * Answer option row with an integer key and a name.
 */
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities
{
    public class PcSurveyAnswer
    {
        [Key]
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
