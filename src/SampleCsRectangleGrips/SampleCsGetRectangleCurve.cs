/*
 * Limits an object pick to geometry that SampleCsRectangleHelper.IsRectangle accepts, so only
 * rectangles can be selected.
 */
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.DocObjects;

namespace RhinoPersonObject.SampleCsRectangleGrips
{
    class SampleCsGetRectangleCurve :GetObject
    {
        public override bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
        {
            return SampleCsRectangleHelper.IsRectangle(geometry);
        }
    }
}
