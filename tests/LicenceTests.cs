/*
 * Tests the plug-in's licence gate and activation dialog by driving the real WinForms dialogs with
 * simulated clicks. Each test instance points XDG_DATA_HOME at its own temporary directory, so the
 * licence file path falls inside it. The constructor resets host and plug-in state, and Dispose
 * restores the variable and the saved activation date. User.Answer runs a 100 ms timer whose ticks
 * fire inside the dialogs' modal loops, clicks the button each reply names, and records every
 * click as text for the tests to compare.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DudeLicense;
using QLicense;
using Rhino.PlugIns;
using RhinoPersonObject.Properties;
using RhinoPersonObject.View.Forms;
using Xunit;

namespace RhinoPersonObject.Tests
{
    public class LicenceTests : IDisposable
    {
        /// <summary>
        /// The confirmation box has an empty caption, so its recorded entry starts with only ": "
        /// followed by the message.
        /// </summary>
        private const string Confirm = ": Are you sure to cancel?";
        /// <summary>
        /// The previous variable value and saved activation date are captured here so Dispose can
        /// put them back.
        /// </summary>
        private readonly string oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly DateTime oldActivateDate = Settings.Default.activateDate;
        /// <summary>
        /// A GUID gives each test instance a separate directory, so no licence file carries over
        /// from one test to another.
        /// </summary>
        private readonly string dataHome = Path.Combine(Path.GetTempPath(), "licence-" + Guid.NewGuid());

        public LicenceTests()
        {
            Directory.CreateDirectory(dataHome);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            // If LocalApplicationData does not follow XDG_DATA_HOME, the constructor fails here,
            // before any test could write into a real licence folder.
            Assert.Equal(Path.Combine(dataHome, "TorveFen", "license.lic"), LicencePath);
            TestHost.FreshStart();
            // cert is static, so a value left by an earlier test would otherwise carry into this
            // one.
            FormActivation.cert = false;
        }

        private static string LicencePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TorveFen", "license.lic");

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
            // Save persists the restored date; otherwise the dates set by the tests would stay in
            // the stored settings.
            Settings.Default.activateDate = oldActivateDate;
            Settings.Default.Save();
            RhinoPersonObjectPlugin.licenseType = null;
            // The directory is deleted recursively, which also removes any licence file written
            // under it.
            Directory.Delete(dataHome, true);
        }

        [Fact]
        public void LoadWithoutLicenceAsksForActivationAndFailsWhenItIsCancelled()
        {
            string error = "";
            var code = LoadReturnCode.Success;

            // The not-activated box is answered OK, the activation form Cancel, and the
            // confirmation Yes. A null reply means the tick waits, so any other dialog makes
            // Answer time out.
            var answered = User.Answer((form, message) =>
                message == "Your copy of this application is not activated" ? "OK"
                : form is FormActivation ? "Cancel"
                : message == "Are you sure to cancel?" ? "Yes" : null,
                () => code = new RhinoPersonObjectPlugin().Load(ref error));
            Application.DoEvents(); // drops the quit message posted by controlLicense's Application.Exit()

            Assert.Equal(new[]
            {
                "TorveFen: Your copy of this application is not activated > OK",
                "TorveFen Activation > Cancel",
                Confirm + " > Yes"
            }, answered);
            Assert.Equal(LoadReturnCode.ErrorShowDialog, code);
            Assert.False(FormLicenseInfoControl.cert);
            Assert.False(File.Exists(LicencePath));
        }

        [Fact]
        public void ActivationOffersATrialFirstAndAPurchaseAfter29Days()
        {
            var shown = new List<string>();
            Func<Form, string, string> look = (form, message) =>
            {
                if (form is FormActivation)
                {
                    shown.Add(User.Find<Label>(form, "lblMsg").Text + " / " + User.Find<TextBox>(form, "txtUID").Text);
                    return "Cancel";
                }
                return message == "Are you sure to cancel?" ? "Yes" : null;
            };

            Settings.Default.activateDate = new DateTime(1995, 6, 1);
            User.Answer(look, ShowActivation);
            DateTime firstOpened = Settings.Default.activateDate;
            // Thirty days back is past the 29-day trial period, so the second showing should offer
            // a purchase instead of a trial.
            Settings.Default.activateDate = DateTime.Now.AddDays(-30);
            User.Answer(look, ShowActivation);

            string uid = LicenseHandler.GenerateUID("TorveFen");
            Assert.Equal(new[]
            {
                "Provide the below UID to get free trial license / " + uid,
                "Provide the below UID when purchasing the license / " + uid
            }, shown);
            Assert.Equal(DateTime.Today, firstOpened.Date);
        }

        [Fact]
        public void PastedForeignLicenceIsRefusedAndCancelAsksFirst()
        {
            // This is well-formed licence XML with no valid signature.
            string pasted = Convert.ToBase64String(Encoding.UTF8.GetBytes("<MyLicense />"));
            // Parsing it here gives the refusal text the dialog is expected to show.
            LicenseHandler.ParseLicenseFromBASE64String(typeof(MyLicense), pasted, Resources.DudeLicenseVerify, out LicenseStatus status, out string refusal);
            Assert.Equal(LicenseStatus.Invalid, status);
            int opened = 0;
            bool certAfterRefusal = true;

            var answered = User.Answer((form, message) =>
            {
                if (form is FormActivation)
                {
                    opened++;
                    // On the first showing the test pastes the licence and clicks OK. After the
                    // refusal the form appears again, so opened counts the showings.
                    if (opened == 1)
                    {
                        User.Find<TextBox>(form, "txtLicense").Text = pasted;
                        return "OK";
                    }
                    // This captures cert at the showing after the refusal, proving the refused
                    // licence did not set it.
                    certAfterRefusal = FormActivation.cert;
                    return "Cancel";
                }
                // The first confirmation arrives while opened is 2 and is answered No, which
                // brings the form back. The next one arrives at opened 3 and is answered Yes.
                return message == refusal ? "OK" : message == "Are you sure to cancel?" ? (opened == 2 ? "No" : "Yes") : null;
            }, ShowActivation);

            Assert.Equal(new[]
            {
                "TorveFen Activation > OK", ": " + refusal + " > OK",
                "TorveFen Activation > Cancel", Confirm + " > No",
                "TorveFen Activation > Cancel", Confirm + " > Yes"
            }, answered);
            Assert.False(certAfterRefusal);
            Assert.False(FormActivation.cert);
            Assert.False(File.Exists(LicencePath));
        }

        private static void ShowActivation()
        {
            // The verification key lets the dialog check pasted licences against it.
            using (var activation = new FormActivation { CertificatePublicKeyData = Resources.DudeLicenseVerify })
            {
                activation.ShowDialog();
            }
        }
    }

    /// <summary>Answers dialogs as a user would, from a timer that ticks inside the modal loops.</summary>
    internal static class User
    {
        /// <summary>Runs run; reply(dialog, message box text) names the button to click (null: wait).
        /// Gives "caption: message > button" for each click; after 30 s closes what is open and fails.</summary>
        internal static List<string> Answer(Func<Form, string, string> reply, Action run)
        {
            var answered = new List<string>();
            DateTime deadline = DateTime.Now.AddSeconds(30);
            bool timedOut = false, clicking = false;
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // The last visible open form is taken to be the topmost modal dialog.
                    Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                    // The |= latches the timeout, so later ticks keep closing forms.
                    timedOut |= DateTime.Now > deadline;
                    // clicking blocks a second reply while a queued click has not run yet.
                    if (timedOut || form == null || clicking)
                    {
                        if (timedOut)
                        {
                            // Each tick closes one form, so nested modal loops unwind one per tick
                            // until run returns.
                            form?.Close();
                        }
                        return;
                    }
                    // Reflection reads a non-public msgbox_text field when the form has one. For
                    // any other form, message stays null.
                    string message = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(form) as string;
                    string name = reply(form, message);
                    Button button = name == null ? null : Find<Button>(form, b => b.Text == name);
                    if (button != null)
                    {
                        answered.Add(form.Text + (message == null ? "" : ": " + message) + " > " + name);
                        clicking = true;
                        // The click is queued rather than made here, so a dialog it opens runs its
                        // modal loop outside this Tick handler.
                        form.BeginInvoke((Action)(() =>
                        {
                            clicking = false;
                            button.PerformClick();
                        }));
                    }
                };
                timer.Start();
                run();
            }
            // The check comes after run returns, so forms closed on timeout have already unwound.
            Assert.False(timedOut, "Dialog left unanswered after: " + string.Join("; ", answered));
            return answered;
        }

        internal static T Find<T>(Control parent, string name) where T : Control => Find<T>(parent, c => c.Name == name);

        /// <summary>
        /// The search checks direct children first and then descends into each child in order,
        /// returning the first match found at any depth.
        /// </summary>
        private static T Find<T>(Control parent, Func<T, bool> match) where T : Control =>
            parent.Controls.OfType<T>().FirstOrDefault(match)
            ?? parent.Controls.Cast<Control>().Select(c => Find(c, match)).FirstOrDefault(c => c != null);
    }
}
