// Replacement for the EF6 provider for PostgreSQL (EntityFramework6.Npgsql), not the real package: its provider manifest.
namespace Npgsql
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Data.Entity.Core;
    using System.Data.Entity.Core.Common;
    using System.Data.Entity.Core.Metadata.Edm;

    /// <summary>
    /// The store types an SSDL with Provider="Npgsql" may use: int4, int8, bool, text, bytea and
    /// timestamp, each with every facet EF requires for its kind.
    /// </summary>
    internal class NpgsqlProviderManifest : DbXmlEnabledProviderManifest
    {
        private const string ManifestXml =
            @"<?xml version=""1.0"" encoding=""utf-8""?>
<ProviderManifest Namespace=""Npgsql"" xmlns=""http://schemas.microsoft.com/ado/2006/04/edm/providermanifest"">
  <Types>
    <Type Name=""int4"" PrimitiveTypeKind=""Int32"" />
    <Type Name=""int8"" PrimitiveTypeKind=""Int64"" />
    <Type Name=""bool"" PrimitiveTypeKind=""Boolean"" />
    <Type Name=""text"" PrimitiveTypeKind=""String"">
      <FacetDescriptions>
        <MaxLength DefaultValue=""1073741823"" Constant=""true"" />
        <Unicode DefaultValue=""true"" Constant=""true"" />
        <FixedLength DefaultValue=""false"" Constant=""true"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""bytea"" PrimitiveTypeKind=""Binary"">
      <FacetDescriptions>
        <MaxLength DefaultValue=""1073741823"" Constant=""true"" />
        <FixedLength DefaultValue=""false"" Constant=""true"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""timestamp"" PrimitiveTypeKind=""DateTime"">
      <FacetDescriptions>
        <Precision DefaultValue=""6"" Minimum=""0"" Maximum=""6"" Constant=""false"" />
      </FacetDescriptions>
    </Type>
  </Types>
</ProviderManifest>";

        public NpgsqlProviderManifest()
            : base(XmlReader.Create(new StringReader(ManifestXml)))
        {
        }

        /// <summary>
        /// The EDM type of a store type: the EDM primitive type of the same kind.
        /// </summary>
        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            var kind = ((PrimitiveType)storeType.EdmType).PrimitiveTypeKind;
            return TypeUsage.CreateDefaultTypeUsage(PrimitiveType.GetEdmPrimitiveType(kind));
        }

        /// <summary>
        /// The store type of an EDM type: the first manifest type of the same kind.
        /// </summary>
        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var kind = ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind;
            foreach (var storeType in GetStoreTypes())
            {
                if (storeType.PrimitiveTypeKind == kind)
                {
                    return TypeUsage.CreateDefaultTypeUsage(storeType);
                }
            }
            throw new NotSupportedException("No PostgreSQL type for " + kind + ".");
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            throw new ProviderIncompatibleException("This provider has no " + informationType + ".");
        }
    }
}
