/*
 * Plain data record with the same fields as Version: ID, plugin name, version number string and
 * info text.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace RhinoPersonObject
{
    public class Versions
    {
        public int ID { get; set; }
        public string Plugin { get; set; }
        public string Number { get; set; }
        public string Info { get; set; }
    }
}
