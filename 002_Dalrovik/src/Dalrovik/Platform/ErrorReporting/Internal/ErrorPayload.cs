/*
 * Collects one error report for Newtonsoft.Json: the JsonProperty members, including the private
 * exception and trace fields, are written, while Exception and ActiveSocialServices are skipped.
 * One of the SetException overloads fills the type, message and frame lines. SetContextTraces adds
 * extra stacks, each reduced to trimmed lines. Send then passes the object to the registered error
 * reporting service.
 */
using Dalrovik.Platform.Core;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace Dalrovik.Platform.ErrorReporting.Internal
{
	/// <summary>
	/// One error report: the exception's type, message and frames, the device details and the
	/// context traces, sent as JSON through the error reporting service.
	/// </summary>
	internal class ErrorPayload : IErrorReport
	{
		public ErrorPayload()
		{
			ClientInfo = new ClientInfo();
			// The timestamp is taken when the payload is built, not when it is sent.
			UtcTimeStampUnixSeconds = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		[JsonIgnore]
		public Exception Exception { get; set; }

		[JsonProperty("application_id")]
		public string ApplicationId { get; set; }

		[JsonProperty("uuid")]
		public string Uuid { get; set; }

		[JsonProperty("error_level")]
		public ErrorLevel ErrorLevel { get; set; }

		[JsonProperty("product_data", NullValueHandling = NullValueHandling.Ignore)]
		public IDictionary ProductData { get; set; }

		[JsonIgnore]
		public List<string> ActiveSocialServices
		{
			// The list lives only in ClientInfo, which is why this property is JsonIgnore'd; it
			// reaches the JSON only if ClientInfo writes it under "client".
			get { return ClientInfo.ActiveSocialServices; }
			set { ClientInfo.ActiveSocialServices = value; }
		}

		[JsonProperty("timestamp")]
		public long UtcTimeStampUnixSeconds { get; private set; }

		[JsonProperty("client")]
		public ClientInfo ClientInfo { get; private set; }

		/// <summary>
		/// The JsonProperty attribute makes Newtonsoft serialize these private fields even though
		/// they are private.
		/// </summary>
		[JsonProperty("exception_type")]
		private string m_exceptionType;

		[JsonProperty("exception_message")]
		private string m_exceptionMessage;

		[JsonProperty("exception_frames")]
		private List<string> m_exceptionFrames = new List<string>();

		[JsonProperty("context_traces")]
		private List<List<string>> m_contextTraces = new List<List<string>>();

		public void SetException(Exception exception)
		{
			Exception = exception;
			m_exceptionType = exception.GetType().FullName;
			m_exceptionMessage = exception.Message;
			// An exception that was never thrown has a null StackTrace; Lines turns null into an
			// empty frame list.
			m_exceptionFrames = Lines(exception.StackTrace);
		}

		/// <summary>
		/// For a logged error: the condition reads "Type: message", and the stack trace holds one
		/// frame a line.
		/// </summary>
		public void SetException(string condition, string stackTrace)
		{
			// Example: "NullReferenceException: Object reference not set" gives type
			// "NullReferenceException" and message "Object reference not set". With no ": ", the
			// whole condition becomes the type and the message is empty. This overload leaves
			// Exception unset.
			int colon = condition.IndexOf(": ");
			m_exceptionType = colon < 0 ? condition : condition.Substring(0, colon);
			m_exceptionMessage = colon < 0 ? string.Empty : condition.Substring(colon + 2);
			m_exceptionFrames = Lines(stackTrace);
		}

		public string GetTopExceptionType()
		{
			return m_exceptionType;
		}

		public string GetTopExceptionMessage()
		{
			return m_exceptionMessage;
		}

		public List<string> GetTopExceptionStrackFrameDescriptions()
		{
			return m_exceptionFrames;
		}

		public void SetContextTrace(StackTrace trace)
		{
			SetContextTraces(new List<StackTrace> { trace });
		}

		public void SetContextTraces(List<StackTrace> traces)
		{
			// Replaces any earlier traces instead of appending to them.
			m_contextTraces = new List<List<string>>();
			foreach (StackTrace trace in traces)
			{
				m_contextTraces.Add(Lines(trace.ToString()));
			}
		}

		public string ToJson()
		{
			return JsonConvert.SerializeObject(this);
		}

		/// <summary>
		/// Nothing is sent when no error reporting service is registered.
		/// </summary>
		public void Send()
		{
			IErrorReportingService service = ServiceRegistry.GetService<IErrorReportingService>();
			if (service != null)
			{
				service.ReportError(this);
			}
		}

		/// <summary>
		/// Splits on '\n', trims each piece (which also drops a trailing '\r'), and discards blank
		/// pieces. For example, "  at A\r\n\n at B" becomes ["at A", "at B"].
		/// </summary>
		private static List<string> Lines(string text)
		{
			var lines = new List<string>();
			if (text != null)
			{
				foreach (string line in text.Split('\n'))
				{
					if (line.Trim().Length > 0)
					{
						lines.Add(line.Trim());
					}
				}
			}
			return lines;
		}
	}
}
