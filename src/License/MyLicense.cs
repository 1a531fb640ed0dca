using System;
using QLicense;

namespace DudeLicense
{
    /// <summary>
    /// The plug-in's licence: issued on CreateDateTime, valid for LicenseDays days.
    /// </summary>
    public class MyLicense : LicenseEntity
    {
        public DateTime CreateDateTime { get; set; }

        public int LicenseDays { get; set; }
    }
}
