// Stand-in for the Rhino host program (RhinoCommon's RhinoApp), not Rhino itself: the command line
// is this process's standard output, and the host raises Idle and KeyboardEvent itself.
using System;
using Rhino.Commands;

namespace Rhino
{
    public static class RhinoApp
    {
        public delegate void KeyboardHookEvent(int key);

        public static event EventHandler Idle;

        public static event KeyboardHookEvent KeyboardEvent;

        public static Version Version { get; } = new Version(7, 0);

        public static void WriteLine(string message)
        {
            Console.WriteLine(message);
        }

        /// <summary>Runs a plug-in command by its English name, as typed at the command line.</summary>
        public static bool ExecuteCommand(RhinoDoc document, string commandName)
        {
            Command command = Command.Find(commandName);
            if (command == null)
            {
                WriteLine("Unknown command: " + commandName);
                return false;
            }
            Command.Run(document, command.EnglishName, () => command.Execute(document));
            return true;
        }

        /// <summary>
        /// Host side: one of Rhino's own commands (Undo, Drag, CopyToClipboard, Paste, Rotate),
        /// which are not rebuilt here; work does to the document what that command does.
        /// </summary>
        public static void RunBuiltInCommand(RhinoDoc document, string englishName, Action work)
        {
            Command.Run(document, englishName, () =>
            {
                work();
                return Result.Success;
            });
        }

        /// <summary>Host side: Rhino has nothing else to do.</summary>
        public static void RaiseIdle()
        {
            Idle?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>Host side: a key went down (18 is Alt).</summary>
        public static void RaiseKeyboardEvent(int key)
        {
            KeyboardEvent?.Invoke(key);
        }
    }
}
