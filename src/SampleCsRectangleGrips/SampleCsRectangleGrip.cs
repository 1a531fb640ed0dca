/*
 * A custom grip for rectangle corners that starts active and describes itself as "rectangle point"
 * or, in plural, "rectangle points".
 */
using Rhino.DocObjects.Custom;

namespace RhinoPersonObject.SampleCsRectangleGrips
{
    public class SampleCsRectangleGrip :CustomGripObject
    {
        public bool Active { get; set; }

        public SampleCsRectangleGrip()
        {
            this.Active = true;
        }

        public override string ShortDescription(bool plural)
        {
            return plural ? "rectangle points" : "rectangle point";
        }
    }
}
