/*
 * Row of survey answer results with answer id, name and count.
 */
namespace TelleRo.WebApi.Data.Models.Surveys
{
    public class PcSurveyAnswerResult
    {
        public int AnswerId { get; set; }

        public string Name { get; set; }

        public int Count { get; set; }
    }
}
