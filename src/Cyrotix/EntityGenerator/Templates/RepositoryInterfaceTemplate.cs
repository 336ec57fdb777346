/*
 * Generates I{entity}Repository, an empty interface that only extends
 * IDbContextRepositoryAllIncludingBase over the entity. The file is written to GetIRepositoryPath
 * when Helpers.TestPathAndAsk allows it.
 */
using Scriban;

namespace Cyrotix.EntityGenerator.Templates
{
    internal static class RepositoryInterface
    {
        public static void GenerateTemplate(BaseSettings baseSettings)
        {
            var fullPath = baseSettings.GetIRepositoryPath();

            if (Helpers.TestPathAndAsk(fullPath))
            {
                var template = Template.Parse(
                    @$"using Cyrotix.Core.EntityFrameworkCore.Interfaces;
using {{{{entityNamespace}}}};

namespace {{{{namespaceName}}}}
{{
    public interface I{{{{entityName}}}}Repository : IDbContextRepositoryAllIncludingBase<{{{{entityName}}}}>
    {{
    }}
}}");

                // Member names pass through unchanged, so entityNamespace, namespaceName and
                // entityName match the template tags. The Repository template implements this
                // interface and imports it from this same repository-interface namespace.
                var outputText = template.Render(new
                {
                    entityNamespace = baseSettings.GetEntityNamespaceName(),
                    namespaceName = baseSettings.GetEntityRepositoryInterfaceNamespaceName(),
                    entityName = baseSettings.EntityName
                }, member => member.Name);

                var directoryToCheck = Path.GetDirectoryName(fullPath);

                if (!Directory.Exists(directoryToCheck))
                    Directory.CreateDirectory(directoryToCheck);

                File.WriteAllText(fullPath, outputText);

            }
        }
    }
}
