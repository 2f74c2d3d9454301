/*
 * Reads and writes patient records under the Patients node of a Firebase realtime database. The
 * stored JSON is read without its node key, so every read copies that key into the record's Key.
 */
using Firebase.Database;
using Rennovik.Models;

namespace Rennovik.Manager
{
    public class PatientManager
    {
        private readonly FirebaseClient patients;

        public PatientManager(string firebaseClient, string userSerial = null) => patients = new FirebaseClient(firebaseClient).Child("Patients");

        public Task AddPatient(Patient patient) => patients.PostAsync(patient);

        public async Task<List<Patient>> GetAllPatient() =>
            (await patients.OnceAsync<Patient>()).OrderByDescending(a => a.Key).Select(a => { a.Object.Key = a.Key; return a.Object; }).ToList();

        public async Task<Patient> GetOnePatient(string id)
        {
            var patient = await patients.Child(id).OnceSingleAsync<Patient>();
            // A missing node reads as null, so Key is set only when a record exists.
            if (patient != null) patient.Key = id;
            return patient;
        }

        public Task Delete(string id) => patients.Child(id).DeleteAsync();
    }
}
