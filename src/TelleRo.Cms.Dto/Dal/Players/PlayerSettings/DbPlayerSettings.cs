/*
 * Player settings that extend the base PlayerSettings with API reports, app and sub-player flags,
 * multiscreen layout and ad media, screen-off, trial, greeting and companion options, a
 * playerconfiguration entity and info-bar CSS. MultiscreenAdMediaCount is an int separate from the
 * MultiscreenAdMedia array, and nothing here keeps the two equal.
 */
using System;
using TelleRo.Cms.Dto.Dal.Music;
using TelleRo.Cms.EF.Entities;

namespace TelleRo.Cms.Dto.Dal.Players.PlayerSettings
{
    public class DbPlayerSettings : TelleRo.WebApi.Data.Models.Players.PlayerSettings, ICloneable
    {
        public DbPlayerApiReports ApiReports { get; set; }

        public bool IsForApp { get; set; }

        public bool IsForSubPlayer { get; set; }

        public bool MultiscreenEnabled { get; set; }

        public ScaleOutput ScaleOutput { get; set; }

        public MultiscreenDisplay MultiscreenDisplay { get; set; }

        public bool TurnOffScreenEnabled { get; set; }

        public int PlayerScreenSelection { get; set; }

        public int TrialDays { get; set; }

        public DateTime TrialEndDate { get; set; }

        public bool AutoGreetingEnabled { get; set; }

        public bool CompanionEnabled { get; set; }

        public int CompanionPivot { get; set; }

        public int CompanionSpeed { get; set; }

        public int MultiscreenAdMediaCount { get; set; }

        public DbMediaFile[] MultiscreenAdMedia { get; set; }

        public string MultiscreenAdMediaDurations { get; set; }

        public string MultiscreenAdColor { get; set; }

        public int MultiscreenAdSpan { get; set; }

        public int MinimumMediaListDurationMinutes { get; set; }

        public bool MultiscreenAdOffline { get; set; }

        public playerconfiguration PlayerConfiguration { get; set; }

        public string InfoBarCss { get; set; }

        /// <summary>
        /// MemberwiseClone copies every field, base ones included, but only shallowly: ApiReports,
        /// MultiscreenDisplay, MultiscreenAdMedia and PlayerConfiguration stay shared, so changing
        /// one through the copy changes the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
