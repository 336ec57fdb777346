/*
 * Renders, with Scriban, a Mapperly mapper and extension methods that turn one entity into its
 * DTO, and writes them to the mapper path when Helpers.TestPathAndAsk returns true for it. Unlike
 * the cache templates, no setting gates this output. The Mapper attribute has Mapperly generate
 * the body of the partial method at build time. The generated To{Entity}Dto calls that method, and
 * To{Entity}Dtos applies To{Entity}Dto to each item of a sequence.
 */
using Cyrotix.EntityGenerator;
using Scriban;
using System.IO;

namespace Cyrotix.EntityGenerator.Templates
{
    static class DataTransformationObject
    {
        public static void GenerateTemplate(BaseSettings baseSettings)
        {
            // Generic Data Transformation Object Mapperly
            var outputFilename = baseSettings.GetEntityMapperlyPath();
            if (Helpers.TestPathAndAsk(outputFilename))
            {
                // In the generated code a null sequence yields an empty one instead of throwing.
                // Select is lazy, so each item is mapped only when the result is enumerated.
                var templateText = @"using System;
using {{entityNamespace}};
using {{dtoNamespace}};
using Riok.Mapperly.Abstractions;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace {{namespaceName}}
{
    [Mapper(RequiredMappingStrategy = RequiredMappingStrategy.Target)]
    internal static partial class {{entityName}}Mapper
    {
        public static partial {{entityName}}Dto Mapperly{{entityName}}Dto(this {{entityName}} {{entityVariableName}});
    }

    public static class {{entityName}}DtoExtension
    {
        public static {{entityName}}Dto To{{entityName}}Dto(this {{entityName}} {{entityVariableName}})
        {
            return {{entityVariableName}}.Mapperly{{entityName}}Dto();
        }

        public static IEnumerable<{{entityName}}Dto> To{{entityName}}Dtos(this IEnumerable<{{entityName}}> {{plualizedEntityVariableName}})
        {
            if ({{plualizedEntityVariableName}} == null) return Enumerable.Empty<{{entityName}}Dto>();
            return {{plualizedEntityVariableName}}.Select(x => x.To{{entityName}}Dto());
        }
    }
}";

                var template = Template.Parse(templateText);

                // The mapper classes go into a child namespace of the DTO namespace; a DTO
                // namespace of App.Dtos places them in App.Dtos.Extensions. dtoNamespace below is
                // imported so the DTO type still resolves.
                var namespaceName = baseSettings.GetEntityDataTransformationObjectsNamespaceName() + ".Extensions";
                var entityNamespace = baseSettings.GetEntityNamespaceName();
                var dtoNamespace = baseSettings.GetEntityDataTransformationObjectsNamespaceName();

                // Names are kept as written so the camelCase placeholders match the anonymous
                // object's properties.
                var result = template.Render(new
                {
                    namespaceName = namespaceName,
                    entityNamespace = entityNamespace,
                    dtoNamespace = dtoNamespace,
                    entityName = baseSettings.EntityName,
                    entityVariableName = Helpers.FirstCharToLowerCase(baseSettings.EntityName),
                    plualizedEntityVariableName = Helpers.FirstCharToLowerCase(baseSettings.PluralizedEntityName),
                }, member => member.Name);

                var dir = Path.GetDirectoryName(outputFilename);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                File.WriteAllText(outputFilename, result);
            }
        }
    }
}
