using Rhino.Geometry;

namespace RhinoPersonObject.SampleCsRectangleGrips
{
    static class SampleCsRectangleHelper
    {
        /// <summary>
        /// True for a closed planar polyline curve of four segments, each at a right angle to the
        /// next.
        /// </summary>
        public static bool IsRectangle(GeometryBase geometry)
        {
            var curve = geometry as Curve;
            if (curve == null || !curve.IsClosed || !curve.IsPlanar() || !curve.TryGetPolyline(out Polyline polyline) || polyline.SegmentCount != 4)
            {
                return false;
            }
            for (int i = 0; i < 4; i++)
            {
                if (!polyline.SegmentAt(i).Direction.IsPerpendicularTo(polyline.SegmentAt((i + 1) % 4).Direction))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
