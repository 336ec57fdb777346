/*
 * Renders, with Scriban, the C# source of a caching wrapper for one entity and writes it to the
 * cache-domain path from the settings. The class it produces implements ICache{Plural} and hands
 * each data call to the I{Plural} domain object. GetAllAsync and GetLastModifiedDateAsync go
 * through FusionCache's GetOrSetAsync, and add, update and delete first evict the cached entries
 * by tag. Nothing is written unless the CacheDomain setting is on and Helpers.TestPathAndAsk
 * returns true for the target path. When both hold, File.WriteAllText replaces any file already at
 * that path.
 */
using Cyrotix.EntityGenerator;
using Scriban;
using System.IO;

namespace Cyrotix.EntityGenerator.Templates
{
    static class CacheDomain
    {
        public static void GenerateTemplate(BaseSettings baseSettings)
        {
            var outputFilename = baseSettings.GetCacheDomainPath();

            // The && short-circuits, so Helpers.TestPathAndAsk is never called when CacheDomain is
            // false.
            if (baseSettings.CacheDomain && Helpers.TestPathAndAsk(outputFilename))
            {
                // In this verbatim string each doubled quote becomes one quote, so
                // $""{{entityName}}"" turns into an interpolated string that holds the entity
                // name. The {{ if auditable }} blocks add a Guid userId parameter to AddAsync and
                // UpdateAsync and pass it on; this matches the extra argument the sample
                // controller in DocsAndOthers sends when Auditable is set. Both cache entries
                // carry the same tag, so one RemoveByTagAsync drops both of them. For an entity
                // named Product the keys are Product:All and Product:LastModified and the tag is
                // Product. FindAsync goes straight to the domain object.
                var templateText = @"using {{dtoNamespace}};
using {{serviceInterfaceNamespace}};
using {{domainInterfaceNamespace}};
using {{cacheDomainInterfaceNamespace}};
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZiggyCreatures.Caching.Fusion;


namespace CyrotixCMS.BusinessLayer.CacheDomains
{
    public class Cache{{pluralizedEntityName}} : ICache{{pluralizedEntityName}}
    {
        private readonly I{{pluralizedEntityName}} _{{pluralizedEntityNameLowerCaseFirstChar}};
        private readonly I{{entityName}}Service _{{entityNameLowerCaseFirstChar}}Service;
        private readonly IFusionCache _fusionCache;

        public Cache{{pluralizedEntityName}}(
            I{{pluralizedEntityName}} {{pluralizedEntityNameLowerCaseFirstChar}},
            I{{entityName}}Service {{entityNameLowerCaseFirstChar}}Service,
            IFusionCache fusionCache)
        {
            _{{pluralizedEntityNameLowerCaseFirstChar}} = {{pluralizedEntityNameLowerCaseFirstChar}};
            _{{entityNameLowerCaseFirstChar}}Service = {{entityNameLowerCaseFirstChar}}Service;
            _fusionCache = fusionCache;
        }

        public static string[] GetTag() => [$""{{entityName}}""];

        private const string CacheKeyAll = ""{{entityName}}:All"";
        private const string CacheKeyLastModified = ""{{entityName}}:LastModified"";

        public async Task ClearCacheAsync()
        {
            await _fusionCache.RemoveByTagAsync(GetTag());
            //await _fusionCache.RemoveAsync(string.Format(CacheKeyAll));
            //await _fusionCache.RemoveAsync(string.Format(CacheKeyLastModified));
        }

        public virtual async Task<{{entityName}}Dto> AddAsync({{entityName}}Dto {{entityNameLowerCaseFirstChar}}Dto{{ if auditable }}, Guid userId{{ end }})
        {
            await ClearCacheAsync();
            return await _{{pluralizedEntityNameLowerCaseFirstChar}}.AddAsync({{entityNameLowerCaseFirstChar}}Dto{{ if auditable }}, userId{{ end }});
        }

        public virtual async Task<{{entityName}}Dto> UpdateAsync({{entityName}}Dto {{entityNameLowerCaseFirstChar}}Dto{{ if auditable }}, Guid userId{{ end }})
        {
            await ClearCacheAsync();
            return await _{{pluralizedEntityNameLowerCaseFirstChar}}.UpdateAsync({{entityNameLowerCaseFirstChar}}Dto{{ if auditable }}, userId{{ end }});
        }


        public virtual async Task<{{entityName}}Dto> DeleteAsync({{entityName}}Dto {{entityNameLowerCaseFirstChar}}Dto)
        {
            await ClearCacheAsync();
            return await _{{pluralizedEntityNameLowerCaseFirstChar}}.DeleteAsync({{entityNameLowerCaseFirstChar}}Dto);
        }

        public async Task<{{entityName}}Dto> FindAsync(Guid {{entityNameLowerCaseFirstChar}}Id)
        {
            return await _{{pluralizedEntityNameLowerCaseFirstChar}}.FindAsync({{entityNameLowerCaseFirstChar}}Id);
        }

        public async Task<IEnumerable<{{entityName}}Dto>> GetAllAsync()
        {
            return await _fusionCache.GetOrSetAsync(CacheKeyAll, async _ =>
            {
                return await _{{pluralizedEntityNameLowerCaseFirstChar}}.GetAllAsync();
            }, tags: GetTag());
        }

        public async Task<DateTime?> GetLastModifiedDateAsync()
        {
            return await _fusionCache.GetOrSetAsync(CacheKeyLastModified, async _ =>
            {
                return await _{{pluralizedEntityNameLowerCaseFirstChar}}.GetLastModifiedDateAsync();
            }, tags: GetTag());
        }
    }
}";

                var template = Template.Parse(templateText);

                var dtoNamespace = baseSettings.GetEntityNamespaceName();
                // Must be the same namespace that CacheDomainInterface uses for ICache{Plural}, or
                // the generated class cannot see the interface it implements.
                var cacheDomainInterfaceNamespace = baseSettings.GetEntityCacheDomainInterfaceNamespaceName();
                var domainInterfaceNamespace = baseSettings.GetEntityDomainInterfaceNamespaceName();
                var serviceInterfaceNamespace = baseSettings.GetEntityServicesInterfaceNamespaceName();
                var repositoryNamespace = baseSettings.GetEntityRepositoryNamespaceName();
                var dataTransformationObjectsNamespace = baseSettings.GetEntityDataTransformationObjectsNamespaceName();

                // The renamer keeps each property name as written. Scriban's default renamer would
                // turn dtoNamespace into dto_namespace, and the camelCase placeholders in the
                // template would then render empty.
                var result = template.Render(new
                {
                    dtoNamespace,
                    cacheDomainInterfaceNamespace,
                    domainInterfaceNamespace,
                    repositoryNamespace,
                    serviceInterfaceNamespace,
                    dataTransformationObjectsNamespace,

                    entityName = baseSettings.EntityName,
                    pluralizedEntityName = baseSettings.PluralizedEntityName,
                    entityNameLowerCaseFirstChar = Helpers.FirstCharToLowerCase(baseSettings.EntityName),
                    pluralizedEntityNameLowerCaseFirstChar = Helpers.FirstCharToLowerCase(baseSettings.PluralizedEntityName),

                    auditable = baseSettings.Auditable
                }, member => member.Name);

                // File.WriteAllText does not create missing folders, so the parent directory is
                // made first. CreateDirectory also builds any missing intermediate folders.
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
