/*
 * The four age bands of DbVisitorStatisticsByAge, split again by gender into eight read-only
 * DbCountWithAge collections, Female then Male. An entry holds no gender itself; the gender is
 * known only from the property it sits in.
 */
using System.Collections.Generic;

namespace TelleRo.Cms.Dto.Dal.VisitorStatistics
{
    public class DbVisitorStatisticsByAgeAndGender
    {
        public IReadOnlyCollection<DbCountWithAge> FemaleChildren { get; set; }

        public IReadOnlyCollection<DbCountWithAge> FemaleTeens { get; set; }

        public IReadOnlyCollection<DbCountWithAge> FemaleMiddleAge { get; set; }

        public IReadOnlyCollection<DbCountWithAge> FemaleElders { get; set; }

        public IReadOnlyCollection<DbCountWithAge> MaleChildren { get; set; }

        public IReadOnlyCollection<DbCountWithAge> MaleTeens { get; set; }

        public IReadOnlyCollection<DbCountWithAge> MaleMiddleAge { get; set; }

        public IReadOnlyCollection<DbCountWithAge> MaleElders { get; set; }
    }
}
