/*
 * Generates the C# source of a domain-layer class for one entity and writes it to disk.
 * GenerateTemplate reads names and flags from BaseSettings, fills a Scriban template with them,
 * and writes the result to the path from GetDomainPath, creating the folder first when needed.
 * Nothing is rendered or written unless Helpers.TestPathAndAsk returns true for that path. The
 * generated class implements I{pluralized name}, the interface written by DomainInterface. Every
 * one of its operations forwards to I{entity}Service, the interface written by ServiceInterface,
 * so the Auditable flag has to be the same for all three outputs.
 */
using Scriban;
using System;
using System.Collections.Generic;

namespace Cyrotix.EntityGenerator.Templates
{
    internal static class Domain
    {
        public static void GenerateTemplate(BaseSettings baseSettings)
        {
            var fullPath = baseSettings.GetDomainPath();

            // The whole render and write sit behind this check. When it returns false, no
            // directory is created and any file already at fullPath stays as it is.
            if (Helpers.TestPathAndAsk(fullPath))
            {
                // The template is an interpolated verbatim string, so the compiler turns each {{{{
                // }}}} into a Scriban tag {{ }}, each doubled brace into one literal brace of the
                // generated code, and each "" into a quote. The generated AddAsync rejects a DTO
                // whose Id is not default with NotAcceptable, and only then lets
                // Generate{entity}Id assign a new one. UpdateAsync and DeleteAsync reject an Id
                // that has no stored entity. UpdateAsync then builds a fresh entity from the DTO
                // instead of changing the loaded copy. Each write is followed by SaveChangesAsync.
                var template = Template.Parse(
                    @$"using Cyrotix.Core.Common.Models;
using Cyrotix.Core.Common.RulesExceptions;
using {{{{entityNamespace}}}};
using {{{{dtoNamespace}}}};
using {{{{domainInterfaceNamespace}}}};
using {{{{serviceInterfaceNamespace}}}};
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace {{{{namespaceName}}}}
{{
    public class {{{{pluralizedEntityName}}}} : I{{{{pluralizedEntityName}}}}
    {{
        protected readonly I{{{{entityName}}}}Service _{{{{entityNameLowerCaseFirstChar}}}}Service;

		public {{{{pluralizedEntityName}}}}(
            I{{{{entityName}}}}Service {{{{entityNameLowerCaseFirstChar}}}}Service,
            IMapper mapper)
        {{
            _{{{{entityNameLowerCaseFirstChar}}}}Service = {{{{entityNameLowerCaseFirstChar}}}}Service;
        }}

        public virtual async Task<{{{{entityName}}}}Dto> AddAsync({{{{entityName}}}}Dto {{{{entityNameLowerCaseFirstChar}}}}Dto{{{{ if auditable }}}}, Guid userId{{{{ end }}}})
        {{
            var {{{{entityNameLowerCaseFirstChar}}}} = new {{{{entityName}}}}({{{{entityNameLowerCaseFirstChar}}}}Dto);
            if ({{{{entityNameLowerCaseFirstChar}}}}.{{{{entityName}}}}Id != default)
                throw new RulesHttpException((int)HttpStatusCode.NotAcceptable, $""You are adding an {{{{entityName}}}} with an existing {{{{entityName}}}}Id '{{{{entityNameLowerCaseFirstChar}}}}.{{{{entityName}}}}Id'."");

            {{{{entityNameLowerCaseFirstChar}}}}.Generate{{{{entityName}}}}Id();

            var output = await _{{{{entityNameLowerCaseFirstChar}}}}Service.ValidateAndInsertOrUpdateAsync({{{{entityNameLowerCaseFirstChar}}}}{{{{ if auditable }}}}, userId {{{{ end }}}});
            await _{{{{entityNameLowerCaseFirstChar}}}}Service.SaveChangesAsync();

            return {{{{entityNameLowerCaseFirstChar}}}}.To{{{{entityName}}}}Dto();
        }}

        public virtual async Task<{{{{entityName}}}}Dto> UpdateAsync({{{{entityName}}}}Dto {{{{entityNameLowerCaseFirstChar}}}}Dto{{{{ if auditable }}}}, Guid userId{{{{ end }}}})
        {{
            var {{{{entityNameLowerCaseFirstChar}}}} = await _{{{{entityNameLowerCaseFirstChar}}}}Service.FindNoTrackingAsync({{{{entityNameLowerCaseFirstChar}}}}Dto.{{{{entityName}}}}Id);
            if ({{{{entityNameLowerCaseFirstChar}}}} == null)
                throw new RulesHttpException((int)HttpStatusCode.NotAcceptable, $""There is no {{{{entityNameLowerCaseFirstChar}}}} associated to {{{{entityNameLowerCaseFirstChar}}}}Dto.{{{{entityName}}}}Id."");

            {{{{entityNameLowerCaseFirstChar}}}} = new {{{{entityName}}}}({{{{entityNameLowerCaseFirstChar}}}}Dto);

            var output = await _{{{{entityNameLowerCaseFirstChar}}}}Service.ValidateAndInsertOrUpdateAsync({{{{entityNameLowerCaseFirstChar}}}}{{{{ if auditable }}}}, userId{{{{ end }}}});
            await _{{{{entityNameLowerCaseFirstChar}}}}Service.SaveChangesAsync();
            return {{{{entityNameLowerCaseFirstChar}}}}.To{{{{entityName}}}}Dto();
        }}

        public virtual async Task<{{{{entityName}}}}Dto> DeleteAsync({{{{entityName}}}}Dto {{{{entityNameLowerCaseFirstChar}}}}Dto)
        {{
            var {{{{entityNameLowerCaseFirstChar}}}} = await _{{{{entityNameLowerCaseFirstChar}}}}Service.FindAsync({{{{entityNameLowerCaseFirstChar}}}}Dto.{{{{entityName}}}}Id);
            if ({{{{entityNameLowerCaseFirstChar}}}} == null)
                throw new RulesHttpException((int)HttpStatusCode.NotAcceptable, $""There is no {{{{entityNameLowerCaseFirstChar}}}} associated to {{{{entityNameLowerCaseFirstChar}}}}Dto.{{{{entityName}}}}Id."");

            await _{{{{entityNameLowerCaseFirstChar}}}}Service.DeleteAsync({{{{entityNameLowerCaseFirstChar}}}}Dto.{{{{entityName}}}}Id);
            await _{{{{entityNameLowerCaseFirstChar}}}}Service.SaveChangesAsync();

            return {{{{entityNameLowerCaseFirstChar}}}}.To{{{{entityName}}}}Dto();
        }}

        public virtual async Task<{{{{entityName}}}}Dto> FindAsync(Guid {{{{entityNameLowerCaseFirstChar}}}}Id)
        {{
            var {{{{entityNameLowerCaseFirstChar}}}} = await _{{{{entityNameLowerCaseFirstChar}}}}Service.FindNoTrackingAsync({{{{entityNameLowerCaseFirstChar}}}}Id);
            if ({{{{entityNameLowerCaseFirstChar}}}} == null) return null;
            return {{{{entityNameLowerCaseFirstChar}}}}.To{{{{entityName}}}}Dto();
        }}

        public virtual async Task<IEnumerable<{{{{entityName}}}}Dto>> GetAllAsync()
        {{
            var {{{{entityNameLowerCaseFirstChar}}}}s = await _{{{{entityNameLowerCaseFirstChar}}}}Service.AllNoTrackingAsync();
            return {{{{entityNameLowerCaseFirstChar}}}}s.To{{{{entityName}}}}Dtos();
        }}

        public virtual async Task<DateTime?> GetLastModifiedDateAsync()
        {{
            return await _{{{{entityNameLowerCaseFirstChar}}}}Service.GetLastModifiedDateAsync();
        }}
    }}
}}");

                // Passing member => member.Name as the member renamer hands the anonymous object's
                // property names to the template unchanged. Scriban's default renamer would expose
                // entityName as entity_name, and every {{entityName}} tag would render empty. With
                // auditable true, AddAsync and UpdateAsync gain a Guid userId parameter that is
                // passed on to the service.
                var outputText = template.Render(new
                {
                    namespaceName = baseSettings.GetEntityDomainNamespaceName(),
                    entityNamespace = baseSettings.GetEntityNamespaceName(),
                    dtoNamespace = baseSettings.GetEntityDataTransformationObjectsNamespaceName(),
                    domainInterfaceNamespace = baseSettings.GetEntityDomainInterfaceNamespaceName(),
                    serviceInterfaceNamespace = baseSettings.GetEntityServicesInterfaceNamespaceName(),
                    repositoryNamespace = baseSettings.GetEntityRepositoryNamespaceName(),
                    entityName = baseSettings.EntityName,
                    pluralizedEntityName = baseSettings.PluralizedEntityName,
                    entityNameLowerCaseFirstChar = baseSettings.EntityName.FirstCharToLowerCase(),
                    auditable = baseSettings.Auditable
                }, member => member.Name);

                // fullPath must contain a folder part. For a bare file name, GetDirectoryName
                // yields an empty string, which CreateDirectory rejects.
                var directoryToCheck = Path.GetDirectoryName(fullPath);

                if (!Directory.Exists(directoryToCheck))
                    Directory.CreateDirectory(directoryToCheck);

                // WriteAllText replaces any existing file at fullPath with the rendered text.
                File.WriteAllText(fullPath, outputText);
            }
        }
    }
}
