// Stand-in for the Rhino host program (RhinoCommon's Rhino.PlugIns), not Rhino itself: the host
// loads a plug-in by calling OnLoad, and creates its commands when the load succeeds.
using System;
using System.Linq;
using Rhino.Commands;

namespace Rhino.PlugIns
{
    public enum LoadReturnCode
    {
        Success,
        ErrorShowDialog,
        ErrorNoDialog
    }

    public enum PlugInLoadTime
    {
        WhenNeeded,
        AtStartup
    }

    public abstract class PlugIn
    {
        public virtual PlugInLoadTime LoadTime
        {
            get { return PlugInLoadTime.WhenNeeded; }
        }

        protected virtual LoadReturnCode OnLoad(ref string errorMessage)
        {
            return LoadReturnCode.Success;
        }

        /// <summary>Host side: loads the plug-in as Rhino does.</summary>
        public LoadReturnCode Load(ref string errorMessage)
        {
            LoadReturnCode code = OnLoad(ref errorMessage);
            if (code == LoadReturnCode.Success)
            {
                CreateCommands();
            }
            return code;
        }

        /// <summary>Host side: creates one instance of each command class of the plug-in.</summary>
        public void CreateCommands()
        {
            foreach (Type type in GetType().Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Command)) && !t.IsAbstract))
            {
                Command.Register((Command)Activator.CreateInstance(type));
            }
        }
    }
}
