/*
 * Guards arguments: a null value, or an empty string, raises ArgumentNullException naming the
 * parameter, while other non-null values pass.
 */
using System;

static class ObjectExtensions
{
    public static void ThrowIfNullOrEmpty(this object v, string paramName)
    {
        if (v == null)
        {
            throw new ArgumentNullException(paramName);
        }
        else
        {
            string s = v as string;
            if (s != null && String.IsNullOrEmpty(s))
            {
                throw new ArgumentNullException(paramName);
            }
        }
    }
}
