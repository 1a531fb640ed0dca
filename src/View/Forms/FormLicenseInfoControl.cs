/*
 * Decides at load time whether a valid license is on disk, and otherwise runs activation.
 * controlLicense reads license.lic from the local TorveFen folder and parses it with the embedded
 * public key. A Valid result sets the static cert flag, logs the expiry and publishes
 * remainingDays and licText to the plug-in. Any other result, a missing file included, shows the
 * error, opens FormActivation modally, copies its cert result and calls Application.Exit.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using DudeLicense;
using QLicense;
using QLicense.Windows.Controls;
using RhinoPersonObject.Logic.Handlers;
using RhinoPersonObject.Properties;
using Rhino;
using System.Linq;


namespace RhinoPersonObject.View.Forms
{
    public partial class FormLicenseInfoControl : Form
    {
        /// <summary>
        /// Read by the plug-in's checkLicense right after controlLicense returns; it becomes true
        /// only for a valid license file or a successful activation.
        /// </summary>
        internal static bool cert = false;
        internal static string licText = "";

        private byte[] _certPubicKeyData;
        private LicenseInfoControl licInfo;
        private System.ComponentModel.IContainer components = null;

        public FormLicenseInfoControl()
        {
            InitializeComponent();
        }

        internal void controlLicense()
        {
            MyLicense license = null;
            string licInfo = "";
            string strErrorMessage = string.Empty;
            LicenseStatus result = LicenseStatus.Undefined;

            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            using (new MemoryStream())
            {
                this._certPubicKeyData = Resources.DudeLicenseVerify;
            }

            string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string userFolder = Path.Combine(appDataPath, "TorveFen");
            string licPath = Path.Combine(userFolder, "license.lic");

            // A missing file takes the same failure path as an invalid one, with status
            // NotActivated.
            if (File.Exists(licPath))
            {
                licInfo = File.ReadAllText(licPath);
                license = (MyLicense)
                          LicenseHandler.ParseLicenseFromBASE64String(typeof(MyLicense), licInfo,
                      this._certPubicKeyData, out result, out strErrorMessage);
            }
            else
            {
                result = LicenseStatus.NotActivated;
                strErrorMessage = "Your copy of this application is not activated";
            }


            switch (result)
            {
                case LicenseStatus.Valid:
                    cert = true;
                    // More than 3650 days left is logged as a lifetime license; LicenseDays 36500
                    // qualifies, while 365 logs the expiry date.
                    if((license.CreateDateTime + TimeSpan.FromDays(license.LicenseDays)) - DateTime.Now > TimeSpan.FromDays(3650))
                        csLogger.log("Lifetime license recognized");
                    else
                    csLogger.log("License is valid until " + (license.CreateDateTime + TimeSpan.FromDays(license.LicenseDays)).ToString("dd.MM.yyyy"));
                    // Whole days left as an invariant-culture string, the same formula
                    // FormActivation uses after activation.
                    RhinoPersonObjectPlugin.remainingDays = ((license.CreateDateTime + TimeSpan.FromDays(license.LicenseDays)) - DateTime.Now).Days.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    RhinoPersonObjectPlugin.licText = licInfo;
                    break;
                default:
                    cert = false;
                    MessageBox.Show(new Form {TopMost = true}, strErrorMessage, "TorveFen", MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);
                    using (var fimf = new FormActivation())
                    {
                        fimf.TopMost = true;
                        fimf.BringToFront();
                        // Hands the same public key on to the dialog's activation control.
                        fimf.CertificatePublicKeyData = this._certPubicKeyData;
                        fimf.ShowDialog();

                        // FormActivation.cert is static and false by default, so closing the
                        // dialog without OK or Cancel keeps whatever it last held.
                        cert = FormActivation.cert;
                        Application.Exit();
                    }

                    break;
            }
        }


        private bool licenseIsActive(string licText)
        {
            using (var entities = new generalEntities())
            {
                var LicId = entities.License.Where(r => r.LicBase64 == licText).FirstOrDefault();

                if (LicId == null)
                {
                    return false;
                }
                else
                {
                    return LicId.isActive;
                }
            }
        }

        private void FormLicenseInfoControl_Load(object sender, EventArgs e)
        {
            
        }

        private void FormLicenseInfoControl_Shown(object sender, EventArgs e)
        {
            controlLicense();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.licInfo = new LicenseInfoControl();
            this.SuspendLayout();
            // 
            // licInfo
            // 
            this.licInfo.DateFormat = null;
            this.licInfo.DateTimeFormat = null;
            this.licInfo.Location = new System.Drawing.Point(12, 12);
            this.licInfo.Name = "licInfo";
            this.licInfo.Size = new System.Drawing.Size(300, 300);
            this.licInfo.TabIndex = 1;
            // 
            // FormLicenseInfoControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(323, 323);
            this.Controls.Add(this.licInfo);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormLicenseInfoControl";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "License Info Control";
            this.Load += new EventHandler(this.FormLicenseInfoControl_Load);
            this.Shown += new EventHandler(this.FormLicenseInfoControl_Shown);
            this.ResumeLayout(false);
        }
    }
}
