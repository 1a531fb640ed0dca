// Replacement for the QLicense licensing library, written from its callers.
using System.Windows.Forms;

namespace QLicense.Windows.Controls
{
    /// <summary>A panel for licence details; the callers only set the date formats.</summary>
    public class LicenseInfoControl : UserControl
    {
        private readonly Label lblInfo;

        public string DateFormat { get; set; }

        public string DateTimeFormat { get; set; }

        public LicenseInfoControl()
        {
            lblInfo = new Label { Name = "lblInfo", Text = "License information", Dock = DockStyle.Fill };
            Controls.Add(lblInfo);
        }
    }
}
