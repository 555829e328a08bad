using Dalrovik.Platform.Core;
using System.Collections.Generic;

namespace Dalrovik.Platform.Http
{
	/// <summary>
	/// Service that mediates HTTP requests.
	/// </summary>
	public interface IHttpService
	{
		/// <summary>
		/// Performs a GET request.
		/// </summary>
		/// <returns>Response code and HTTP response object.</returns>
		/// <param name="url">URL.</param>
		/// <param name="headers">Optional headers.</param>
		/// <param name="queryParams">Optional query parameters.</param>
		ServiceResponse<HttpResponseCode, HttpResponse> Get(string url, Dictionary<string, string> headers, Dictionary<string, string> queryParams);

		/// <summary>
		/// Downloads a file by performing a GET request.
		/// </summary>
		/// <returns>Response code and HTTP response object.</returns>
		/// <param name="url">URL.</param>
		/// <param name="headers">Optional headers.</param>
		/// <param name="queryParams">Optional query parameters.</param>
		ServiceResponse<HttpResponseCode, HttpResponse> Download(string url, Dictionary<string, string> headers, Dictionary<string, string> queryParams);

		/// <summary>
		// Performs a synchronous GET request. Be warned, this will perfom a blocking request on the main thread.
		// Only use it if URL won't work with WWW class because of special characters.
		// Attempting to asynchronously perform an additional request while the synchronous web request is running
		// will result in an error and this GET will fail and return immediately.
		/// </summary>
		/// <param name="response">OUTPUT - HTTP response.</param>
		/// <param name="url">URL without an escaped charachters.</param>
		/// <param name="headers">Optional headers.</param>
		/// <param name="queryParams">Optional query parameters.</param>
		/// <param name="maxWaitSeconds">Optional parameter to control how long we wait for a synchronous get to end before giving up.</param>
		PlatformError<HttpResponseCode> SynchronousGet(out HttpResponse response, string url, Dictionary<string, string> headers, Dictionary<string, string> queryParams, float maxWaitSeconds = float.MaxValue );

		/// <summary>
		// Performs a POST request with a body.
		/// </summary>
		/// <param name="url">URL.</param>
		/// <param name="contentType">Content-type (e.g. "application/json; charset=utf-8").</param>
		/// <param name="requestBody">Request body.</param>
		/// <param name="headers">Headers.</param>
		ServiceResponse<HttpResponseCode, HttpResponse> PostWithBody(string url, string contentType, byte[] requestBody, Dictionary<string, string> headers);

		/// <summary>
		// Performs a POST request with a body.
		/// </summary>
		/// <returns>The with body.</returns>
		/// <param name="response">OUTPUT - HTTP response.</param>
		/// <param name="url">URL.</param>
		/// <param name="contentType">Content-type (e.g. "application/json; charset=utf-8").</param>
		/// <param name="requestBody">Request body.</param>
		/// <param name="headers">Headers.</param>
		/// <param name="maxWaitSeconds">Optional parameter to control how long we wait for a synchronous get to end before giving up.</param>
		PlatformError<HttpResponseCode> SynchronousPostWithBody(out HttpResponse response, string url, string contentType, byte[] requestBody, Dictionary<string, string> headers, float maxWaitSeconds = float.MaxValue );

	}
}
