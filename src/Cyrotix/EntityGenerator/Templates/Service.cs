/*
 * Generates {entity}Service, the EF Core service behind the domain class, and writes it to
 * GetServicePath when Helpers.TestPathAndAsk allows it. The generated class takes the DbContext
 * and I{entity}Repository, hands the repository to its base, and keeps the DbContext for raw SQL
 * through Dapper. Its no-tracking reads, insert-or-update and delete are what the Domain
 * template's methods call. The Auditable flag selects the base class and, in step with it, the
 * userId parameter of InsertOrUpdateAsync.
 */
using Scriban;

namespace Cyrotix.EntityGenerator.Templates
{
    internal static class Service
    {
        public static void GenerateTemplate(BaseSettings baseSettings)
        {
            var fullPath = baseSettings.GetServicePath();

            if (Helpers.TestPathAndAsk(fullPath))
            {
                // The generated InsertOrUpdateAsync chooses between insert and update by looking
                // the Id up without tracking; a null result sets add to true. When auditable, that
                // same add value goes to AddOrUpdateAudit before Repository.InsertOrUpdate, so the
                // audit step knows whether the row is new. FindNoTrackingAsync uses
                // SingleOrDefaultAsync, so it returns null when no row matches and throws when
                // more than one does.
                var template = Template.Parse(
                    @$"using Cyrotix.Core.Common.Enums;
using Cyrotix.Core.Common.Extensions;
using Cyrotix.Core.Common.ServiceBase;
using Cyrotix.Core.EntityFrameworkCore.Extensions;
using {{{{efCoreNamespace}}}};
using {{{{entityNamespace}}}};
using {{{{repositoryInterfaceNamespace}}}};
using {{{{serviceInterfaceNamespace}}}};
using Dapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace {{{{namespaceName}}}}
{{
    internal class {{{{entityName}}}}Service : {{{{baseClassName}}}}
    {{
        private readonly {{{{dbContextName}}}} _{{{{loweredDbContextName}}}};

        public {{{{entityName}}}}Service(
            {{{{dbContextName}}}} {{{{loweredDbContextName}}}},
            I{{{{entityName}}}}Repository repository) : base(repository)
        {{
            _{{{{loweredDbContextName}}}} = {{{{loweredDbContextName}}}};
        }}

        public async Task<{{{{entityName}}}}> FindNoTrackingAsync(Guid id)
        {{
            return await Repository.All().AsNoTracking().SingleOrDefaultAsync(x => x.{{{{entityName}}}}Id == id).ConfigureAwait(continueOnCapturedContext: true);
        }}

        public async Task<IEnumerable<{{{{entityName}}}}>> AllNoTrackingAsync()
        {{
            return await Repository.All().AsNoTracking().ToListAsync().ConfigureAwait(continueOnCapturedContext: true);
        }}

        public async Task<DateTime?> GetLastModifiedDateAsync()
        {{
            const string sql = @""Write some SQL to derive the max modified date"";

            return await _{{{{loweredDbContextName}}}}.ExecuteDbCommandCommandAsync(async (conn) => 
                await conn.QuerySingleAsync<DateTime>(sql.ProcessSqlString(DatabaseType.Postgres), transaction: _{{{{loweredDbContextName}}}}.GetDbTransaction()));
        }}

        protected override async Task ValidateModelRulesAsync({{{{entityName}}}} model)
        {{
            await Task.Yield();
        }}

        protected override async Task<{{{{entityName}}}}> InsertOrUpdateAsync({{{{entityName}}}} model{{{{ if auditable }}}}, Guid userId{{{{ end }}}})
        {{
            var add = (await FindNoTrackingAsync(model.{{{{entityName}}}}Id)) == null;
{{{{ if auditable }}}}
            AddOrUpdateAudit(model, userId, add);
{{{{ end }}}}
            var output = Repository.InsertOrUpdate(model, add);

            return output;
        }}

        public async Task<{{{{entityName}}}}> DeleteAsync(Guid id)
        {{
            await Task.Yield();
            return Repository.Delete(id);   
        }}
    }}
}}");

                // The service is placed in the repository namespace, and the service-interface
                // namespace is imported for I{entity}Service. For Auditable true and entity Order,
                // baseClassName renders as AsyncAuditableService<IOrderRepository, Order, Guid>,
                // IOrderService. Otherwise it renders as AsyncService<IOrderRepository, Order>,
                // IOrderService.
                var outputText = template.Render(new
                {
                    entityNamespace = baseSettings.GetEntityNamespaceName(),
                    repositoryInterfaceNamespace = baseSettings.GetEntityRepositoryInterfaceNamespaceName(),
                    serviceInterfaceNamespace = baseSettings.GetEntityServicesInterfaceNamespaceName(),
                    namespaceName = baseSettings.GetEntityRepositoryNamespaceName(),
                    dbContextName = baseSettings.DbContextName,
                    loweredDbContextName = baseSettings.DbContextName.FirstCharToLowerCase(),
                    entityName = baseSettings.EntityName,
                    efCoreNamespace = baseSettings.EfCoreNamespace,
                    baseClassName = baseSettings.Auditable ? $"AsyncAuditableService<I{baseSettings.EntityName}Repository, {baseSettings.EntityName}, Guid>, I{baseSettings.EntityName}Service" : $"AsyncService<I{baseSettings.EntityName}Repository, {baseSettings.EntityName}>, I{baseSettings.EntityName}Service",
                    auditable = baseSettings.Auditable
                }, member => member.Name);

                var directoryToCheck = Path.GetDirectoryName(fullPath);

                if (!Directory.Exists(directoryToCheck))
                    Directory.CreateDirectory(directoryToCheck);

                File.WriteAllText(fullPath, outputText);

            }
        }
    }
}
