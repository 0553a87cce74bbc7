/*
 * Screen orientation lookup row with an id and a name.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class PlayerScreenOrientation
    {
        /// <summary>
        /// DatabaseGenerated(None) means ids are set by the code, not generated by the database.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long Id { get; set; }

        public string Name { get; set; }
    }
}
