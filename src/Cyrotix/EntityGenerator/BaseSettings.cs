/*
 * Holds the options for one generator run and derives each output file's relative path and each
 * generated namespace from them. Paths are built from EntityName or PluralizedEntityName, and
 * namespaces from RootNamespace. Every getter is recomputed on each call, so changing a setter
 * later changes the result. No value is checked for null or empty.
 */
namespace Cyrotix.EntityGenerator
{
    class BaseSettings
    {
        public string EntityName { get; set; }
        public string PluralizedEntityName { get; set; }
        public string RootNamespace { get; set; }
        public string DbContextName { get; set; }
        public string EfCoreNamespace { get; set; }
        public bool Auditable { get; set; }
        public bool TenantBased { get; set; }
        public bool CacheDomain { get; set; }
        /// <summary>
        /// Set once when the instance is created, in local time, and returned unchanged on every
        /// later read.
        /// </summary>
        public DateTime RunDateTime { get; } = DateTime.Now;
        public string DataTransformationObjectPath { get; } = "DataTransformationObjects";

        /// <summary>
        /// The paths have no root, so file APIs resolve them against the process's current
        /// directory. For example, EntityName "Product" gives Entities/Product.cs, with the
        /// platform's separator.
        /// </summary>
        public string GetEntityPath() => Path.Combine("Entities", $"{EntityName}.cs");
        public string GetEntityMapperlyPath() => Path.Combine(DataTransformationObjectPath, "Extensions", $"{EntityName}Mapper.cs");
        public string GetIRepositoryPath() => Path.Combine("Repositories", "Interfaces", $"I{EntityName}Repository.cs");
        public string GetRepositoryPath() => Path.Combine("Repositories", $"{EntityName}Repository.cs");
        public string GetIServicePath() => Path.Combine("Services", "Interfaces", $"I{EntityName}Service.cs");
        public string GetServicePath() => Path.Combine("Services", $"{EntityName}Service.cs");
        /// <summary>
        /// The domain and cache-domain files use the plural name. For example, "Products" gives
        /// Domains/Interfaces/IProducts.cs and CacheDomains/CacheProducts.cs.
        /// </summary>
        public string GetIDomainPath() => Path.Combine("Domains", "Interfaces", $"I{PluralizedEntityName}.cs");
        public string GetDomainPath() => Path.Combine("Domains", $"{PluralizedEntityName}.cs");
        public string GetICacheDomainPath() => Path.Combine("CacheDomains", "Interfaces", $"ICache{PluralizedEntityName}.cs");
        public string GetCacheDomainPath() => Path.Combine("CacheDomains", $"Cache{PluralizedEntityName}.cs");

        /// <summary>
        /// Plain suffixing with no trimming. For example, RootNamespace "Acme.Shop" gives
        /// "Acme.Shop.Entities".
        /// </summary>
        public string GetEntityNamespaceName() => $"{RootNamespace}.Entities";
        public string GetEntityDataTransformationObjectsNamespaceName() => $"{RootNamespace}.DataTransformationObjects";
        public string GetEntityRepositoryNamespaceName() => $"{RootNamespace}.Repositories";
        public string GetEntityRepositoryInterfaceNamespaceName() => $"{RootNamespace}.Repositories.Interfaces";
        public string GetEntityServicesInterfaceNamespaceName() => $"{RootNamespace}.Services.Interfaces";
        public string GetEntityDomainNamespaceName() => $"{RootNamespace}.Domains";
        public string GetEntityDomainInterfaceNamespaceName() => $"{RootNamespace}.Domains.Interfaces";
        public string GetEntityCacheDomainInterfaceNamespaceName() => $"{RootNamespace}.CacheDomains.Interfaces";
    }
}
