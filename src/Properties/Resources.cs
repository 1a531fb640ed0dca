namespace RhinoPersonObject.Properties
{
    using System.Drawing;
    using System.IO;

    /// <summary>
    /// The plug-in's embedded resources: the activation dialog's icon and the vendor's public-key
    /// certificate that licences are verified against.
    /// </summary>
    internal static class Resources
    {
        internal static Icon Dude_Ico
        {
            get
            {
                using (var stream = Read("Dude_Ico.ico"))
                {
                    return new Icon(stream);
                }
            }
        }

        internal static byte[] DudeLicenseVerify
        {
            get
            {
                using (var stream = Read("DudeLicenseVerify.cer"))
                using (var bytes = new MemoryStream())
                {
                    stream.CopyTo(bytes);
                    return bytes.ToArray();
                }
            }
        }

        private static Stream Read(string name)
        {
            return typeof(Resources).Assembly.GetManifestResourceStream("RhinoPersonObject.Properties." + name);
        }
    }
}
