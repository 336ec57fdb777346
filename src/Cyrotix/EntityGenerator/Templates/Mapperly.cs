/*
 * Generates a Mapperly mapper declaration from the entity to its DTO and writes it to
 * GetEntityMapperlyPath when Helpers.TestPathAndAsk allows it. The partial method is left without
 * a body because Mapperly's source generator supplies it at compile time.
 * RequiredMappingStrategy.Target makes the generator report any DTO member it cannot fill.
 */
using Scriban;
using System;

namespace Cyrotix.EntityGenerator.Templates
{
    internal static class Mapperly
    {
        public static void GenerateTemplate(BaseSettings baseSettings)
        {
            var fullPath = baseSettings.GetEntityMapperlyPath();

            if (Helpers.TestPathAndAsk(fullPath))
            {
                var template = Template.Parse(
                    @"using {{entityNamespace}};
using {{dtoNamespace}};
using Riok.Mapperly.Abstractions;

namespace {{namespaceName}}
{
    [Mapper(RequiredMappingStrategy = RequiredMappingStrategy.Target)]
    internal static partial class {{entityName}}Mapper
    {
        public static partial {{entityName}}Dto Mapperly{{entityName}}Dto(this {{entityName}} {{entityNameLowerCaseFirstChar}});
    }
}");

                // The mapper goes in the DTO namespace plus .Extensions, so for DTO namespace X
                // the output declares namespace X.Extensions and imports the entity and DTO
                // namespaces.
                var outputText = template.Render(new
                {
                    namespaceName = baseSettings.GetEntityDataTransformationObjectsNamespaceName() + ".Extensions",
                    entityNamespace = baseSettings.GetEntityNamespaceName(),
                    dtoNamespace = baseSettings.GetEntityDataTransformationObjectsNamespaceName(),
                    entityName = baseSettings.EntityName,
                    entityNameLowerCaseFirstChar = baseSettings.EntityName.FirstCharToLowerCase()
                }, member => member.Name);

                var directoryToCheck = Path.GetDirectoryName(fullPath);

                if (!Directory.Exists(directoryToCheck))
                    Directory.CreateDirectory(directoryToCheck);

                File.WriteAllText(fullPath, outputText);
            }
        }
    }
}
