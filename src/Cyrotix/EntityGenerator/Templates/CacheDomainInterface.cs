/*
 * Renders, with Scriban, the ICache{Plural} interface for one entity and writes it to the
 * interface path. This happens only when the CacheDomain setting is on and Helpers.TestPathAndAsk
 * returns true. The interface inherits I{Plural} and adds just ClearCacheAsync, which the class
 * produced by CacheDomain implements by removing its tagged cache entries.
 */
using Cyrotix.EntityGenerator;
using Scriban;
using System.IO;

namespace Cyrotix.EntityGenerator.Templates
{
    static class CacheDomainInterface
    {
        public static void GenerateTemplate(BaseSettings baseSettings)
        {
            var outputFilename = baseSettings.GetICacheDomainPath();
            if (baseSettings.CacheDomain && Helpers.TestPathAndAsk(outputFilename))
            {
                var templateText = @"using {{dtoNamespace}};
using {{domainInterfaceNamspaceName}};
using System.Threading.Tasks;

namespace {{namespaceName}}
{
    public interface ICache{{pluralizedEntityName}} : I{{pluralizedEntityName}}
    {
        Task ClearCacheAsync();
    }
}";

                var template = Template.Parse(templateText);
                
                var dtoNamespace = baseSettings.GetEntityNamespaceName();
                var domainInterfaceNamspaceName = baseSettings.GetEntityDomainInterfaceNamespaceName();
                // CacheDomain imports this same namespace for the class that implements the
                // interface, so both must come from this one setting.
                var namespaceName = baseSettings.GetEntityCacheDomainInterfaceNamespaceName();
                var dataTransformationObjectsNamespace = baseSettings.GetEntityDataTransformationObjectsNamespaceName();

                // Property names pass through unchanged so that {{domainInterfaceNamspaceName}}
                // and the other camelCase placeholders resolve.
                var result = template.Render(new
                {
                    dataTransformationObjectsNamespace = dataTransformationObjectsNamespace,
                    domainInterfaceNamspaceName = domainInterfaceNamspaceName,
                    namespaceName = namespaceName,
                    pluralizedEntityName = baseSettings.PluralizedEntityName,
                    dtoNamespace = dtoNamespace,
                    entityName = baseSettings.EntityName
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
