/*
 * Error report contract. It bundles an exception with an application id, uuid, ErrorLevel, product
 * data and active social services. It also has a read-only UTC Unix timestamp in seconds and a
 * ToJson serializer.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Dalrovik.Platform.ErrorReporting
{
    public enum ErrorLevel : int
    {
        Critical = 0,
        Inconsequential = 1,
    }

    public interface IErrorReport
    {
        Exception Exception { get; set; }
        string ApplicationId { get; set; }
        string Uuid { get; set; }
        ErrorLevel ErrorLevel { get; set; }
        IDictionary ProductData { get; set; }
        List<string> ActiveSocialServices { get; set; }

        long UtcTimeStampUnixSeconds { get; }

        string ToJson();
    }
}
