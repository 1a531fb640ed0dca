/*
 * Activation dialog around a license-activation control, where the user enters a license for the
 * UID shown. On load it records a first-use date in settings, setting the stored date to now when
 * it equals one fixed date. It then picks trial or purchase wording and gives the control the app
 * name, license type and caller's public key. OK validates the license, writes its Base64 text to
 * license.lic, sets the static cert flag, re-parses the file to publish licText and remainingDays,
 * and closes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using QLicense;
using DudeLicense;
using QLicense.Windows.Controls;
using RhinoPersonObject.Properties;
using Rhino;

namespace RhinoPersonObject.View.Forms
{
    public class FormActivation : Form
    {
        /// <summary>
        /// Read by FormLicenseInfoControl after ShowDialog. A successful OK sets it true and a
        /// confirmed Cancel sets it false; closing any other way leaves it unchanged.
        /// </summary>
        internal static bool cert;

        private LicenseActivateControl licActCtrl;
        private LinkLabel linkLabel1;
        private Label label1;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// Must be set before the form loads, because the Load handler copies it into the
        /// activation control.
        /// </summary>
        public byte[] CertificatePublicKeyData { private get; set; }

        private System.ComponentModel.IContainer components = null;

        public FormActivation()
        {
            InitializeComponent();
            Icon = RhinoPersonObject.Properties.Resources.Dude_Ico;
        }

        private void FormActivation_Load(object sender, EventArgs e)
        {
            if(Settings.Default.activateDate == DateTime.ParseExact("01/06/1995", "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture))
            {
                Settings.Default.activateDate = DateTime.Now;
                Settings.Default.Save();
            }

            // More than 29 days since the recorded date switches to the purchase wording; for
            // example, 30 days gives the purchase text and 10 days the trial text.
            if (DateTime.Now - Settings.Default.activateDate > TimeSpan.FromDays(29))
                licActCtrl.setLicenseMsg("Provide the below UID when purchasing the license");
            else
                licActCtrl.setLicenseMsg("Provide the below UID to get free trial license");

            licActCtrl.AppName = "TorveFen";
            licActCtrl.LicenseObjectType = typeof(MyLicense);
            licActCtrl.CertificatePublicKeyData = CertificatePublicKeyData;
            licActCtrl.ShowUID();

            
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(new Form { TopMost = true }, "Are you sure to cancel?", string.Empty,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) ==
                DialogResult.Yes)
            {
                cert = false;
                Close();
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (licActCtrl.ValidateLicense())
            {
                string userFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TorveFen");
                
                if (!Directory.Exists(userFolder))
                {
                    // TorveFen klasörünü oluştur
                    Directory.CreateDirectory(userFolder);
                }
                
                string filePath = Path.Combine(userFolder, "license.lic");

                // This is the same license.lic path that FormLicenseInfoControl reads at startup.
                File.WriteAllText(filePath, licActCtrl.LicenseBASE64String);
                cert = true;

                var lis = File.ReadAllText(filePath);

                var license = (MyLicense)
                            LicenseHandler.ParseLicenseFromBASE64String(typeof(MyLicense), lis,
                        Resources.DudeLicenseVerify, out LicenseStatus status, out string str);

                RhinoPersonObjectPlugin.licText = lis;
                // Whole days until CreateDateTime plus LicenseDays; TimeSpan.Days drops the
                // fraction, so an expiry 19.6 days away gives "19".
                RhinoPersonObjectPlugin.remainingDays = ((license.CreateDateTime + TimeSpan.FromDays(license.LicenseDays)) - DateTime.Now).Days.ToString(System.Globalization.CultureInfo.InvariantCulture);
                MessageBox.Show(new Form { TopMost = true }, "License accepted\n\nExpiration date: " + (license.CreateDateTime + TimeSpan.FromDays(license.LicenseDays)).ToString("dd.MM.yyyy"),
                    string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            }
            else
            {
                // After a failed validation, the runtime-switch instructions appear only under
                // Rhino 8.
                if(Rhino.RhinoApp.Version.Major == 8)
                {
                    MessageBox.Show("You have to follow below steps to change .NET selection of Rhino 8 to use ValvivelSoftware Plugins:\n\n- Start Rhino for Windows\n\n- Type the command SetDotNetRuntime\n\n- Select the Runtime option\n\n- Set the NETFramework option\n\n- Restart Rhino",
                        string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Repeats the form's first-use date and message logic when the control itself loads.
        /// </summary>
        private void licActCtrl_Load(object sender, EventArgs e)
        {
            if (Settings.Default.activateDate == DateTime.ParseExact("01/06/1995", "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture))
            {
                Settings.Default.activateDate = DateTime.Now;
                Settings.Default.Save();
            }

            if (DateTime.Now - Settings.Default.activateDate > TimeSpan.FromDays(29))
                licActCtrl.setLicenseMsg("Provide the below UID when purchasing the license");
            else
                licActCtrl.setLicenseMsg("Provide the below UID to get free trial license");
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
            this.linkLabel1 = new LinkLabel();
            this.label1 = new Label();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.licActCtrl = new LicenseActivateControl();
            this.SuspendLayout();
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new System.Drawing.Point(248, 9);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(142, 13);
            this.linkLabel1.TabIndex = 7;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "software@vendor.example";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(230, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "Please contact via the following email address :";
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(258, 263);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 9;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(339, 263);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // licActCtrl
            // 
            this.licActCtrl.AppName = null;
            this.licActCtrl.LicenseObjectType = null;
            this.licActCtrl.Location = new System.Drawing.Point(12, 38);
            this.licActCtrl.Name = "licActCtrl";
            this.licActCtrl.ShowMessageAfterValidation = true;
            this.licActCtrl.Size = new System.Drawing.Size(408, 219);
            this.licActCtrl.TabIndex = 0;
            this.licActCtrl.Load += new EventHandler(this.licActCtrl_Load);
            // 
            // FormActivation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(426, 298);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.licActCtrl);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormActivation";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "TorveFen Activation";
            this.Load += new EventHandler(this.FormActivation_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
