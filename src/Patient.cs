/*
 * A stored patient: test details, real DateTime dates and QR code bytes.
 */
namespace Rennovik.Models
{
    public class Patient
    {
        /// <summary>
        /// Filled by PatientManager from the database node's key after each read.
        /// </summary>
        public string Key { get; set; }
        public string Name { get; set; }
        public string PassportNumber { get; set; }
        public string TestName { get; set; }
        public DateTime ExamDate { get; set; }
        public DateTime ResultDate { get; set; }
        public byte[] QR { get; set; }
    }
}
