/*
 * Parses a string to a Guid; null or unparsable input gives null instead of throwing.
 */
using System;

namespace TelleRo.Cms.Core.Extensions
{
    public static class StringExtensions
    {
        public static Guid? ToGuid(this string value)
        {
            return Guid.TryParse(value, out var result) ? result : (Guid?)null;
        }
    }
}
