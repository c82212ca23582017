/*
 * Looks up one patient by CNO, returning the PATIENT column a second time under the name NAME
 * alongside all other columns.
 */
using MPenChartEditor.Database.Factory;
using MPenChartEditor.Model.Database;
using MPenChartEditor.Util;
using System.Linq;

namespace MPenChartEditor.Database.DAO
{
    public class PatientDao
    {
        public Patient GetPatient(string patientNumber)
        {
            return QueryFactory.Get<Patient>($"SELECT PATIENT AS NAME, * FROM PATIENT WHERE CNO = {DatabaseUtil.QuotedString(patientNumber)}").SingleOrDefault();
        }
    }
}
