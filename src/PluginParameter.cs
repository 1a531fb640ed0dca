/*
 * Entity for one plugin setting row: a name and value string per plugin, plus free-text info.
 */
namespace RhinoPersonObject
{
    public partial class PluginParameter
    {
        public int ID { get; set; }
        public string Plugin { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string Info { get; set; }
    }
}
