/*
 * Ties a status code, a location and optional start and end dates to a playlist.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class Property
    {
        public Guid Id { get; set; }

        public int Status { get; set; }

        /// <summary>
        /// Both dates are nullable, so either bound may be missing.
        /// </summary>
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string Location { get; set; }

        public Guid PlaylistId { get; set; }
    }
}
