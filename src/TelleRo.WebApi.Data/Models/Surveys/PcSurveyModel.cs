/*
 * Survey model exposing its answers directly as PcSurveyAnswer entities; Answers is null until
 * assigned.
 */
using System;
using System.Collections.Generic;
using TelleRo.Cms.EF.Entities;

namespace TelleRo.WebApi.Data.Models.Surveys
{
    public class PcSurveyModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Text { get; set; }

        public DateTime UpdatedUtc { get; set; }

        public List<PcSurveyAnswer> Answers { get; set; }
    }
}
