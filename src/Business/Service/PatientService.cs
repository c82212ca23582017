/*
 * Looks up one patient by patient number, passing the call straight to PatientDao and returning
 * its result unchanged.
 */
using MPenChartEditor.Database.DAO;
using MPenChartEditor.Model.Database;

namespace MPenChartEditor.Business.Service
{
    public class PatientService
    {
        private readonly PatientDao _patientDao = new PatientDao();
        public Patient GetPatient(string patientNumber)
        {
            return _patientDao.GetPatient(patientNumber);
        }
    }
}
