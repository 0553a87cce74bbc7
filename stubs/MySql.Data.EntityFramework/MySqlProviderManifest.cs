// Stand-in for MySQL's EF6 provider (package MySql.Data.EntityFramework), written for this project.
// Store types of MariaDB / MySQL and their mapping to and from EDM primitive types.

using System;
using System.Data.Entity.Core;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using System.Xml;

namespace MySql.Data.EntityFramework
{
    /// <summary>
    /// The MySQL provider's manifest lists many more store types, among them tinyint, smallint,
    /// decimal, char, text and timestamp; this one knows only the eleven in ManifestXml, so any
    /// other store type name fails in GetEdmType.
    /// </summary>
    public sealed class MySqlProviderManifest : DbXmlEnabledProviderManifest
    {
        private const int MaxVarcharLength = 16383; // utf8mb4 characters in a 65535-byte row

        // The store types: only names and EDM kinds matter at run time (no DDL is generated).
        private const string ManifestXml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<ProviderManifest Namespace=""MySql"" xmlns=""http://schemas.microsoft.com/ado/2006/04/edm/providermanifest"">
  <Types>
    <Type Name=""bool"" PrimitiveTypeKind=""Boolean"" />
    <Type Name=""int"" PrimitiveTypeKind=""Int32"" />
    <Type Name=""bigint"" PrimitiveTypeKind=""Int64"" />
    <Type Name=""float"" PrimitiveTypeKind=""Single"" />
    <Type Name=""double"" PrimitiveTypeKind=""Double"" />
    <Type Name=""varchar"" PrimitiveTypeKind=""String"">
      <FacetDescriptions>
        <MaxLength Minimum=""1"" Maximum=""65535"" DefaultValue=""255"" Constant=""false"" />
        <Unicode DefaultValue=""true"" Constant=""true"" />
        <FixedLength DefaultValue=""false"" Constant=""true"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""longtext"" PrimitiveTypeKind=""String"">
      <FacetDescriptions>
        <MaxLength DefaultValue=""2147483647"" Constant=""true"" />
        <Unicode DefaultValue=""true"" Constant=""true"" />
        <FixedLength DefaultValue=""false"" Constant=""true"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""guid"" PrimitiveTypeKind=""Guid"" />
    <Type Name=""longblob"" PrimitiveTypeKind=""Binary"">
      <FacetDescriptions>
        <MaxLength DefaultValue=""2147483647"" Constant=""true"" />
        <FixedLength DefaultValue=""false"" Constant=""true"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""datetime"" PrimitiveTypeKind=""DateTime"">
      <FacetDescriptions>
        <Precision Minimum=""0"" Maximum=""6"" DefaultValue=""0"" Constant=""false"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""time"" PrimitiveTypeKind=""Time"">
      <FacetDescriptions>
        <Precision Minimum=""0"" Maximum=""6"" DefaultValue=""0"" Constant=""false"" />
      </FacetDescriptions>
    </Type>
  </Types>
</ProviderManifest>";

        /// <summary>One manifest serves every server version (MariaDB 10.x, MySQL 5.7 / 8.0).</summary>
        public MySqlProviderManifest()
            : base(XmlReader.Create(new StringReader(ManifestXml)))
        {
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            var storeTypeName = storeType.EdmType.Name.ToLowerInvariant();
            if (!StoreTypeNameToEdmPrimitiveType.TryGetValue(storeTypeName, out var edmType))
            {
                throw new ArgumentException("MariaDB provider: unknown store type '" + storeTypeName + "'.");
            }
            switch (edmType.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.String:
                    var maxChars = MaxLength(storeType);
                    return maxChars == null
                        ? TypeUsage.CreateStringTypeUsage(edmType, true, false)
                        : TypeUsage.CreateStringTypeUsage(edmType, true, false, maxChars.Value);
                case PrimitiveTypeKind.Binary:
                    var maxBytes = MaxLength(storeType);
                    return maxBytes == null
                        ? TypeUsage.CreateBinaryTypeUsage(edmType, false)
                        : TypeUsage.CreateBinaryTypeUsage(edmType, false, maxBytes.Value);
                case PrimitiveTypeKind.DateTime:
                    return TypeUsage.CreateDateTimeTypeUsage(edmType, ByteFacet(storeType, "Precision"));
                case PrimitiveTypeKind.Time:
                    return TypeUsage.CreateTimeTypeUsage(edmType, ByteFacet(storeType, "Precision"));
                default:
                    return TypeUsage.CreateDefaultTypeUsage(edmType);
            }
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            if (!(edmType.EdmType is PrimitiveType primitive))
            {
                throw new ArgumentException("MariaDB provider: no store type for " + edmType.EdmType.FullName + ".");
            }
            var types = StoreTypeNameToStorePrimitiveType;
            switch (primitive.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean:
                    return TypeUsage.CreateDefaultTypeUsage(types["bool"]);
                case PrimitiveTypeKind.Int32:
                    return TypeUsage.CreateDefaultTypeUsage(types["int"]);
                case PrimitiveTypeKind.Int64:
                    return TypeUsage.CreateDefaultTypeUsage(types["bigint"]);
                case PrimitiveTypeKind.Single:
                    return TypeUsage.CreateDefaultTypeUsage(types["float"]);
                case PrimitiveTypeKind.Double:
                    return TypeUsage.CreateDefaultTypeUsage(types["double"]);
                case PrimitiveTypeKind.Guid:
                    // CHAR(36) in the database; MySql.Data reads CHAR(36) columns back as Guid.
                    return TypeUsage.CreateDefaultTypeUsage(types["guid"]);
                case PrimitiveTypeKind.DateTime:
                    return TypeUsage.CreateDateTimeTypeUsage(types["datetime"], ByteFacet(edmType, "Precision"));
                case PrimitiveTypeKind.Time:
                    return TypeUsage.CreateTimeTypeUsage(types["time"], ByteFacet(edmType, "Precision"));
                case PrimitiveTypeKind.String:
                    return StringStoreType(edmType);
                case PrimitiveTypeKind.Binary:
                    return TypeUsage.CreateDefaultTypeUsage(types["longblob"]);
                // Decimal, Int16 and every other kind not listed above end here and throw, whereas
                // the MySQL provider maps Decimal to decimal and Int16 to smallint.
                default:
                    throw new NotSupportedException("MariaDB provider: the type " + primitive.PrimitiveTypeKind + " is not supported.");
            }
        }

        private TypeUsage StringStoreType(TypeUsage edmType)
        {
            var types = StoreTypeNameToStorePrimitiveType;
            var maxLength = MaxLength(edmType);
            if (maxLength == null)
            {
                return TypeUsage.CreateDefaultTypeUsage(types["longtext"]);
            }
            if (maxLength <= MaxVarcharLength)
            {
                return TypeUsage.CreateStringTypeUsage(types["varchar"], true, false, maxLength.Value);
            }
            return TypeUsage.CreateDefaultTypeUsage(types["longtext"]);
        }

        /// <summary>
        /// The MySQL provider answers the store schema definition and mapping requests with XML
        /// from its resources; here every request throws.
        /// </summary>
        protected override XmlReader GetDbInformation(string informationType)
        {
            // Only needed for schema discovery and DDL, which this provider does not do.
            throw new ProviderIncompatibleException("MariaDB provider: '" + informationType + "' is not provided.");
        }

        public override bool SupportsInExpression()
        {
            return true;
        }

        private static int? MaxLength(TypeUsage type)
        {
            if (type.Facets.TryGetValue("MaxLength", false, out var facet) && !facet.IsUnbounded && facet.Value is int value)
            {
                return value;
            }
            return null;
        }

        private static byte? ByteFacet(TypeUsage type, string name)
        {
            if (type.Facets.TryGetValue(name, false, out var facet) && !facet.IsUnbounded && facet.Value is byte value)
            {
                return value;
            }
            return null;
        }
    }
}
