/*
 * Plain data record for a feedback message: plugin, email, text, company ID and license duration,
 * keyed by ID.
 */
namespace RhinoPersonObject
{
    public class UserFeedback
    {
        public int ID { get; set; }
        public string Plugin { get; set; }
        public string Email { get; set; }
        public string Message { get; set; }
        public int CompanyID { get; set; }
        public int LicenseDuration { get; set; }
    }
}
