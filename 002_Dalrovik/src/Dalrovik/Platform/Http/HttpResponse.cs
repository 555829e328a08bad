/*
 * Holds a finished HTTP response: status code, body bytes, headers keyed by name with a list of
 * values each, and an optional temporary file. Dispose or the finalizer deletes that file. Setters
 * are internal, so only code in the same assembly fills these values.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

using Dalrovik.Platform.Core;
using Dalrovik.Platform.Extensions;

namespace Dalrovik.Platform.Http
{
    public class HttpResponse : IDisposable
    {

        #region IDisposable Implementation

        public void Dispose()
        {
            // Deletes only when the path is set and the file still exists, then clears the path so
            // a second Dispose does nothing.
            if (!string.IsNullOrEmpty(TemporaryFilePath) && File.Exists(TemporaryFilePath))
            {
                File.Delete(TemporaryFilePath);
                TemporaryFilePath = string.Empty;
            }
        }

        /// <summary>
        /// Runs Dispose from the finalizer so the temporary file is also removed when callers never
        /// dispose.
        /// </summary>
        ~HttpResponse()
        {
            Dispose();
        }

        #endregion

        public int StatusCode
        {
            get;
            internal set;
        }

        public byte[] Data
        {
            get;
            internal set;
        }

        public Dictionary<string, List<string>> Headers
        {
            get;
            internal set;
        }

        public string TemporaryFilePath
        {
            get;
            internal set;
        }

        public bool IsKeepAlive
        {
            get
            {
                List<string> headerValues;
                // Needs a "Connection" entry with at least one value. Each whole value is
                // lower-cased and compared, so "Keep-Alive" counts but "keep-alive, Upgrade" does
                // not.
                if (Headers.TryGetValue("Connection", out headerValues) && headerValues != null && headerValues.Count > 0)
                    return headerValues.Any(v => v.ToLower() == "keep-alive");
                return false;
            }
        }

    }

}
