namespace RhinoPersonObject.Properties
{
    using System.Configuration;

    /// <summary>
    /// The plug-in's settings: activateDate (user scope) starts at 1 June 1995, the value the
    /// activation dialog takes for "never opened"; generalConnection (application scope) is the
    /// EF connection string of generalEntities, read from the host's applicationSettings section.
    /// </summary>
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1995-06-01T00:00:00")]
        public System.DateTime activateDate
        {
            get { return (System.DateTime)this["activateDate"]; }
            set { this["activateDate"] = value; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("metadata=res://*/ModelGeneral.csdl|res://*/ModelGeneral.ssdl|res://*/ModelGeneral.msl;provider=Npgsql;provider connection string='Host=127.0.0.1;Port=5432;Database=general;Username=dbreader;Password=dbreader'")]
        public string generalConnection
        {
            get { return (string)this["generalConnection"]; }
        }
    }
}
