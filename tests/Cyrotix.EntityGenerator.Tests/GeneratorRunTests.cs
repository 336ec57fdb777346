/*
 * Runs the built generator as a child process inside a fresh temporary folder and feeds its
 * standard input. The tests then check the exit code, which files exist, and exact text snippets
 * in the generated files and the ReadMe.
 */
using System.Diagnostics;
using Xunit;

namespace Cyrotix.EntityGenerator.Tests
{
    public class GeneratorRunTests : IDisposable
    {
        /// <summary>
        /// Supplies all five required options; the missing-option test drops the last one.
        /// </summary>
        private const string RequiredOptions = "--entity-name Product --pluralized-entity-name Products --root-namespace Acme.Shop --db-context-name ShopDbContext --ef-core-namespace Acme.Shop.Data";

        /// <summary>
        /// Relative paths expected for the entity Product; they match the BaseSettings path
        /// getters.
        /// </summary>
        private static readonly string[] EntityFiles =
        {
            "Entities/Product.cs",
            "DataTransformationObjects/Extensions/ProductMapper.cs",
            "Repositories/Interfaces/IProductRepository.cs",
            "Repositories/ProductRepository.cs",
            "Services/Interfaces/IProductService.cs",
            "Services/ProductService.cs",
            "Domains/Interfaces/IProducts.cs",
            "Domains/Products.cs"
        };

        private static readonly string[] CacheDomainFiles =
        {
            "CacheDomains/Interfaces/ICacheProducts.cs",
            "CacheDomains/CacheProducts.cs"
        };

        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own empty folder, and
        /// Dispose removes it recursively.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("entity-generator-").FullName;

        public void Dispose() => Directory.Delete(_folder, true);

        private (int ExitCode, string Output) Run(string arguments, string input = "")
        {
            // The dll path is quoted so that spaces in the test output directory survive. The
            // working directory makes the generator's relative paths land in _folder.
            var startInfo = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Cyrotix.EntityGenerator.dll")}\" {arguments}")
            {
                WorkingDirectory = _folder,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };

            using var process = Process.Start(startInfo);
            process.StandardInput.Write(input);
            // Closing stdin after the answers makes any further ReadLine in the generator return
            // null instead of blocking.
            process.StandardInput.Close();
            // Stderr is drained asynchronously while stdout is read, so a full stderr pipe cannot
            // stall the child while this side waits on stdout.
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEnd() + error.Result;
            process.WaitForExit();
            return (process.ExitCode, output);
        }

        private string Read(string relativePath) => File.ReadAllText(Path.Combine(_folder, relativePath));

        private string ReadMe() =>
            File.ReadAllText(Assert.Single(Directory.GetFiles(Path.Combine(_folder, ".entity-generator", "Product"), "ReadMe.md", SearchOption.AllDirectories)));

        [Fact]
        public void PlainRunWritesEveryFileButTheCacheDomainAndTheReadMe()
        {
            var (exitCode, output) = Run(RequiredOptions);

            // The output is passed as the failure message, so a nonzero exit shows the generator's
            // own text.
            Assert.True(exitCode == 0, output);
            Assert.All(EntityFiles, file => Assert.True(File.Exists(Path.Combine(_folder, file)), file));
            Assert.All(CacheDomainFiles, file => Assert.False(File.Exists(Path.Combine(_folder, file)), file));

            var entity = Read("Entities/Product.cs");
            Assert.Contains("namespace Acme.Shop.Entities", entity);
            // The plain run expects the class name followed by a space and a newline, where the
            // auditable run has a base class after the name.
            Assert.Contains("public class Product \n", entity);
            var mapper = Read("DataTransformationObjects/Extensions/ProductMapper.cs");
            Assert.Contains("internal static partial class ProductMapper", mapper);
            Assert.Contains("ToProductDtos(this IEnumerable<Product> products)", mapper);
            Assert.Contains("if (products == null)", mapper);
            var repository = Read("Repositories/ProductRepository.cs");
            Assert.Contains("ProductRepository : DbContextRepositoryAllIncludingBase<Product>, IProductRepository", repository);
            Assert.Contains("ShopDbContext shopDbContext) : base(shopDbContext)", repository);
            Assert.Contains("ProductService : AsyncService<IProductRepository, Product>, IProductService", Read("Services/ProductService.cs"));
            var domain = Read("Domains/Products.cs");
            Assert.Contains("namespace Acme.Shop.Domains\n", domain);
            Assert.Contains("public class Products : IProducts", domain);
            // Splitting on the snippet yields one more piece than there are occurrences, so this
            // asserts exactly two.
            Assert.Equal(2, domain.Split("product = new Product(productDto);").Length - 1);
            Assert.Contains("return products.ToProductDtos();", domain);
            var readMe = ReadMe();
            Assert.Contains("public DbSet<Product> Products { get; set; }", readMe);
            Assert.DoesNotContain("ICacheProducts", readMe);
            Assert.DoesNotContain("await ProductService.", readMe);
            // Each snippet is checked separately, and the \t and \n characters pin the exact
            // whitespace of the generated text.
            Assert.All(new[]
            {
                "[HttpGet(\"{productId:guid}\")]",
                "enabled: boolean\n",
                "items: Array<T>\n\titem?: T\n",
                "export type ProductState = BaseState<ProductDto> & {",
                "\t})\n\tset(getNewState())\n}",
                "loadingItem: true,\n\t\t\titem: undefined,",
                "loadingItems: false,\n\t\t\titems: response.data,",
                "export const actions = {\n"
            }, snippet => Assert.Contains(snippet, readMe));
        }

        [Fact]
        public void AuditableTenantBasedCacheDomainRunWritesTheirVariants()
        {
            var (exitCode, output) = Run(RequiredOptions + " --auditable --tenant-based --cache-domain");

            Assert.True(exitCode == 0, output);
            Assert.Contains("public class Product : AuditableTenantIdBase<Guid>", Read("Entities/Product.cs"));
            var repository = Read("Repositories/ProductRepository.cs");
            Assert.Contains("ProductRepository : DbContextTenantRepositoryAllIncludingBase<Product>", repository);
            Assert.Contains("ITenantIdResolver tenantIdResolver) : base(shopDbContext, tenantIdResolver)", repository);
            var service = Read("Services/ProductService.cs");
            Assert.Contains("ProductService : AsyncAuditableService<IProductRepository, Product, Guid>, IProductService", service);
            Assert.Contains("AddOrUpdateAudit(model, userId, add);", service);
            Assert.Contains("Task<ProductDto> AddAsync(ProductDto model, Guid userId);", Read("Domains/Interfaces/IProducts.cs"));
            Assert.Contains("public interface ICacheProducts : IProducts", Read(CacheDomainFiles[0]));
            Assert.Contains("public class CacheProducts : ICacheProducts", Read(CacheDomainFiles[1]));
            var readMe = ReadMe();
            Assert.Contains(".ForMember(dest => dest.CreatedBy, opt => opt.Ignore())", readMe);
            Assert.Contains("serviceCollection.AddScoped<ICacheProducts, CacheProducts>();", readMe);
            Assert.Contains("public class ProductController : BaseController", readMe);
        }

        [Fact]
        public void MissingRequiredOptionFailsAndNamesIt()
        {
            // Omits --ef-core-namespace. The run must fail, name the option, and create no
            // Entities folder.
            var (exitCode, output) = Run("--entity-name Product --pluralized-entity-name Products --root-namespace Acme.Shop --db-context-name ShopDbContext");

            Assert.NotEqual(0, exitCode);
            Assert.Contains("ef-core-namespace", output);
            Assert.False(Directory.Exists(Path.Combine(_folder, "Entities")));
        }

        [Fact]
        public void ExistingFileIsReplacedOnlyWhenTheAnswerIsYes()
        {
            Run(RequiredOptions);
            var entityPath = Path.Combine(_folder, "Entities", "Product.cs");

            // Both "n" and a closed stdin, which makes ReadLine return null, must leave the file
            // untouched.
            foreach (var answer in new[] { "n\n", "" })
            {
                File.WriteAllText(entityPath, "kept");
                var (_, output) = Run(RequiredOptions, answer);
                Assert.Contains("Overwrite", output);
                Assert.Equal("kept", File.ReadAllText(entityPath));
            }

            // The mixed-case "Yes" checks that the answer is compared case-insensitively.
            Run(RequiredOptions, "Yes\n");
            Assert.NotEqual("kept", File.ReadAllText(entityPath));
        }
    }
}
