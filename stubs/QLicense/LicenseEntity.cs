// Replacement for the QLicense licensing library, written from its callers.
namespace QLicense
{
    /// <summary>
    /// Base class of licences. A licence is serialized with XmlSerializer and signed by the vendor.
    /// </summary>
    public class LicenseEntity
    {
        /// <summary>The application name the UID was generated for.</summary>
        public string AppName { get; set; }

        /// <summary>The machine UID (see LicenseHandler.GenerateUID) the licence was issued for.</summary>
        public string UID { get; set; }
    }

    public enum LicenseStatus
    {
        Undefined = 0,
        Valid = 1,
        Invalid = 2,
        NotActivated = 3
    }
}
