/*
 * Plain data record for a shipyard: ID, name, server ID, display name.
 */
namespace RhinoPersonObject
{
    public class Shipyard
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int ServerID { get; set; }
        public string UiName { get; set; }
    }
}
