/*
 * Supplies one shared IErrorService: the first read of Instance creates an
 * ErrorAnalyticsErrorService, and every later read returns that same object.
 */
using Alsanor.DiamondDash.Foundation;

namespace Alsanor.DiamondDash.Services
{
    public static class ErrorService
    {
        private static IErrorService _instance = null;

        public static IErrorService Instance {
            get
            {
                return _instance ?? (_instance = CreateInternal());
            }
        }

        private static IErrorService CreateInternal()
        {
            return new ErrorAnalyticsErrorService();
        }
    }
}
