// Replacement for the EF6 provider for PostgreSQL (EntityFramework6.Npgsql), not the real package: it runs queries only.
namespace Npgsql
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.Entity.Core.Common;
    using System.Data.Entity.Core.Common.CommandTrees;
    using System.Data.Entity.Core.Metadata.Edm;

    /// <summary>
    /// The EF6 provider services for the invariant name "Npgsql": turns query command trees into
    /// PostgreSQL commands whose values travel as parameters. Updates and database creation are not
    /// supported.
    /// </summary>
    public class NpgsqlServices : DbProviderServices
    {
        public static readonly NpgsqlServices Instance = new NpgsqlServices();

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var queryTree = commandTree as DbQueryCommandTree;
            if (queryTree == null)
            {
                throw new NotSupportedException("Only queries are supported, not " + commandTree.CommandTreeKind + " commands.");
            }

            var command = new NpgsqlCommand();
            command.CommandText = new SqlGenerator(command).Generate(queryTree.Query);
            foreach (var parameter in commandTree.Parameters)
            {
                command.Parameters.Add(CreateParameter(parameter.Key, parameter.Value, DBNull.Value));
            }
            return CreateCommandDefinition(command);
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "9.6";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new NpgsqlProviderManifest();
        }

        /// <summary>
        /// A parameter named without the @ prefix (the SQL refers to it as @name), typed from the
        /// tree's type so a null value still has a type.
        /// </summary>
        internal static NpgsqlParameter CreateParameter(string name, TypeUsage type, object value)
        {
            var parameter = new NpgsqlParameter();
            parameter.ParameterName = name;
            parameter.DbType = GetDbType(type);
            parameter.Value = value ?? DBNull.Value;
            return parameter;
        }

        private static DbType GetDbType(TypeUsage type)
        {
            var primitive = type.EdmType as PrimitiveType;
            if (primitive == null)
            {
                throw new NotSupportedException("Parameters of type " + type.EdmType.Name + " are not supported.");
            }
            switch (primitive.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Int32: return DbType.Int32;
                case PrimitiveTypeKind.Int64: return DbType.Int64;
                case PrimitiveTypeKind.Boolean: return DbType.Boolean;
                case PrimitiveTypeKind.String: return DbType.String;
                case PrimitiveTypeKind.Binary: return DbType.Binary;
                case PrimitiveTypeKind.DateTime: return DbType.DateTime;
                default: throw new NotSupportedException("Parameters of type " + primitive.PrimitiveTypeKind + " are not supported.");
            }
        }
    }
}
