/*
 * A contract for types that parse a character span into T through a static TryParse.
 */
using System;

namespace ConsoleAppFramework;

internal interface IArgumentParser<T>
{
    static abstract bool TryParse(ReadOnlySpan<char> s, out T result);
}
