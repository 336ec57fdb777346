/*
 * Generates the EF Core repository class {entity}Repository, which derives from a generic base
 * over the entity and implements I{entity}Repository. The file is written to GetRepositoryPath
 * when Helpers.TestPathAndAsk allows it. TenantBased decides both the base class and the
 * constructor, so the two come from the same flag in every render.
 */
using System;
using Scriban;
using Scriban.Syntax;
using Scriban.Runtime;

namespace Cyrotix.EntityGenerator.Templates
{
    internal static class Repository
    {
        public static void GenerateTemplate(BaseSettings baseSettings)
        {
            var fullPath = baseSettings.GetRepositoryPath();

            if (Helpers.TestPathAndAsk(fullPath))
            {
                // In this interpolated string, {{{{ }}}} yields Scriban tags and {{ }} yields
                // literal braces. With tenantBased true, the constructor also takes
                // ITenantIdResolver and passes it to base along with the DbContext. Otherwise only
                // the DbContext is passed.
                var template = Template.Parse(
                    @$"using Cyrotix.Core.Common.Interfaces;
using Cyrotix.Core.EntityFrameworkCore;
using {{{{entityNamespace}}}};
using {{{{efCoreNamespace}}}};
using {{{{repositoryInterfaceNamespace}}}};

namespace {{{{namespaceName}}}}
{{
    internal class {{{{entityName}}}}Repository : {{{{baseClassName}}}}<{{{{entityName}}}}>, I{{{{entityName}}}}Repository
    {{
        {{{{ if tenantBased }}}}public {{{{entityName}}}}Repository(
            {{{{dbContextName}}}} {{{{loweredDbContextName}}}},
            ITenantIdResolver tenantIdResolver) : base({{{{loweredDbContextName}}}}, tenantIdResolver)
        {{
        }}
        {{{{ else }}}}public {{{{entityName}}}}Repository(
            {{{{dbContextName}}}} {{{{loweredDbContextName}}}}) : base({{{{loweredDbContextName}}}})
        {{
        }}{{{{ end }}}}
    }}
}}");

                // For TenantBased true and entity Order, the class renders as OrderRepository :
                // DbContextTenantRepositoryAllIncludingBase<Order>, IOrderRepository. For
                // TenantBased false, the base is DbContextRepositoryAllIncludingBase<Order>.
                var outputText = template.Render(new
                {
                    entityNamespace = baseSettings.GetEntityNamespaceName(),
                    repositoryInterfaceNamespace = baseSettings.GetEntityRepositoryInterfaceNamespaceName(),
                    namespaceName = baseSettings.GetEntityRepositoryNamespaceName(),
                    dbContextName = baseSettings.DbContextName,
                    loweredDbContextName = baseSettings.DbContextName.FirstCharToLowerCase(),
                    entityName = baseSettings.EntityName,
                    efCoreNamespace = baseSettings.EfCoreNamespace,
                    tenantBased = baseSettings.TenantBased,
                    baseClassName = baseSettings.TenantBased ? "DbContextTenantRepositoryAllIncludingBase" : "DbContextRepositoryAllIncludingBase"
                }, member => member.Name);

                var directoryToCheck = Path.GetDirectoryName(fullPath);

                if (!Directory.Exists(directoryToCheck))
                    Directory.CreateDirectory(directoryToCheck);

                File.WriteAllText(fullPath, outputText);

            }
        }
    }
}
