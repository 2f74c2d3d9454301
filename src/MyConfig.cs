/*
 * Settings bound from the MyConfig configuration section at startup.
 */
namespace Specialist_medical.Models
{
    public class MyConfig
    {
        public string FirebaseClient { get; set; }
    }
}
