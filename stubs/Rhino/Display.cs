// Stand-in for the Rhino host program (RhinoCommon's display, grips and UI types), not Rhino
// itself: there is no viewport, so nothing is drawn.
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    public class DisplayPipeline
    {
        public void DrawBrepWires(Brep brep, Color color)
        {
        }
    }
}

namespace Rhino.DocObjects.Custom
{
    public abstract class CustomGripObject
    {
        public virtual string ShortDescription(bool plural)
        {
            return plural ? "grips" : "grip";
        }
    }
}

namespace Rhino.UI
{
    /// <summary>Rhino's UI namespace, which the plug-in imports; none of its members is called.</summary>
    internal static class NamespaceDoc
    {
    }
}
