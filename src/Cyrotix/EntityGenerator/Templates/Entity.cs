/*
 * Generates the entity class for one entity and writes it to GetEntityPath when
 * Helpers.TestPathAndAsk allows it. The class has a Guid key named {entity}Id, a required Name
 * capped at 255 characters, and an Enabled flag. Its constructor copies those three values from
 * the DTO. Generate{entity}Id assigns a new Guid only while the key is still default, so calling
 * it twice keeps the first value.
 */
using Scriban;

namespace Cyrotix.EntityGenerator.Templates
{
    internal static class Entity
    {
        public static void GenerateTemplate(BaseSettings baseSettings)
        {
            var fullPath = baseSettings.GetEntityPath();

            if (Helpers.TestPathAndAsk(fullPath))
            {
                // This is a plain verbatim string, not an interpolated one, so Scriban tags use
                // ordinary {{ }} and the braces of the generated code are single.
                var template = Template.Parse(
                    @"using Cyrotix.Core.Common.BusinessRules;
using System;
using System.ComponentModel.DataAnnotations;

namespace {{namespaceName}}
{
    public class {{entityName}} {{baseClass}}
    {
        public Guid {{entityName}}Id { get; protected set; }
        [Required]
        [MaxLength(255)]
        public string Name { get; protected set; }
        public bool Enabled { get; protected set; }

        protected {{entityName}}() {}

        public {{entityName}}({{entityName}}Dto {{entityNameLowerCaseFirstChar}}Dto)
        {
            {{entityName}}Id = {{entityNameLowerCaseFirstChar}}Dto.{{entityName}}Id;
            Name = {{entityNameLowerCaseFirstChar}}Dto.Name;
            Enabled = {{entityNameLowerCaseFirstChar}}Dto.Enabled;
        }

        public void Generate{{entityName}}Id()
        {
            if ({{entityName}}Id == default)
            {
                {{entityName}}Id = Guid.NewGuid();
            }
        }
    }
}");

                // baseClass picks the base list from the two flags. With Auditable true,
                // TenantBased false and entity Order, the class line renders as public class Order
                // : Auditable<Guid>. With both flags false, the tag renders empty and the class
                // has no base type.
                var outputText = template.Render(new
                {
                    namespaceName = baseSettings.GetEntityNamespaceName(),
                    entityName = baseSettings.EntityName,
                    entityNameLowerCaseFirstChar = baseSettings.EntityName.FirstCharToLowerCase(),
                    baseClass = (baseSettings.Auditable, baseSettings.TenantBased) switch
                    {
                        (true, true) => ": AuditableTenantIdBase<Guid>",
                        (true, false) => ": Auditable<Guid>",
                        (false, true) => ": TenantIdBase",
                        _ => ""
                    }
                }, member => member.Name);

                var directoryToCheck = Path.GetDirectoryName(fullPath);

                if (!Directory.Exists(directoryToCheck))
                    Directory.CreateDirectory(directoryToCheck);

                File.WriteAllText(fullPath, outputText);
            }
        }
    }
}
