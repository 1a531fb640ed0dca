/*
 * Plain data record with the same fields as User: ID, full name and FirstLetters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace RhinoPersonObject
{
    public class Users
    {
        public int ID { get; set; }
        public string FullName { get; set; }
        public string FirstLetters { get; set; }
    }
}
