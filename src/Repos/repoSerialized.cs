using System.Linq;

namespace RhinoPersonObject.Repos
{
    /// <summary>
    /// Reads the figure stored for this plug-in in the Serialized table.
    /// </summary>
    internal static class repoSerialized
    {
        internal static byte[] getObjectData()
        {
            string plugin = "RhinoPersonObject";
            using (var entities = new generalEntities())
            {
                return entities.Serialized.FirstOrDefault(r => r.Plugin == plugin)?.Data;
            }
        }
    }
}
