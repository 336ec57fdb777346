/*
 * A contract for objects that create a ConsoleAppFilter through BuildFilter.
 */
using Microsoft.Extensions.DependencyInjection;

namespace ConsoleAppFramework;

internal interface IFilterFactory
{
    ConsoleAppFilter BuildFilter();
}
