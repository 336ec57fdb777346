/*
 * A delegate type taking ConsoleApp.GlobalOptionsBuilder by reference and returning an object.
 */
using Microsoft.Extensions.DependencyInjection;

namespace ConsoleAppFramework;

internal delegate object FuncGlobalOptionsBuilderObject(ref ConsoleApp.GlobalOptionsBuilder builder);
