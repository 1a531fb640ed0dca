/*
 * Plain data record with the same four fields as Shipyard: ID, name, server ID and a UI display
 * name.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace RhinoPersonObject
{
    public class Shipyards
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int ServerID { get; set; }
        public string UiName { get; set; }
    }
}
