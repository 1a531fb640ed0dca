/*
 * Plain data record carrying a byte blob tagged with plugin, standard, type and name, keyed by an
 * integer ID.
 */
using Rhino.Geometry;

namespace RhinoPersonObject
{
    public class Serialized
    {
        public int ID { get; set; }
        public string Plugin { get; set; }
        public string Standard { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public byte[] Data { get; set; }

        public Serialized()
        {
        }
    }

}
