/*
 * Holds one patient test record for display, with both dates kept as strings.
 */
namespace Rennovik.ViewModel
{
    public class ListTest
    {
        public string Key { get; set; }
        public string Name { get; set; }
        public string PassportNumber { get; set; }
        public string TestName { get; set; }
        public string ExamDate { get; set; }
        public string ResultDate { get; set; }
    }
}
