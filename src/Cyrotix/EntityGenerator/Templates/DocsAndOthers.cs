/*
 * Writes a Markdown ReadMe for one entity into a per-run folder under .entity-generator, listing
 * the manual steps that follow generation. Unlike the Scriban templates, the text is one C#
 * interpolated verbatim string: settings values are spliced in directly and optional parts are
 * chosen with ternaries. The document carries setup snippets for the DbContext, dependency
 * injection and AutoMapper. It also carries sample ClaimsExtensions, BaseController and API
 * controller classes, plus a TypeScript DTO type, an API client service and a Zustand store for a
 * client. No setting or prompt gates it, and every call writes the file.
 */
using Cyrotix.EntityGenerator;
using Cyrotix.EntityGenerator.Templates;
using Microsoft.Extensions.Logging;
using Scriban;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Cyrotix.EntityGenerator.Templates
{
    /// <summary>
    /// Holds only the static GenerateOutput and keeps no state between calls.
    /// </summary>
    class DocsAndOthers
    {
        /// <summary>
        /// Builds the folder path, makes sure the folder exists and writes ReadMe.md there,
        /// returning nothing. The text takes its values from the settings: the entity path and DTO
        /// path for the first two steps, and the DbContext name for the DbSet step. The entity and
        /// pluralized names run through all the C# and TypeScript snippets. File.WriteAllText
        /// replaces a ReadMe already at that path, which happens only when two runs share the
        /// entity name and RunDateTime down to the second.
        /// </summary>
        public static void GenerateOutput(BaseSettings baseSettings)
        {
            // Used only in the sample controller. When true, AddAsync and PutAsync pass
            // GetCurrentUserId() as a second argument, matching the Guid userId parameter the
            // cache template adds for auditable entities.
            var auditable = baseSettings.Auditable;

            // A relative path, so the folder lands under the process's current working directory.
            var entityGeneratorGlobalDir = ".entity-generator";
            // Each run gets its own folder named by entity and RunDateTime, so earlier ReadMes
            // stay in place. The time part uses underscores because Windows rejects colons in
            // folder names; a run at 14:05:09 gives a folder name ending in T14_05_09.
            var entityGeneratorEntityDir = entityGeneratorGlobalDir + "/" + baseSettings.EntityName + "/" + baseSettings.RunDateTime.ToString("yyyy-MM-ddTHH_mm_ss");

            // Feeds the route template and action parameters of the sample controller, the
            // TypeScript id field, the client's API base path, the store folder path and the
            // initialState key.
            var entityNameLowerCaseFirstChar = Helpers.FirstCharToLowerCase(baseSettings.EntityName);
            // Names the injected I{Plural} field and the constructor parameter of the sample
            // controller. The pluralized name with its original casing also names the DbSet, the
            // store selector and the get{Plural} action.
            var pluralizedEntityNameLowerCaseFirstChar = Helpers.FirstCharToLowerCase(baseSettings.PluralizedEntityName);

            // CreateDirectory builds the missing .entity-generator and entity folders in one call.
            // The Exists check only skips the call when the folder is already present.
            if (!Directory.Exists(entityGeneratorEntityDir))
            {
                Directory.CreateDirectory(entityGeneratorEntityDir);
            }

            // .NET accepts forward slashes as separators on Windows as well as Unix.
            string documentationPath = entityGeneratorEntityDir + "/ReadMe.md";
            // Doubled braces emit single braces and doubled quotes emit one quote. So
            // {{{entityNameLowerCaseFirstChar}Id:guid}} becomes a brace, the lower-cased name with
            // Id:guid, and a closing brace: an ASP.NET Core route parameter with a guid
            // constraint. The DI snippet gets the ICache{Plural} registration only when
            // CacheDomain is set. The AutoMapper DTO-to-entity map ends in a semicolon unless
            // Auditable is set; otherwise it chains Ignore for CreatedBy, CreatedDate, ModifiedBy
            // and ModifiedDate, so mapping leaves those fields alone. The heading's day and month
            // names follow the current culture.
            File.WriteAllText(documentationPath, $@"# Entity Generator - {baseSettings.EntityName} - {baseSettings.RunDateTime.ToString("ddd MMM yyyy, HH:mm:ss")}

You can find more documentation for how the following can be utilised at [guide.example](https://guide.example/dotnet/entity-generator).

## Next Steps

The follow steps can be taken with the generated files:

1. Configure the {baseSettings.GetEntityPath()} properties.
2. Adapt the Dto {baseSettings.DataTransformationObjectPath} properties.
3. Add the following to the {baseSettings.DbContextName}:

``` cs
    public DbSet<{baseSettings.EntityName}> {baseSettings.PluralizedEntityName} {{ get; set; }}
```

   Then configure the PK, Indexes, and FK's.
4. Configure Dependency Injection by adding the following:

``` cs
    serviceCollection.AddScoped<I{baseSettings.EntityName}Repository, {baseSettings.EntityName}Repository>();
    serviceCollection.AddScoped<I{baseSettings.EntityName}Service, {baseSettings.EntityName}Service>();
    serviceCollection.AddScoped<I{baseSettings.PluralizedEntityName}, {baseSettings.PluralizedEntityName}>();{(!baseSettings.CacheDomain ? "" : $@"
    serviceCollection.AddScoped<ICache{baseSettings.PluralizedEntityName}, Cache{baseSettings.PluralizedEntityName}>();")}
```

5. Configure Automapper by adding the following:

``` cs
    public class CyrotixCMSAutoMapperProfile : Profile
    {{
        public CyrotixCMSAutoMapperProfile()
        {{
            CreateMap<{baseSettings.EntityName}, {baseSettings.EntityName}Dto>();
            CreateMap<{baseSettings.EntityName}Dto, {baseSettings.EntityName}>(){(!baseSettings.Auditable ? ";" : $@"
                .ForMember(dest => dest.CreatedBy, opt => opt.Ignore())
                .ForMember(dest => dest.CreatedDate, opt => opt.Ignore())
                .ForMember(dest => dest.ModifiedBy, opt => opt.Ignore())
                .ForMember(dest => dest.ModifiedDate, opt => opt.Ignore());")}
        }}
    }}
```

## ClaimsExtensions

If you haven't already, add the following ClaimsExtensions:

``` cs
public static class ClaimsExtensions
{{
    public const string UserId = ""userid"";
    public const string Name = ""name"";
    public const string Email = ""email"";
    public const string Role = ""role"";
    public const string Subject = ""sub"";
    public const string ModifiedDate = ""modifieddate"";

    public static Guid GetUserId(this ClaimsPrincipal claimsPrincipal)
    {{
        if (claimsPrincipal != null &&
            claimsPrincipal.Identity != null)
        {{
            return Guid.Parse(claimsPrincipal.Claims.Single(x => x.Type == UserId).Value);
        }}

        return Guid.Empty;
    }}

    public static Guid GetUserId(this HttpContext httpContext)
    {{
        if (httpContext != null)
        {{
            return GetUserId(httpContext.User);
        }}

        return Guid.Empty;
    }}

    public static string GetUserEmailAddress(this ClaimsPrincipal claimsPrincipal)
    {{
        if (claimsPrincipal != null &&
            claimsPrincipal.Identity != null &&
            !string.IsNullOrEmpty(claimsPrincipal.Identity.Name))
        {{
            return claimsPrincipal.Claims.Single(x => x.Type == Email).Value;
        }}

        return string.Empty;
    }}

    public static string GetUserEmailAddress(this HttpContext httpContext)
    {{
        if (httpContext != null)
        {{
            return GetUserEmailAddress(httpContext.User);
        }}

        return string.Empty;
    }}
}}
```

## BaseController

If you haven't already, add a the following BaseController (to be used by the proceeding {baseSettings.EntityName}Controller):

``` cs
public class BaseController : Controller
{{
    protected void AddErrors(string message)
    {{
        ModelState.AddModelError(string.Empty, message);
    }}

    protected void AddErrors(IdentityResult result)
    {{
        foreach (var error in result.Errors)
        {{
            ModelState.AddModelError(string.Empty, error.Description);
        }}
    }}

    protected void HandleIdentityResult(IdentityResult identityResult)
    {{
        if (!identityResult.Succeeded)
        {{
            var rulesExceptionDto = new CyrotixCmsRulesExceptionDto(new RulesExceptionDto());
            foreach (var error in identityResult.Errors)
            {{
                rulesExceptionDto.ErrorMessages.Add($""{{error.Code}}: {{error.Description}}"");
                rulesExceptionDto.Errors.Add(error.Code, new List<object> {{ error.Description }});
            }}
            throw new ErrorDtoException(500, rulesExceptionDto);
        }}
    }}

    protected object GetModelState()
    {{
        return ModelState.ToDictionary(x => string.IsNullOrEmpty(x.Key) ? ""_global"" : ToCamelCase(x.Key), x => x.Value.Errors.Select(y => y.ErrorMessage));
    }}

    protected string ToCamelCase(string s)
    {{
        if (string.IsNullOrEmpty(s))
            return s;

        if (!char.IsUpper(s[0]))
            return s;

        string camelCase = char.ToLower(s[0]).ToString();
        if (s.Length > 1)
            camelCase += s.Substring(1);

        return camelCase;
    }}

    protected Guid GetCurrentUserId()
    {{
        return ControllerContext.HttpContext.GetUserId();
    }}

    protected string GetCurrentUserEmailAddress()
    {{
        return ControllerContext.HttpContext.GetUserEmailAddress();
    }}
}}
```

## Dotnet Core API Controller

If you have a dotnet core api project that inherits from the project being generated, you can use the following Controller as a baseline:

``` cs
[Route(""api/[controller]"")]
public class {baseSettings.EntityName}Controller : BaseController
{{
    private readonly I{baseSettings.PluralizedEntityName} _{pluralizedEntityNameLowerCaseFirstChar};

    public {baseSettings.EntityName}Controller(
        I{baseSettings.PluralizedEntityName} {pluralizedEntityNameLowerCaseFirstChar})
    {{
        _{pluralizedEntityNameLowerCaseFirstChar} = {pluralizedEntityNameLowerCaseFirstChar};
    }}

    //[Authorize(""SomePolicy"")]
    [HttpGet(""{{{entityNameLowerCaseFirstChar}Id:guid}}"")]
    public virtual async Task<IActionResult> GetAsync([FromRoute] Guid {entityNameLowerCaseFirstChar}Id)
    {{
        var output = await _{pluralizedEntityNameLowerCaseFirstChar}.FindAsync({entityNameLowerCaseFirstChar}Id);
        if (output == null) return NotFound();
        return Ok(output);
    }}

    //[Authorize(""SomePolicy"")]
    [HttpGet()]
    public virtual async Task<IActionResult> GetAllAsync()
    {{
        var output = await _{pluralizedEntityNameLowerCaseFirstChar}.GetAllAsync();
        return Ok(output);
    }}

    //[Authorize(""SomePolicy"")]
    [HttpPost()]
    public virtual async Task<IActionResult> AddAsync([FromBody] {baseSettings.EntityName}Dto {entityNameLowerCaseFirstChar}Dto)
    {{
        var output = await _{pluralizedEntityNameLowerCaseFirstChar}.AddAsync({entityNameLowerCaseFirstChar}Dto{(auditable ? ", GetCurrentUserId()" : "")});
        return Ok(output);
    }}

    //[Authorize(""SomePolicy"")]
    [HttpPut()]
    public virtual async Task<IActionResult> PutAsync([FromBody] {baseSettings.EntityName}Dto {entityNameLowerCaseFirstChar}Dto)
    {{
        var output = await _{pluralizedEntityNameLowerCaseFirstChar}.UpdateAsync({entityNameLowerCaseFirstChar}Dto{(auditable ? ", GetCurrentUserId()" : "")});
        return Ok(output);
    }}

    //[Authorize(""SomePolicy"")]
    [HttpDelete()]
    public virtual async Task<IActionResult> DeleteAsync([FromBody] {baseSettings.EntityName}Dto {entityNameLowerCaseFirstChar}Dto)
    {{
        var output = await _{pluralizedEntityNameLowerCaseFirstChar}.DeleteAsync({entityNameLowerCaseFirstChar}Dto);
        return Ok(output);
    }}
}}
```


## React client

### {baseSettings.EntityName}Dto Type

You can use the following type model for the {baseSettings.EntityName}Dto:

``` ts
type {baseSettings.EntityName}Dto = {{
    {entityNameLowerCaseFirstChar}Id: string
    name: string
    enabled: boolean
}}
```

Changing the properties to match the {baseSettings.EntityName}Dto changes made in (step 2)[#next-steps] above.

### API Client Service

The following can be used to call the [Dotnet Core API Controller](dotnet-core-api-controller).  Put it in the following path ./services/{baseSettings.EntityName}.ts:

``` ts

export class BaseService<T extends baseType> {{
	baseUrl: string

	constructor(baseUrl: string) {{
		this.baseUrl = baseUrl
		if (!this.baseUrl.endsWith('/')) {{
			this.baseUrl += '/'
		}}
	}}

	getAll = (): Promise<IFetchResult<Array<T>>> => {{
		return HttpUtils.get(this.baseUrl)
	}}

	get = ({entityNameLowerCaseFirstChar}Id: string): Promise<IFetchResult<T>> => {{
		return HttpUtils.get(`${{this.baseUrl}}${{{entityNameLowerCaseFirstChar}Id}}`)
	}}

	post = (item: T): Promise<IFetchResult<T>> => {{
		return HttpUtils.post(this.baseUrl, item)
	}}

	put = (item: T): Promise<IFetchResult<T>> => {{
		return HttpUtils.put(this.baseUrl, item)
	}}

	delete = (item: T): Promise<IFetchResult<T>> => {{
		return HttpUtils.delete(this.baseUrl, item)
	}}
}}

export class {baseSettings.EntityName}Service extends BaseService<{baseSettings.EntityName}Dto> {{
	constructor() {{
		super('/api/{entityNameLowerCaseFirstChar}/')
	}}
}}
```

### Zustand Store

#### State
Put the following into the projects ./zustand/state.ts (BaseState might already be in the state.ts file):

``` ts
export type BaseState<T> = {{
	edit: boolean
	items: Array<T>
	item?: T
	loadingItems: boolean
	loadingItem: boolean
	savingItem: boolean
	rulesExceptionDto?: CyrotixCmsRulesExceptionDto
}}

export type {baseSettings.EntityName}State = BaseState<{baseSettings.EntityName}Dto> & {{
}}
```

#### Store

Put the following into the projects folder structure ./zustand/stores/{entityNameLowerCaseFirstChar}/store.ts:

``` ts
import {{ create }} from 'zustand'
import {{ immer }} from 'zustand/middleware/immer'
import {{ newGuid }} from '@cyrotix/core/helpers'
import {{ CyrotixCmsRulesExceptionDto }} from '@cyrotix/store-core'

const use{baseSettings.EntityName}Store = create(
	// devtools(
	immer<{baseSettings.EntityName}State>(() => ({{
		...initialState.{entityNameLowerCaseFirstChar},
	}})),
	// 	{{ name: '{baseSettings.EntityName}Store' }},
	// ),
)

export const selectors = {{
	use{baseSettings.PluralizedEntityName}: () => use{baseSettings.EntityName}Store((state: {baseSettings.EntityName}State) => state),
}}

const new{baseSettings.EntityName} = () => {{
	const set = use{baseSettings.EntityName}Store.setState

	const getNewState = () => ({{
		edit: false,
		item: {{
			{entityNameLowerCaseFirstChar}Id: newGuid,
			name: '',
			enabled: true
		}},
		loadingItem: false,
		rulesExceptionDto: undefined,
	}})
	set(getNewState())
}}

const load{baseSettings.EntityName} = async ({entityNameLowerCaseFirstChar}Id: string) => {{
	const set = use{baseSettings.EntityName}Store.setState

	set(
		(state): {baseSettings.EntityName}State => ({{
			...state,
			loadingItem: true,
			item: undefined,
		}}),
	)

	const response = await new {baseSettings.EntityName}Service().get({entityNameLowerCaseFirstChar}Id)

	if (!response.ok) {{
		set(state => ({{
			...state,
			loadingItem: false,
			item: undefined,
		}}))
		return null
	}} else {{
		set(state => ({{
			...state,
			loadingItem: false,
			edit: true,
			item: response.data,
		}}))
		return response.data
	}}
}}

const get{baseSettings.PluralizedEntityName} = async () => {{
	const set = use{baseSettings.EntityName}Store.setState
	const currentState = use{baseSettings.EntityName}Store.getState()

	set(state => ({{
		...state,
		loadingItems: true,
		items: [],
	}}))

	const response = await new {baseSettings.EntityName}Service().getAll()

	if (!response.ok) {{
		set(state => ({{
			...state,
			loadingItems: false,
			items: [],
		}}))
		return []
	}} else {{
		set(state => ({{
			...state,
			loadingItems: false,
			items: response.data,
		}}))
		return response.data
	}}
}}

const save{baseSettings.EntityName} = async ({entityNameLowerCaseFirstChar}Dto: {baseSettings.EntityName}Dto, edit: boolean) => {{
	const set = use{baseSettings.EntityName}Store.setState

	set(state => ({{
		...state,
		savingItem: true,
	}}))

	const response = edit ? await new {baseSettings.EntityName}Service().put({entityNameLowerCaseFirstChar}Dto) : await new {baseSettings.EntityName}Service().post({entityNameLowerCaseFirstChar}Dto)

	if (response.ok) {{
		set(state => ({{
			...state,
			edit: true,
			savingItem: false,
			item: response.data,
			rulesExceptionDto: undefined,
		}}))
		return response
	}} else {{
		set(state => ({{
			...state,
			savingItem: false,
			rulesExceptionDto: new CyrotixCmsRulesExceptionDto(response.data as any),
		}}))
		return {{
			...response,
			data: undefined,
		}}
	}}
}}

const delete{baseSettings.EntityName} = async ({entityNameLowerCaseFirstChar}Dto: {baseSettings.EntityName}Dto) => {{
	const set = use{baseSettings.EntityName}Store.setState

	set(state => ({{
		...state,
		savingItem: true,
	}}))

	const response = await new {baseSettings.EntityName}Service().delete({entityNameLowerCaseFirstChar}Dto)

	if (response.ok) {{
		set(state => ({{
			...state,
			edit: false,
			savingItem: false,
			item: response.data,
			rulesExceptionDto: undefined,
		}}))
		return response
	}} else {{
		set(state => ({{
			...state,
			savingItem: false,
			rulesExceptionDto: new CyrotixCmsRulesExceptionDto(response.data as any),
		}}))
		return {{
			...response,
			data: undefined,
		}}
	}}
}}

const reset{baseSettings.EntityName}State = () => {{
	use{baseSettings.EntityName}Store.setState(Object.assign({{}}, initialState.{entityNameLowerCaseFirstChar}), true)
}}

export const actions = {{
	load{baseSettings.EntityName},
	get{baseSettings.PluralizedEntityName},
	new{baseSettings.EntityName},
	save{baseSettings.EntityName},
	delete{baseSettings.EntityName},
	reset{baseSettings.EntityName}State,
}}
```

");
        }
    }
}
