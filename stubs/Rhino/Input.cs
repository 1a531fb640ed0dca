// Stand-in for the Rhino host program (RhinoCommon's Rhino.Input), not Rhino itself: input is
// typed at the command line, one line on standard input: "x,y,z" for a point, an object's id for
// an object; an empty line or the end of input cancels.
using System;
using System.Globalization;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Input
{
    public enum GetResult
    {
        Cancel,
        Nothing,
        Point
    }

    public static class RhinoGet
    {
        public static Result GetOneObject(string prompt, bool acceptNothing, ObjectType filter, out ObjRef rhObject)
        {
            RhinoApp.WriteLine(prompt);
            rhObject = null;
            if (!Guid.TryParse(Console.In.ReadLine() ?? "", out Guid id) || RhinoDoc.ActiveDoc.Objects.Find(id) == null)
            {
                return Result.Cancel;
            }
            rhObject = new ObjRef(id);
            return Result.Success;
        }
    }
}

namespace Rhino.Input.Custom
{
    public class GetPointDrawEventArgs : EventArgs
    {
        internal GetPointDrawEventArgs(Point3d currentPoint)
        {
            CurrentPoint = currentPoint;
            Display = new DisplayPipeline();
        }

        public Point3d CurrentPoint { get; }

        public DisplayPipeline Display { get; }
    }

    public class GetPoint
    {
        private string prompt = "";
        private Point3d point = Point3d.Unset;
        private Result result = Result.Cancel;

        public event EventHandler<GetPointDrawEventArgs> DynamicDraw;

        public void SetCommandPrompt(string prompt)
        {
            this.prompt = prompt;
        }

        /// <summary>In Rhino this draws a line from the base point to the cursor: nothing here.</summary>
        public void SetBasePoint(Point3d basePoint, bool showDistanceInStatusBar)
        {
        }

        /// <summary>In Rhino this keeps the cursor on the curve; typed points are taken as typed.</summary>
        public bool Constrain(Curve curve, bool allowPickingPointOffObject)
        {
            return curve != null;
        }

        /// <summary>Reads "x,y,z"; the point is drawn (DynamicDraw) before it is taken.</summary>
        public GetResult Get()
        {
            RhinoApp.WriteLine(prompt);
            string[] parts = (Console.In.ReadLine() ?? "").Split(',');
            var values = new double[3];
            result = Result.Cancel;
            if (parts.Length != 3)
            {
                return GetResult.Cancel;
            }
            for (int i = 0; i < 3; i++)
            {
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
                {
                    return GetResult.Cancel;
                }
            }
            point = new Point3d(values[0], values[1], values[2]);
            DynamicDraw?.Invoke(this, new GetPointDrawEventArgs(point));
            result = Result.Success;
            return GetResult.Point;
        }

        public Point3d Point()
        {
            return point;
        }

        public Result CommandResult()
        {
            return result;
        }
    }

    public class GetObject
    {
        /// <summary>Decides whether an object may be picked; every object may by default.</summary>
        public virtual bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
        {
            return true;
        }
    }
}
