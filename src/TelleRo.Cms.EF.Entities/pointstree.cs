/*
 * Tree node keyed by PointsTreeID with a nullable parent link.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities
{
    public class pointstree
    {
        [Key]
        public Guid PointsTreeID { get; set; }

        public Guid? ParentID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Each call builds a fresh node whose ID and ParentID are both Guid.Empty, so its parent
        /// is itself rather than null.
        /// </summary>
        public static pointstree GetSuperUserRootNode()
        {
            return new pointstree { PointsTreeID = Guid.Empty, ParentID = Guid.Empty, Name = string.Empty };
        }
    }
}
