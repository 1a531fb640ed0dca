using System.Windows.Forms;
using Rhino;

namespace RhinoPersonObject.Logic.Handlers
{
    /// <summary>
    /// Messages of the plug-in: log writes a line to Rhino's command line, msgBox shows a message box.
    /// </summary>
    internal static class csLogger
    {
        internal static void log(string message)
        {
            RhinoApp.WriteLine(message);
        }

        internal static void msgBox(string message)
        {
            MessageBox.Show(message, "TorveFen", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
    }
}
