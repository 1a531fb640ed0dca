// The host's part, as Rhino does it around a plug-in: an active document, the plug-in created and
// loaded, Idle raised, then command names typed on standard input run until the end of input.
using System;
using Rhino;
using Rhino.PlugIns;
using RhinoPersonObject;

namespace RhinoHost
{
    public static class Program
    {
        [STAThread]
        public static int Main()
        {
            RhinoDoc.New();
            var plugIn = new RhinoPersonObjectPlugin();
            string errorMessage = "";
            LoadReturnCode code = plugIn.Load(ref errorMessage);
            if (code != LoadReturnCode.Success)
            {
                Console.WriteLine($"Unable to load RhinoPersonObject: {code} {errorMessage}");
                return 1;
            }
            RhinoApp.RaiseIdle();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0)
                {
                    RhinoApp.ExecuteCommand(RhinoDoc.ActiveDoc, line.Trim());
                }
            }
            return 0;
        }
    }
}
