/*
 * Applies updates to the ParsedException it is handed.
 */
namespace Alsanor.Services.ErrorAnalytics
{
    public interface IParsedExceptionUpdater
    {
        void UpdateParsedException(ParsedException parsedException);
    }
}
