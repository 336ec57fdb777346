/*
 * ConsoleAppFramework maps the lambda's parameters to command-line options in kebab case, such as
 * --entity-name. Parameters without defaults are required, and the bool parameters become flags
 * that default to false. One settings object is then built and handed to each generator in a fixed
 * order, ending with the docs output.
 */
using ConsoleAppFramework;
using Cyrotix.EntityGenerator;
using Cyrotix.EntityGenerator.Templates;

ConsoleApp.Run(args, (
    string entityName,
    string pluralizedEntityName,
    string rootNamespace,
    string dbContextName,
    string efCoreNamespace,
    bool auditable = false,
    bool tenantBased = false,
    bool cacheDomain = false) =>
{
    var baseSettings = new BaseSettings
    {
        EntityName = entityName,
        PluralizedEntityName = pluralizedEntityName,
        RootNamespace = rootNamespace,
        DbContextName = dbContextName,
        EfCoreNamespace = efCoreNamespace,
        Auditable = auditable,
        TenantBased = tenantBased,
        CacheDomain = cacheDomain
    };

    // All generators share this one instance, so they all see the same RunDateTime.
    Entity.GenerateTemplate(baseSettings);
    DataTransformationObject.GenerateTemplate(baseSettings);
    RepositoryInterface.GenerateTemplate(baseSettings);
    Repository.GenerateTemplate(baseSettings);
    ServiceInterface.GenerateTemplate(baseSettings);
    Service.GenerateTemplate(baseSettings);
    DomainInterface.GenerateTemplate(baseSettings);
    Domain.GenerateTemplate(baseSettings);
    // These two calls run whatever flags are given; the tests expect no CacheDomains files unless
    // --cache-domain is passed.
    CacheDomainInterface.GenerateTemplate(baseSettings);
    CacheDomain.GenerateTemplate(baseSettings);
    DocsAndOthers.GenerateOutput(baseSettings);
});
