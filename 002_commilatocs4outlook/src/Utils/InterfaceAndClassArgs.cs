/*
 * Argument guards written as extension methods. Each returns its argument unchanged so the check
 * can sit inline, and each throws ArgumentNullException on null or ArgumentException on an empty
 * string.
 */
using System;

namespace com.milato.cs4outlook.Utils
{
    sealed class ValidatedNotNullAttribute : Attribute
    {
        public ValidatedNotNullAttribute()
        {

        }
    }

    static class Args
    {
        public static T AsRequired<T>( [ValidatedNotNull] this T maybeNull, string name )
        {
            // For a non-nullable value type T this comparison is always false, so such values
            // always pass.
            if ( maybeNull == null )
                throw new ArgumentNullException( name );

            return maybeNull;
        }

        public static string AsRequiredAndNotEmpty( [ValidatedNotNull] this string maybeNullOrEmpty, string name )
        {
            string result = maybeNullOrEmpty.AsRequired( name );

            if ( result == string.Empty )
                throw new ArgumentException( "'" + name + "' must not be empty.", name );

            return result;
        }
    }
}
