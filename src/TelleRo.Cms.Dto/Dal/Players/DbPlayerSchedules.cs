/*
 * Named, colored schedule of a client with a Start–End time of day and day flags. Unlike a bool[]
 * indexed by DayOfWeek, where Sunday is 0, these flags are named Mon to Sun, so conversions must
 * map by name, not position; All is a separate flag.
 */
using System;

namespace TelleRo.Cms.Dto.Dal.Players
{
    public class DbPlayerSchedules
    {
        public Guid Id { get; set; }

        public Guid? ClientId { get; set; }

        public string Name { get; set; }

        public TimeSpan Start { get; set; }

        public TimeSpan End { get; set; }

        public string Color { get; set; }

        public bool All { get; set; }

        public bool Mon { get; set; }

        public bool Tue { get; set; }

        public bool Wed { get; set; }

        public bool Thu { get; set; }

        public bool Fri { get; set; }

        public bool Sat { get; set; }

        public bool Sun { get; set; }

        public bool Process { get; set; }

        public bool PlSchedule { get; set; }
    }
}
