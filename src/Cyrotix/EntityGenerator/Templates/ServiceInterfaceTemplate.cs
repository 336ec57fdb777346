/*
 * Generates I{entity}Service, which adds no-tracking lookups, a last-modified date query and
 * delete by Guid on top of a generic service interface. The file is written to GetIServicePath
 * when Helpers.TestPathAndAsk allows it, and missing folders are created first.
 */
using Scriban;

namespace Cyrotix.EntityGenerator.Templates
{
    internal static class ServiceInterface
    {
        public static void GenerateTemplate(BaseSettings baseSettings)
        {
            var fullPath = baseSettings.GetIServicePath();

            if (Helpers.TestPathAndAsk(fullPath))
            {
                var template = Template.Parse(
                    @$"using Cyrotix.Core.Common.Interfaces;
using {{{{entityNamespace}}}};
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace {{{{namespaceName}}}}
{{
    public interface I{{{{entityName}}}}Service {{{{baseClass}}}}
    {{
        Task<{{{{entityName}}}}> FindNoTrackingAsync(Guid id);
        Task<IEnumerable<{{{{entityName}}}}>> AllNoTrackingAsync();
        Task<DateTime?> GetLastModifiedDateAsync();
        Task<{{{{entityName}}}}> DeleteAsync(Guid Id);
    }}
}}");

                // baseClass carries its own leading colon, so the template line needs none. With
                // Auditable true and entity Order, it renders as : IAsyncAuditableService<Order,
                // Guid>; otherwise it renders as : IAsyncService<Order>. This matches the base
                // classes chosen in the Service template.
                var outputText = template.Render(new
                {
                    entityNamespace = baseSettings.GetEntityNamespaceName(),
                    namespaceName = baseSettings.GetEntityServicesInterfaceNamespaceName(),
                    entityName = baseSettings.EntityName,
                    baseClass = $": {(baseSettings.Auditable ? "IAsyncAuditableService<" + baseSettings.EntityName + ", Guid>" : "IAsyncService<" + baseSettings.EntityName + ">")}"
                }, member => member.Name);

                var directoryToCheck = Path.GetDirectoryName(fullPath);

                if (!Directory.Exists(directoryToCheck))
                    Directory.CreateDirectory(directoryToCheck);

                File.WriteAllText(fullPath, outputText);

            }
        }
    }
}
