/*
 * One value per player and property: the key is PLAYER_ID then PROPERTY_ID, and PROPERTY_ID also
 * serves as the foreign key to lookup_properties.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class playerproperty
    {
        [Key, Column(Order = 0)]
        public Guid PLAYER_ID { get; set; }

        [Key, Column(Order = 1), DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int PROPERTY_ID { get; set; }

        public string PropertyValue { get; set; }

        [ForeignKey(nameof(PROPERTY_ID))]
        public virtual lookup_properties lookup_properties { get; set; }
    }
}
