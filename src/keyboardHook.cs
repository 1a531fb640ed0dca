/*
 * Sets altKeyFlag when RhinoApp.KeyboardEvent reports key code 18 and clears it on any other key.
 * StartListening and StopListening attach and detach that handler.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using System.Data.SqlClient;


namespace RhinoPersonObject
{
    internal class keyboardHook
    {
        internal static bool altKeyFlag = false;
        internal static void KeyboardEventHandler(int key)
        {
            if (key == 18)
            {
                altKeyFlag = true;
            }
            else { altKeyFlag = false; }
        }

        public static void StartListening()
        {
            RhinoApp.KeyboardEvent += KeyboardEventHandler;
        }

        public static void StopListening()
        {
            RhinoApp.KeyboardEvent -= KeyboardEventHandler;
        }
    }
}
