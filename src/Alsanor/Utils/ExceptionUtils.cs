/*
 * Throws the given exception from methods typed to return a value, so a call fits where an
 * expression is required.
 */
using System;

namespace Alsanor.Utils
{
    public static class ExceptionUtils
    {
        public static object RethrowException(Exception e)
        {
            throw e;
        }

        public static T RethrowException<T>(Exception e)
        {
            throw e;
        }
    }
}
