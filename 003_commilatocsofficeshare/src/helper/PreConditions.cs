/*
 * Argument guards written as extension methods that return the checked value, so a check can be
 * chained on a parameter. ValidatedNotNull marks the checked parameter for code analysis.
 */
using System;

namespace com.milato.csofficeshare.helper
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property)]
    sealed class ValidatedNotNullAttribute : Attribute {}

    static class Args
    {
        
        public static T AsRequired<T>([ValidatedNotNull] this T maybeNull, string name)
        {
            if (maybeNull == null)
                throw new ArgumentNullException(name);

            return maybeNull;
        }
        /// <summary>
        /// Only the empty string fails here; a whitespace-only string passes.
        /// </summary>
        public static string AsRequiredAndNotEmpty([ValidatedNotNull] this string maybeNullOrEmpty, string name)
        {
            string value = maybeNullOrEmpty.AsRequired(name);

            if (value == string.Empty)
                throw new ArgumentException($"'{name}' must not be empty.", name);

            return value;
        }
    }
}
