/*
 * Error reporting contract: data providers are registered or unregistered, and each report is
 * submitted through ReportError.
 */
namespace Dalrovik.Platform.ErrorReporting
{
    public interface IErrorReportingService
    {
        void RegisterDataProvider(IErrorReportingDataProvider provider);
        void UnregisterDataProvider(IErrorReportingDataProvider provider);

        void ReportError(IErrorReport report);
    }
}
