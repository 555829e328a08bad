/*
 * Wraps a native HTTP implementation: each request creates a response handle, passes its pointer
 * and the static OnResponseCallback to the native BFHttpDo entry point, and then returns or
 * inspects the handle's ServiceResponse. The native side reports back through OnResponseCallback,
 * which recovers the handle from that pointer, turns the raw status, body bytes and JSON-encoded
 * headers into an HttpResponse, and fulfills the handle. All requests share the native service
 * pointer given at construction. The asynchronous methods return the response object right away,
 * while the synchronous ones read its error or value as soon as the native call returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Dalrovik.Platform.Core;
using Dalrovik.Platform.Extensions;
using AOT;
using Newtonsoft.Json;

namespace Dalrovik.Platform.Http
{
    public class HttpService : IHttpService
    {
        /// <summary>
        /// Opaque pointer handed to every BFHttpDo call; it is stored as given and never checked
        /// here.
        /// </summary>
        private IntPtr m_nativeServicePtr;

        public HttpService(IntPtr nativeServicePtr)
        {
            m_nativeServicePtr = nativeServicePtr;
        }

        /// <summary>
        /// Fixed key "http" identifying this service.
        /// </summary>
        public static string ServiceId
        {
            get
            {
                return "http";
            }
        }

        /// <summary>
        /// Booleans cross the boundary as ints via ToInt32, and every array is preceded by its
        /// length, so a count of 0 goes with a null array.
        /// </summary>
        [DllImport("game", EntryPoint = "BFHttpDo")]
        private static extern void BFHttpDo(IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback, string url, string method, string contentTypeIfPostMethod, int downloadToTempFile, int headerLength, string[] headersKeys, string[] headerValues, int queryLength, string[] queryKeys, string[] queryValues, int requestBodyLength, byte[] requestBody, int synchronous, int synchronousWait);

        /// <summary>
        /// Matches the native callback layout: body and headers arrive as unmanaged pointers with
        /// byte lengths, and error is null on success.
        /// </summary>
        private delegate void OnResponseDelegate(IntPtr handle, PlatformErrorInternal error, int statusCode, int responseDataLength, IntPtr responseData, int headersLength, IntPtr headers, string temporaryFilePath);

        /// <summary>
        /// Marks the static method so native code can call it back under ahead-of-time compilation,
        /// which is why it is static and finds its request through the handle pointer.
        /// </summary>
        [MonoPInvokeCallback(typeof(OnResponseDelegate))]
        private static void OnResponseCallback(IntPtr handle, PlatformErrorInternal error, int statusCode, int responseDataLength, IntPtr responseData, int headersLength, IntPtr headers, string temporaryFilePath)
        {
            var responseHandle = ServiceResponseHandle<HttpResponseCode, HttpResponse>.ServiceResponseHandleFromIntPtr(handle);

            // If the pointer does not resolve to a handle, the result is dropped and nothing is
            // fulfilled.
            if (responseHandle != null)
            {
                HttpResponse response = null;

                // On error the response stays null, and only the converted error is passed to
                // Fulfill.
                if (error == null)
                {
                    response = new HttpResponse();
                    response.StatusCode = statusCode;
                    // The body bytes are copied into a managed array; with a length of 0, Data is
                    // left unset.
                    if (responseDataLength > 0)
                    {
                        var data = new byte[responseDataLength];
                        Marshal.Copy(responseData, data, 0, responseDataLength);
                        response.Data = data;
                    }
                    if (headersLength > 0)
                    {
                        // Headers come as a JSON object mapping each name to a list of values, for
                        // example {"Set-Cookie":["a","b"]}.
                        var headersString = MarshalExtensions.IntPtrByteArrayToString(headers, headersLength);
                        try
                        {
                            response.Headers = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(headersString);
                        }
                        catch (Exception e)
                        {
                            // A malformed header block is logged and replaced by an empty
                            // dictionary, so a successful response always has non-null Headers.
                            UnityEngine.Debug.LogErrorFormat("Exception deserializing headers for HTTP request: {0}", e.ToString());
                            response.Headers = new Dictionary<string, List<string>>();
                        }
                    }
                    else
                    {
                        response.Headers = new Dictionary<string, List<string>>();
                    }
                    response.TemporaryFilePath = temporaryFilePath;
                }

                responseHandle.Fulfill(PlatformError<HttpResponseCode>.MakeFromInternal(error), response);
            }
        }

        #region IHttpService implementation

        /// <summary>
        /// Sends a POST with no query parameters and returns without waiting; the result arrives
        /// through OnResponseCallback.
        /// </summary>
        public ServiceResponse<HttpResponseCode, HttpResponse> PostWithBody(string url, string contentType, byte[] requestBody, Dictionary<string, string> headers)
        {
            ServiceResponseHandle<HttpResponseCode, HttpResponse> responseHandle = new ServiceResponseHandle<HttpResponseCode, HttpResponse>();

            BFHttpDo(
                m_nativeServicePtr, 
                responseHandle.GCHandleAsIntPtr,
                OnResponseCallback,
                url, 
                "POST", 
                contentType, 
                false.ToInt32(),
                (headers != null ? headers.Count : 0), 
                headers != null && headers.Count > 0 ? headers.Keys.ToArray() : null, 
                headers != null && headers.Count > 0 ? headers.Values.ToArray() : null, 
                0, 
                null, 
                null, 
                requestBody != null ? requestBody.Length : 0, 
                requestBody, 
                false.ToInt32(),
                0
                );

            return responseHandle.ServiceResponse;
        }

        /// <summary>
        /// Returns the error, or null with outResponse set; outResponse is null whenever an error
        /// is returned.
        /// </summary>
        public PlatformError<HttpResponseCode> SynchronousPostWithBody(out HttpResponse outResponse, string url, string contentType, byte[] requestBody, Dictionary<string, string> headers, float maxWaitSeconds = float.MaxValue)
        {
            outResponse = null;
            ServiceResponseHandle<HttpResponseCode, HttpResponse> responseHandle = new ServiceResponseHandle<HttpResponseCode, HttpResponse>();

            BFHttpDo(
                m_nativeServicePtr, 
                responseHandle.GCHandleAsIntPtr, 
                OnResponseCallback,
                url, 
                "POST", 
                contentType, 
                false.ToInt32(),
                (headers != null ? headers.Count : 0), 
                headers != null && headers.Count > 0 ? headers.Keys.ToArray() : null, 
                headers != null && headers.Count > 0 ? headers.Values.ToArray() : null, 
                0, 
                null, 
                null, 
                requestBody != null ? requestBody.Length : 0, 
                requestBody, 
                true.ToInt32(),
                maxWaitSeconds != float.MaxValue ? (int)Math.Floor(maxWaitSeconds * 1000d) : 0
            );

            // The handle is read right after the native call returns, with no waiting on the
            // managed side.
            if (responseHandle.ServiceResponse.Error != null)
            {
                return responseHandle.ServiceResponse.Error;
            }
            else
            {
                outResponse = responseHandle.ServiceResponse.Value;

                return null;
            }
        }

        /// <summary>
        /// Plain GET: the body is kept in memory (downloadToTempFile is 0) and no content type or
        /// body is sent.
        /// </summary>
        public ServiceResponse<HttpResponseCode, HttpResponse> Get(string url, Dictionary<string, string> headers, Dictionary<string, string> queryParams)
        {
            ServiceResponseHandle<HttpResponseCode, HttpResponse> responseHandle = new ServiceResponseHandle<HttpResponseCode, HttpResponse>();

            BFHttpDo(
                m_nativeServicePtr, 
                responseHandle.GCHandleAsIntPtr,
                OnResponseCallback,
                url, 
                "GET", 
                string.Empty, 
                false.ToInt32(),
                (headers != null ? headers.Count : 0), 
                headers != null && headers.Count > 0 ? headers.Keys.ToArray() : null, 
                headers != null && headers.Count > 0 ? headers.Values.ToArray() : null, 
                (queryParams != null ? queryParams.Count : 0), 
                queryParams != null && queryParams.Count > 0 ? queryParams.Keys.ToArray() : null, 
                queryParams != null && queryParams.Count > 0 ? queryParams.Values.ToArray() : null, 
                0, 
                null, 
                false.ToInt32(),
                0
            );

            return responseHandle.ServiceResponse;
        }

        /// <summary>
        /// Same request as Get except for downloadToTempFile = 1, so the callback's
        /// temporaryFilePath is what fills TemporaryFilePath.
        /// </summary>
        public ServiceResponse<HttpResponseCode, HttpResponse> Download(string url, Dictionary<string, string> headers, Dictionary<string, string> queryParams)
        {
            ServiceResponseHandle<HttpResponseCode, HttpResponse> responseHandle = new ServiceResponseHandle<HttpResponseCode, HttpResponse>();

            BFHttpDo(
                m_nativeServicePtr, 
                responseHandle.GCHandleAsIntPtr,
                OnResponseCallback,
                url, 
                "GET", 
                string.Empty, 
                true.ToInt32(),
                (headers != null ? headers.Count : 0), 
                headers != null && headers.Count > 0 ? headers.Keys.ToArray() : null, 
                headers != null && headers.Count > 0 ? headers.Values.ToArray() : null, 
                (queryParams != null ? queryParams.Count : 0), 
                queryParams != null && queryParams.Count > 0 ? queryParams.Keys.ToArray() : null, 
                queryParams != null && queryParams.Count > 0 ? queryParams.Values.ToArray() : null, 
                0, 
                null, 
                false.ToInt32(),
                0
            );

            return responseHandle.ServiceResponse;
        }

        /// <summary>
        /// Synchronous form of Get; the result is held in memory, not written to a temporary file,
        /// and the wait limit is converted to milliseconds as in SynchronousPostWithBody.
        /// </summary>
        public PlatformError<HttpResponseCode> SynchronousGet(out HttpResponse outResponse, string url, Dictionary<string, string> headers, Dictionary<string, string> queryParams, float maxWaitSeconds = float.MaxValue)
        {
            outResponse = null;
            ServiceResponseHandle<HttpResponseCode, HttpResponse> responseHandle = new ServiceResponseHandle<HttpResponseCode, HttpResponse>();

            BFHttpDo(
                m_nativeServicePtr, 
                responseHandle.GCHandleAsIntPtr, 
                OnResponseCallback,
                url, 
                "GET", 
                string.Empty, 
                false.ToInt32(),
                (headers != null ? headers.Count : 0), 
                headers != null && headers.Count > 0 ? headers.Keys.ToArray() : null, 
                headers != null && headers.Count > 0 ? headers.Values.ToArray() : null, 
                (queryParams != null ? queryParams.Count : 0), 
                queryParams != null && queryParams.Count > 0 ? queryParams.Keys.ToArray() : null, 
                queryParams != null && queryParams.Count > 0 ? queryParams.Values.ToArray() : null, 
                0, 
                null, 
                true.ToInt32(),
                maxWaitSeconds != float.MaxValue ? (int)Math.Floor(maxWaitSeconds * 1000d) : 0
            );

            // A non-null error is returned as is, and outResponse keeps the null set at entry.
            if (responseHandle.ServiceResponse.Error != null)
            {
                return responseHandle.ServiceResponse.Error;
            }
            else
            {
                outResponse = responseHandle.ServiceResponse.Value;

                return null;
            }
        }

        #endregion
    }
}
