/*
 * Reads sample document rows from the PenChartSampleDoc table, either one by ID or all of them.
 */
using MPenChartEditor.Database.Factory;
using MPenChartEditor.Model.Database;
using System.Collections.Generic;
using System.Linq;

namespace MPenChartEditor.Database.DAO
{
    public class PenChartSampleDocDao
    {
        /// <summary>
        /// The id is written inside single quotes, and null is returned when no row matches.
        /// </summary>
        public PenChartSampleDoc Get(int id)
        {
            return QueryFactory.Get<PenChartSampleDoc>($"SELECT * FROM PenChartSampleDoc WHERE ID = '{id}'").FirstOrDefault();
        }

        public IEnumerable<PenChartSampleDoc> GetAll()
        {
            return QueryFactory.Get<PenChartSampleDoc>(GetAllQuery());
        }

        private static string GetAllQuery()
        {
            return "SELECT * FROM PenChartSampleDoc;";
        }
    }
}
