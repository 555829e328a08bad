/*
 * Wraps an internal ErrorPayload and builds it from either an Exception or a condition string and
 * stack-trace text, plus an error level. Every other method forwards directly to the payload,
 * including context traces and Send.
 */
using Dalrovik.Platform.ErrorReporting.Internal;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Dalrovik.Platform.ErrorReporting
{
	public class ExceptionReport
	{
		/// <summary>
		/// Private, so callers reach the payload only through the forwarding methods below.
		/// </summary>
		private ErrorPayload ErrorPayload { get; set; }

		public ExceptionReport(Exception exception, ErrorLevel errorLevel)
		{
			ErrorPayload = new ErrorPayload();
			ErrorPayload.SetException(exception);
			ErrorPayload.ErrorLevel = errorLevel;
		}

		public ExceptionReport (String condition, string stackTrace, ErrorLevel errorLevel)
		{
			ErrorPayload = new ErrorPayload ();
			ErrorPayload.ErrorLevel = errorLevel;
			ErrorPayload.SetException(condition, stackTrace);
		}

		public string GetTopExceptionType()
		{
			return ErrorPayload.GetTopExceptionType();
		}		

		public string GetTopExceptionMessage()
		{
			return ErrorPayload.GetTopExceptionMessage();
		}

		public List<string> GetTopExceptionStrackFrameDescriptions()
		{
			return ErrorPayload.GetTopExceptionStrackFrameDescriptions();
		}

		public void SetContextTrace(StackTrace trace)
		{
			ErrorPayload.SetContextTrace(trace);
		}

		public void SetContextTraces(List<StackTrace> traces)
		{
			ErrorPayload.SetContextTraces(traces);
		}

		/// <summary>
		/// Whatever sending involves is done by ErrorPayload.Send.
		/// </summary>
		public void Send()
		{
			ErrorPayload.Send();
		}
	}
}
