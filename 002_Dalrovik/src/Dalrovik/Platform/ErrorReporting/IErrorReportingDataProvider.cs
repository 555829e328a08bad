/*
 * Provider contract that returns data for an error report under DataIdentifier, split into plain
 * data and data to compress.
 */
using System;
using System.Collections.Generic;

namespace Dalrovik.Platform.ErrorReporting
{
    public interface IErrorReportingDataProvider
    {
        string DataIdentifier { get; }
        Dictionary<string, object> GetData(Exception exception, ErrorLevel errorLevel);
        Dictionary<string, object> GetDataToCompress(Exception exception, ErrorLevel errorLevel);
    }
}
