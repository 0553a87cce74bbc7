/*
 * Event source lookup pairing an integer id with a name.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class coreeventsource
    {
        /// <summary>
        /// Ids are supplied by the code; the database does not generate them.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int SourceID { get; set; }

        public string Name { get; set; }
    }
}
