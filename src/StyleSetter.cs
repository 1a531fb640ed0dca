/*
 * Registers the Eto style "Transpar2", which casts the panel's native control to a WPF Window and
 * makes it transparent, half opaque and topmost.
 */
using Eto.Forms;
using System.Windows.Media;

namespace RhinoPersonObject
{
    public static class StyleSetter
    {
        public static void SetStyles()
        {
            Eto.Style.Add<Panel>("Transpar2", control =>
            {
                var w = (System.Windows.Window)control.ControlObject;
                w.AllowsTransparency = true;
                w.Background = Brushes.Transparent;
                w.Opacity = 0.5;
                w.Topmost = true;

            });
        }
    }
}
