/*
 * Reads every row of the SYMPTOMCODE table, unfiltered and unordered, as SymptomCode objects.
 */
using System.Collections.Generic;
using MPenChartEditor.Database.Factory;
using MPenChartEditor.Model.Database;

namespace MPenChartEditor.Database.DAO
{
    public class SymptomCodeDao
    {
        public IEnumerable<SymptomCode> GetAll()
        {
            return QueryFactory.Get<SymptomCode>("SELECT * FROM SYMPTOMCODE");
        }
    }
}
