namespace RhinoPersonObject
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    public partial class generalEntities : DbContext
    {
    }
}
