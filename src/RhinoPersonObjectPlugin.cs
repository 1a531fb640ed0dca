/*
 * A Rhino plug-in loaded at startup that refuses to load without a passing PC license check and
 * hooks csEventHandler onto Rhino events at the first idle. OnLoad runs the check through the
 * license form and makes sure the local TorveFen folder exists. The constructor subscribes OnIdle,
 * and every document open subscribes it again. OnIdle checks the stored license text against the
 * database, re-attaches the command, selection, replace and transform handlers, then unsubscribes
 * itself.
 */
using System;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.PlugIns;
using DudeLicense;
using QLicense;
using RhinoPersonObject.Logic.Handlers;
using RhinoPersonObject.View.Forms;
using Environment = System.Environment;

namespace RhinoPersonObject
{
    public class RhinoPersonObjectPlugin : PlugIn
    {
        public RhinoPersonObjectPlugin()
        {
            Instance = this;
            RhinoApp.Idle += OnIdle;
            RhinoDoc.EndOpenDocument += OnEndOpenDocument;
        }

        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            var license = controlLicense("PCLicense");
            if (license != LoadReturnCode.Success)
                return license;

             return LoadReturnCode.Success;
        }

        /// <summary>
        /// Shared license state filled in by the license forms: days left as an invariant-culture
        /// string, the license path taken, and the Base64 license text read from disk.
        /// </summary>
        internal static string remainingDays = null;
        internal static string licenseType;
        internal static string licText = "";

        /// <summary>
        /// Finds the License row whose LicBase64 equals the text. No row gives false, a row gives
        /// its isActive flag, and any exception from the query gives true.
        /// </summary>
        private bool licenseIsActive(string licText)
        {
            using (var entities = new generalEntities())
            {
                try
                {
                    var LicId = entities.License.FirstOrDefault(r => r.LicBase64 == licText);

                    if (LicId==null)
                    {
                        return false;
                    }
                    else
                    {
                        return LicId.isActive;
                    }
                    
                }
                catch (Exception ex)
                {
                    return true;
                }
            }

            
        }

        /// <summary>
        /// "CloudLicense" fails without a dialog, and "PCLicense" needs checkLicense to pass before
        /// the folder is created; any other value loads.
        /// </summary>
        private LoadReturnCode controlLicense(string licType)
        {
            licenseType = licType;
            if(licType == "CloudLicense")
            {
                return LoadReturnCode.ErrorNoDialog;
            }
            else if (licType == "PCLicense")
            {
                if (!checkLicense())
                    return LoadReturnCode.ErrorShowDialog;

                string userFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TorveFen");

                if (!Directory.Exists(userFolder))
                {
                    // TorveFen klasörünü oluştur
                    Directory.CreateDirectory(userFolder);
                }
                return LoadReturnCode.Success;
            }
            else
                return LoadReturnCode.Success;
        }

        /// <summary>
        /// The form is never shown here; its static cert flag, set by controlLicense, is the
        /// result.
        /// </summary>
        private bool checkLicense()
        {
            var licenseControl = new FormLicenseInfoControl();
            licenseControl.controlLicense();
            return FormLicenseInfoControl.cert;
        }

        private void OnIdle(object sender, EventArgs e)
        {
            if (licenseType == "PCLicense")
            {
                if (!licenseIsActive(licText))
                {
                    while (true)
                    {
                        csLogger.msgBox("License is deactivated! Please close Rhino and delete plugin files from below paths!\n\nC:\\Program Files\\Common Files\\McNeel\\Rhinoceros\\6.0\\Plug-ins" +
                            "\r\n\r\nC:\\Users\\YOUR_USERNAME\\AppData\\Roaming\\McNeel\\Rhinoceros\\6.0\\Plug-ins\r\n\r\nC:\\Program Files\\Common Files\\McNeel\\Rhinoceros\\7.0\\Plug-ins" +
                            "\r\n\r\nC:\\Users\\YOUR_USERNAME\\AppData\\Roaming\\McNeel\\Rhinoceros\\7.0\\Plug-ins");
                    }
                }
            }

            // Removing each handler before adding it keeps a single subscription per event, even
            // though OnIdle runs again after every document open.
            Command.BeginCommand -= csEventHandler.onBeginCommand;
            Command.BeginCommand += csEventHandler.onBeginCommand;
            Command.EndCommand -= csEventHandler.onEndCommand;
            Command.EndCommand += csEventHandler.onEndCommand;
            RhinoDoc.SelectObjects -= csEventHandler.onSelect;
            RhinoDoc.SelectObjects += csEventHandler.onSelect;
            RhinoDoc.ReplaceRhinoObject -= csEventHandler.OnReplaceRhinoObject;
            RhinoDoc.ReplaceRhinoObject += csEventHandler.OnReplaceRhinoObject;
            RhinoDoc.BeforeTransformObjects -= csEventHandler.onRotate;
            RhinoDoc.BeforeTransformObjects += csEventHandler.onRotate;

            // Unsubscribing makes this body run once per subscription.
            RhinoApp.Idle -= OnIdle;
        }

        private void OnEndOpenDocument(object sender, EventArgs e)
        {
            RhinoApp.Idle += OnIdle;
        }

        public static RhinoPersonObjectPlugin Instance { get; private set; }

        public override PlugInLoadTime LoadTime { get { return PlugInLoadTime.AtStartup; } }
    }
}
