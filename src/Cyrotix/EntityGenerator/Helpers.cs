/*
 * String and console helpers: a first-letter lower-casing extension, and an overwrite prompt that
 * reports whether a file may be written.
 */
namespace Cyrotix.EntityGenerator
{
    static class Helpers
    {
        public static string FirstCharToLowerCase(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            return char.ToLowerInvariant(value[0]) + value.Substring(1);
        }

        public static bool TestPathAndAsk(string path)
        {
            if (!File.Exists(path))
                return true;

            Console.Write($"{path} already exists. Overwrite it? (y/N) ");
            // ReadLine returns null once input is closed, so end of input gives false, as any
            // answer other than y or yes does.
            var answer = Console.ReadLine()?.Trim();

            return string.Equals(answer, "y", StringComparison.OrdinalIgnoreCase)
                || string.Equals(answer, "yes", StringComparison.OrdinalIgnoreCase);
        }
    }
}
