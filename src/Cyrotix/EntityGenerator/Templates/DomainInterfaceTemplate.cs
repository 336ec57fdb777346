/*
 * Generates I{pluralized entity name}, the interface the domain class implements, with six async
 * operations over {entity}Dto. The file is written to GetIDomainPath only when
 * Helpers.TestPathAndAsk returns true, and missing folders are created first.
 */
using Scriban;

namespace Cyrotix.EntityGenerator.Templates
{
    internal static class DomainInterface
    {
        public static void GenerateTemplate(BaseSettings baseSettings)
        {
            var fullPath = baseSettings.GetIDomainPath();

            if (Helpers.TestPathAndAsk(fullPath))
            {
                // In this interpolated string, quadruple braces become Scriban tags and doubled
                // braces become literal braces. The auditable flag adds Guid userId to AddAsync
                // and UpdateAsync here exactly as it does in the Domain template. Both files must
                // therefore be rendered with the same Auditable value, or the generated class no
                // longer matches its interface.
                var template = Template.Parse(
                    @$"using {{{{dtoNamespace}}}};
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace {{{{namespaceName}}}}
{{
    public interface I{{{{pluralizedEntityName}}}}
    {{
        Task<{{{{entityName}}}}Dto> AddAsync({{{{entityName}}}}Dto model{{{{ if auditable }}}}, Guid userId{{{{ end }}}});
        Task<{{{{entityName}}}}Dto> UpdateAsync({{{{entityName}}}}Dto model{{{{ if auditable }}}}, Guid userId{{{{ end }}}});
        Task<{{{{entityName}}}}Dto> DeleteAsync({{{{entityName}}}}Dto model);
        Task<{{{{entityName}}}}Dto> FindAsync(Guid id);
		Task<IEnumerable<{{{{entityName}}}}Dto>> GetAllAsync();
        Task<DateTime?> GetLastModifiedDateAsync();
    }}
}}");

                var outputText = template.Render(new
                {
                    dtoNamespace = baseSettings.GetEntityDataTransformationObjectsNamespaceName(),
                    namespaceName = baseSettings.GetEntityDomainInterfaceNamespaceName(),
                    pluralizedEntityName = baseSettings.PluralizedEntityName,
                    entityName = baseSettings.EntityName,
                    auditable = baseSettings.Auditable,
                }, member => member.Name);

                var directoryToCheck = Path.GetDirectoryName(fullPath);

                if (!Directory.Exists(directoryToCheck))
                    Directory.CreateDirectory(directoryToCheck);

                File.WriteAllText(fullPath, outputText);
            }
        }
    }
}
