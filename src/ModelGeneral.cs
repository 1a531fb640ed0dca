/*
 * Defines the Entity Framework 6 context generalEntities and plain entity classes for some of its
 * tables. Callers read and write rows through the context's DbSet properties. The entities hold
 * only column values: they declare no keys, relations or logic. Singular and plural pairs such as
 * Drawing and Drawings, or Material and Materials, have identical columns. They are still distinct
 * entity types exposed through separate sets.
 */
namespace RhinoPersonObject
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.ComponentModel.DataAnnotations.Schema;
    
    public partial class generalEntities : DbContext
    {
        /// <summary>
        /// Connects through the EF metadata resources named ModelGeneral, so the entity model comes
        /// from those mapping files rather than from these classes. The connection string is the
        /// generalConnection setting.
        /// </summary>
        public generalEntities()
            : base(Properties.Settings.Default.generalConnection)
        {
        }
    
        /// <summary>
        /// Throwing here stops Entity Framework from building a Code First model from these
        /// classes. The context works only when its connection string supplies the mapping
        /// metadata; otherwise it fails on first use with this exception.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        /// <summary>
        /// Each set exposes the rows of one mapped entity type for querying, adding and removing.
        /// Changes reach the database only when SaveChanges is called on the context.
        /// </summary>
        public virtual DbSet<EntityCompanyCode> EntityCompanyCode { get; set; }
        public virtual DbSet<License> License { get; set; }
        public virtual DbSet<PluginParameter> PluginParameter { get; set; }
        public virtual DbSet<Serialized> Serialized { get; set; }
        public virtual DbSet<UserFeedback> UserFeedback { get; set; }
        public virtual DbSet<Version> Version { get; set; }
        /// <summary>
        /// Entity Framework's migration history table, exposed as an ordinary set; Model is a raw
        /// byte column and is not interpreted anywhere here.
        /// </summary>
        public virtual DbSet<C__MigrationHistory> C__MigrationHistory { get; set; }
        public virtual DbSet<Drawing> Drawing { get; set; }
        public virtual DbSet<Drawings> Drawings { get; set; }
        public virtual DbSet<Material> Material { get; set; }
        public virtual DbSet<Materials> Materials { get; set; }
        public virtual DbSet<Project> Project { get; set; }
        public virtual DbSet<Projects> Projects { get; set; }
        public virtual DbSet<Shipyard> Shipyard { get; set; }
        public virtual DbSet<Shipyards> Shipyards { get; set; }
        public virtual DbSet<User> User { get; set; }
        public virtual DbSet<Users> Users { get; set; }
        public virtual DbSet<Versions> Versions { get; set; }
    }

    public partial class C__MigrationHistory
    {
        public string MigrationId { get; set; }
        public string ContextKey { get; set; }
        public byte[] Model { get; set; }
        public string ProductVersion { get; set; }
    }
    
    public partial class Drawing
    {
        /// <summary>
        /// ParentName and ParentNumber are stored by value with no navigation property, so any
        /// parent lookup must be done by the caller. CE, RINA and BV are independent flags.
        /// </summary>
        public int ID { get; set; }
        public string Name { get; set; }
        public string YachtType { get; set; }
        public string LengthCondition { get; set; }
        public string NameTr { get; set; }
        public string ParentName { get; set; }
        public string ParentNameTr { get; set; }
        public int ParentNumber { get; set; }
        public int Number { get; set; }
        public bool CE { get; set; }
        public bool RINA { get; set; }
        public bool BV { get; set; }
    }
    
    public partial class Drawings
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string YachtType { get; set; }
        public string LengthCondition { get; set; }
        public string NameTr { get; set; }
        public string ParentName { get; set; }
        public string ParentNameTr { get; set; }
        public int ParentNumber { get; set; }
        public int Number { get; set; }
        public bool CE { get; set; }
        public bool RINA { get; set; }
        public bool BV { get; set; }
    }
    
    public partial class EntityCompanyCode
    {
        /// <summary>
        /// CompanyID and the Reference strings are plain columns with no navigation, so any join to
        /// other tables must go through these values directly.
        /// </summary>
        public int ID { get; set; }
        public string ReferenceID { get; set; }
        public string ReferenceName { get; set; }
        public string PlugIn { get; set; }
        public int CompanyID { get; set; }
        public string ReferenceType { get; set; }
    }
    
    public partial class License
    {
        /// <summary>
        /// UID is a string while ID is an integer. Which one is the key comes from the mapping
        /// metadata, not from attributes on this class.
        /// </summary>
        public string UID { get; set; }
        public int DurationInDays { get; set; }
        public string Email { get; set; }
        public System.DateTime GenerateDate { get; set; }
        public string Product { get; set; }
        public string LicBase64 { get; set; }
        public int ID { get; set; }
        public bool isActive { get; set; }
    }
    
    public partial class Material
    {
        /// <summary>
        /// Density is a bare double with no unit attached, so every reader and writer must agree on
        /// the unit.
        /// </summary>
        public int ID { get; set; }
        public string Name { get; set; }
        public double Density { get; set; }
    }
    
    public partial class Materials
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public double Density { get; set; }
    }
}
