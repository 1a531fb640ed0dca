/*
 * Plain data record for a user: ID, full name, FirstLetters.
 */
namespace RhinoPersonObject
{
    public class User
    {
        public int ID { get; set; }
        public string FullName { get; set; }
        public string FirstLetters { get; set; }
    }
}
