// Stand-in for the Rhino host program (RhinoCommon's Rhino.Commands), not Rhino itself: commands
// are created by the host when their plug-in loads and run by English name.
using System;
using System.Collections.Generic;

namespace Rhino.Commands
{
    public enum Result
    {
        Success,
        Cancel,
        Nothing,
        Failure
    }

    public enum RunMode
    {
        Interactive,
        Scripted
    }

    public enum Style
    {
        None,
        ScriptRunner
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CommandStyleAttribute : Attribute
    {
        public CommandStyleAttribute(Style styles)
        {
            Styles = styles;
        }

        public Style Styles { get; }
    }

    public class CommandEventArgs : EventArgs
    {
        internal CommandEventArgs(string englishName, Result result)
        {
            CommandEnglishName = englishName;
            CommandResult = result;
        }

        public string CommandEnglishName { get; }

        public Result CommandResult { get; }
    }

    public abstract class Command
    {
        private static readonly Dictionary<string, Command> commands = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);

        public static event EventHandler<CommandEventArgs> BeginCommand;

        public static event EventHandler<CommandEventArgs> EndCommand;

        public abstract string EnglishName { get; }

        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

        internal Result Execute(RhinoDoc doc)
        {
            // Always Interactive in this stub; Rhino passes Scripted when a command runs from a
            // script or with a leading hyphen.
            return RunCommand(doc, RunMode.Interactive);
        }

        internal static void Register(Command command)
        {
            commands[command.EnglishName] = command;
        }

        internal static Command Find(string englishName)
        {
            commands.TryGetValue(englishName, out Command command);
            return command;
        }

        /// <summary>
        /// Raises BeginCommand, runs the command with the document's IsCommandRunning set, then
        /// raises EndCommand with its result.
        /// </summary>
        internal static Result Run(RhinoDoc doc, string englishName, Func<Result> work)
        {
            BeginCommand?.Invoke(null, new CommandEventArgs(englishName, Result.Nothing));
            Result result;
            doc.IsCommandRunning = true;
            try
            {
                result = work();
            }
            finally
            {
                doc.IsCommandRunning = false;
            }
            EndCommand?.Invoke(null, new CommandEventArgs(englishName, result));
            return result;
        }
    }
}
