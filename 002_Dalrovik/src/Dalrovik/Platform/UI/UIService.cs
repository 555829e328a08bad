/*
 * Bridges UI requests to the native "game" library. Each asynchronous public call creates a
 * ServiceResponseHandle, passes its GCHandle pointer and a static callback to a DllImport
 * function, and returns the handle's ServiceResponse at once. The native side later calls the
 * matching MonoPInvokeCallback method with that pointer. The callback resolves the handle and
 * fulfils it with a PlatformError of UIResponseCode built from PlatformErrorInternal, plus any
 * payload. Text fields cross as wide strings (LPWStr) with explicit lengths from NullSafeLength,
 * and every native call receives the service pointer given to the constructor.
 */
using System;
using System.Runtime.InteropServices;
using Dalrovik.Platform.Core;
using Dalrovik.Platform.Extensions;
using AOT;

namespace Dalrovik.Platform.UI
{
    /// <summary>
    /// Implements IUIService over native functions; an instance keeps only the native service
    /// pointer, and each request's state lives in its own handle.
    /// </summary>
    public class UIService : IUIService
    {
        /// <summary>
        /// Service identifier exposed statically, so it can be read without an instance.
        /// </summary>
        public static string ServiceId { get { return "platform_ui"; } }

        /// <summary>
        /// Opaque native service pointer, stored as given and passed first to every native function
        /// below.
        /// </summary>
        IntPtr m_nativeServicePtr;

        /// <summary>
        /// Native callback signatures. Each takes the request handle pointer first and a
        /// PlatformErrorInternal second, then the result payload if there is one. The ratings
        /// dialog and the alerts share OnShowAlertDelegate.
        /// </summary>
        private delegate void OnShowAlertDelegate(IntPtr handle, PlatformErrorInternal error, int alertResponse);
        private delegate void OnUIResponseDelegate(IntPtr handle, PlatformErrorInternal error);
        /// <summary>
        /// Text comes back as a raw byte pointer with its byte count and is decoded in
        /// OnTextInputCallback.
        /// </summary>
        private delegate void OnTextInputDelegate(IntPtr handle, PlatformErrorInternal error, int inputStringBytesLength, IntPtr inputStringBytes);
        private delegate void OnComposeMailDelegate(IntPtr handle, PlatformErrorInternal error, int composeMailResult);
        /// <summary>
        /// The selected date arrives as a Unix epoch time in a double, mirroring how ShowDatePicker
        /// sends its dates.
        /// </summary>
        private delegate void OnDatePickerDelegate(IntPtr handle, PlatformErrorInternal error, double dateEpochTime);
        private delegate void OnDialogButtonSelectedDelegate(IntPtr handle, PlatformErrorInternal error, int buttonIndex);

        /// <summary>
        /// Keeps the pointer only; no native call is made until a request method runs.
        /// </summary>
        public UIService(IntPtr nativeServicePtr)
        {
            m_nativeServicePtr = nativeServicePtr;
        }

        /// <summary>
        /// Ratings dialog native entry. It replies through OnShowAlertDelegate, so its result is an
        /// AlertResponse just like a plain alert.
        /// </summary>
        [DllImport ("game")]
        private static extern void BFPlatformUIShowRatingsDialog(IntPtr nativeServicePtr, IntPtr handle, OnShowAlertDelegate callback, 
            [MarshalAs(UnmanagedType.LPWStr)] string title, int titleLength,
            [MarshalAs(UnmanagedType.LPWStr)] string message, int messageLength,
            [MarshalAs(UnmanagedType.LPWStr)] string yesText, int yesLength,
            [MarshalAs(UnmanagedType.LPWStr)] string noText, int noLength
        );


        /// <summary>
        /// Synchronous native query returning a raw int that GetComposeMailAvailabilityState casts
        /// to MailCompseAvailabilityState.
        /// </summary>
        [DllImport ("game")]
        private static extern int BFPlatformUIGetComposeMailAvailabilitySate(IntPtr nativeServicePtr);

        /// <summary>
        /// Recipient arrays and attachment strings use default marshalling, unlike the LPWStr
        /// subject and body. Each array travels with its own count, and the HTML flag is an int.
        /// </summary>
        [DllImport ("game")]
        private static extern void BFPlatformUIShowComposeMailDialog(IntPtr nativeServicePtr, IntPtr handle, OnComposeMailDelegate callback, 
            string[] recipients, int receipientsLength, string[] ccRecipients, int ccRecipientsLength,
            string[] bccRecipients, int bccRecipientsLength,
            [MarshalAs(UnmanagedType.LPWStr)] string subject, int subjectLength,
            [MarshalAs(UnmanagedType.LPWStr)] string body, int bodyLength,
            string attachementMime,
            string attachmentFileName,
            byte[] attachmentData, int attachmentDataLength, int isBodyHtml
        );

        /// <summary>
        /// One native alert entry serves all three ShowAlert overloads. Button slots a caller does
        /// not use are filled with null and length 0.
        /// </summary>
        [DllImport ("game")]
        private static extern void BFPlatformUIShowAlert(IntPtr nativeServicePtr, IntPtr handle, OnShowAlertDelegate callback, 
            [MarshalAs(UnmanagedType.LPWStr)] string title, int titleLength,
            [MarshalAs(UnmanagedType.LPWStr)] string message, int messageLength,
            [MarshalAs(UnmanagedType.LPWStr)] string yesButton, int yesLength,
            [MarshalAs(UnmanagedType.LPWStr)] string noButton, int noLength,
            [MarshalAs(UnmanagedType.LPWStr)] string neutralButton, int neutralLength,
            int cancelable
        );


        /// <summary>
        /// Minimum, maximum and selected dates all cross as epoch doubles, with the button text as
        /// a wide string.
        /// </summary>
        [DllImport ("game")]
        private static extern void BFPlatformUIShowDatePicker(IntPtr nativeServicePtr, IntPtr handle, OnDatePickerDelegate callback, double minimumDateEpochTime, double maximumDateEpochTime, double selectedDateEpochTime, [MarshalAs(UnmanagedType.LPWStr)] string buttonText, int buttonLength);

        /// <summary>
        /// Button labels marshal as an array of wide strings. The label count and a parallel int
        /// array of per-label lengths go with them, in the same order.
        /// </summary>
        [DllImport ("game")]
        private static extern void BFPlatformUIShowDialogMultiButton(IntPtr nativeServicePtr, IntPtr handle, OnDialogButtonSelectedDelegate callback, 
            [MarshalAs(UnmanagedType.LPWStr)] string title, int titleLength,
            [MarshalAs(UnmanagedType.LPWStr)] string message, int messageLength,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] buttonLabels, int buttonLabelsLength, int[] buttonLabelLengths
        );

        /// <summary>
        /// Text prompt entry. Its result comes back as bytes through OnTextInputDelegate rather
        /// than as a marshalled string.
        /// </summary>
        [DllImport ("game")]
        private static extern void BFPromptForTextInput(IntPtr nativeServicePtr, IntPtr handle, OnTextInputDelegate callback, 
            [MarshalAs(UnmanagedType.LPWStr)] string startingText, int startingTextLength,
            [MarshalAs(UnmanagedType.LPWStr)] string placeholderText, int placeholderTextLength,
            [MarshalAs(UnmanagedType.LPWStr)] string confirmText, int confirmTextLength,
            [MarshalAs(UnmanagedType.LPWStr)] string cancelText, int cancelTextLength
        );

        /// <summary>
        /// Uses the payload-free OnUIResponseDelegate, so the caller receives only an error code,
        /// not which of the three buttons was chosen.
        /// </summary>
        [DllImport ("game")]
        private static extern void BFPromptForApplicationUpdate(IntPtr nativeServicePtr, IntPtr handle, OnUIResponseDelegate callback, 
            [MarshalAs(UnmanagedType.LPWStr)] string title, int titleLength,
            [MarshalAs(UnmanagedType.LPWStr)] string message, int messageLength,
            [MarshalAs(UnmanagedType.LPWStr)] string yesText, int yesLength,
            [MarshalAs(UnmanagedType.LPWStr)] string noText, int noLength,
            [MarshalAs(UnmanagedType.LPWStr)] string laterText, int laterLength
        );

        /// <summary>
        /// Orientation crosses as the UIOrientation value cast to int; the url uses default string
        /// marshalling.
        /// </summary>
        [DllImport ("game")]
        private static extern void BFPlatformUIShowWebView(IntPtr nativeServicePtr, IntPtr handle, OnUIResponseDelegate callback, string url, int orientation);


        /// <summary>
        /// Same as ShowWebView plus an onLoadJavascript string, also with default marshalling.
        /// </summary>
        [DllImport ("game")]
        private static extern void BFPlatformUIShowWebViewWithJavascript(IntPtr nativeServicePtr, IntPtr handle, OnUIResponseDelegate callback, string url, string onLoadJavascript, int orientation);


        /// <summary>
        /// Video playback reports completion only through the payload-free OnUIResponseDelegate.
        /// </summary>
        [DllImport ("game")]
        private static extern void BFPlatformUIPlayLocalVideo(IntPtr nativeServicePtr, IntPtr handle, OnUIResponseDelegate callback, string path, int orientation);

        /// <summary>
        /// Returns a native string marshalled by default string return marshalling; there is no
        /// callback.
        /// </summary>
        [DllImport ("game")]
        private static extern string BFGetAppRatingURL(IntPtr nativeServicePtr);

        /// <summary>
        /// Fire-and-forget call with no handle, callback or result.
        /// </summary>
        [DllImport ("game")]
        private static extern void BFLaunchExternalUrl(IntPtr nativeServicePtr, string url);


        /// <summary>
        /// The callback is static and marked MonoPInvokeCallback so native code can call it under
        /// AOT. It serves PromptForApplicationUpdate, both ShowWebView overloads and
        /// PlayLocalVideo.
        /// </summary>
        [MonoPInvokeCallback(typeof(OnUIResponseDelegate))]
        static void OnUIResponseCallback(IntPtr handle, PlatformErrorInternal error)
        {
            // The generic arguments must match those of the handle the request method created, or
            // the lookup cannot recover it.
            ServiceResponseHandle<UIResponseCode> handleObj =  ServiceResponseHandle<UIResponseCode>.ServiceResponseHandleFromIntPtr(handle);
            // When no handle is recovered the callback returns quietly, and nothing is fulfilled.
            if (handleObj != null)
            {
                // MakeFromInternal turns the native error struct into the typed PlatformError that
                // the caller's ServiceResponse reports.
                handleObj.Fulfill(PlatformError<UIResponseCode>.MakeFromInternal(error));
            }
        }

        /// <summary>
        /// Completes ShowComposeMailDialog requests.
        /// </summary>
        [MonoPInvokeCallback(typeof(OnComposeMailDelegate))]
        static void OnComposeMailCallback(IntPtr handle, PlatformErrorInternal error, int composeMailResult)
        {
            ServiceResponseHandle<UIResponseCode, MailComposeResult> handleObj =  ServiceResponseHandle<UIResponseCode, MailComposeResult>.ServiceResponseHandleFromIntPtr(handle);
            if (handleObj != null)
            {
                // The raw int is cast straight to MailComposeResult; a value with no named member
                // stays an unnamed enum value.
                handleObj.Fulfill(PlatformError<UIResponseCode>.MakeFromInternal(error), (MailComposeResult)composeMailResult);
            }
        }

        /// <summary>
        /// Completes PromptForTextInput requests, decoding the returned bytes into a string.
        /// </summary>
        [MonoPInvokeCallback(typeof(OnTextInputDelegate))]
        static void OnTextInputCallback(IntPtr handle, PlatformErrorInternal error, int inputStringBytesLength, IntPtr inputStringBytes)
        {
            ServiceResponseHandle<UIResponseCode, string> handleObj =  ServiceResponseHandle<UIResponseCode, string>.ServiceResponseHandleFromIntPtr(handle);
            if (handleObj != null)
            {
                // The result stays null unless the byte count is positive. A count of 0 therefore
                // gives null, not an empty string, while a count of 5 decodes 5 bytes from the
                // pointer.
                string inputString = null;
                if (inputStringBytesLength > 0)
                    inputString = inputStringBytes.IntPtrByteArrayToString(inputStringBytesLength);
                handleObj.Fulfill(PlatformError<UIResponseCode>.MakeFromInternal(error), inputString);
            }
        }


        /// <summary>
        /// Shared completion for ShowRatingsDialog and all ShowAlert overloads; the int reply is
        /// cast to AlertResponse.
        /// </summary>
        [MonoPInvokeCallback(typeof(OnShowAlertDelegate))]
        static void OnShowAlertCallback(IntPtr handle, PlatformErrorInternal error, int alertResponse)
        {
            ServiceResponseHandle<UIResponseCode, AlertResponse> handleObj =  ServiceResponseHandle<UIResponseCode, AlertResponse>.ServiceResponseHandleFromIntPtr(handle);
            if (handleObj != null)
            {
                handleObj.Fulfill(PlatformError<UIResponseCode>.MakeFromInternal(error), (AlertResponse)alertResponse);
            }
        }


        /// <summary>
        /// Completes ShowDialog. The button index from native code is forwarded unchanged as the
        /// response value.
        /// </summary>
        [MonoPInvokeCallback(typeof(OnDialogButtonSelectedDelegate))]
        static void OnDialogButtonSelectedCallback(IntPtr handle, PlatformErrorInternal error, int buttonIndex)
        {
            ServiceResponseHandle<UIResponseCode, int> handleObj =  ServiceResponseHandle<UIResponseCode, int>.ServiceResponseHandleFromIntPtr(handle);
            if (handleObj != null)
            {
                handleObj.Fulfill(PlatformError<UIResponseCode>.MakeFromInternal(error), buttonIndex);
            }
        }


        /// <summary>
        /// Completes ShowDatePicker, keeping only the calendar date of the chosen time.
        /// </summary>
        [MonoPInvokeCallback(typeof(OnDatePickerDelegate))]
        static void OnDatePickerDelegateCallback(IntPtr handle, PlatformErrorInternal error, double dateEpochTime)
        {
            ServiceResponseHandle<UIResponseCode, DateTime> handleObj = ServiceResponseHandle<UIResponseCode, DateTime>.ServiceResponseHandleFromIntPtr(handle);
            if (handleObj != null)
            {
                // Converts the epoch double back to a DateTime through the FromUnixTime extension.
                DateTime selectedDate = dateEpochTime.FromUnixTime();
                // Drops the time of day; for example, a reply for 14:30 on a given day becomes
                // midnight of that day. Building the value with new DateTime(y, m, d) leaves its
                // Kind Unspecified, whatever FromUnixTime returned.
                DateTime dateOnly = new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day);
                handleObj.Fulfill(PlatformError<UIResponseCode>.MakeFromInternal(error), dateOnly);
            }
        }


        /// <summary>
        /// Returns before the user answers; OnShowAlertCallback fulfils the response later.
        /// </summary>
        public ServiceResponse<UIResponseCode, AlertResponse> ShowRatingsDialog(string title, string message, string yesText, string noText)
        {             
            // The handle's GCHandle pointer is the only link the native callback has back to this
            // request.
            var result = new ServiceResponseHandle<UIResponseCode, AlertResponse>();

            BFPlatformUIShowRatingsDialog(m_nativeServicePtr, result.GCHandleAsIntPtr, OnShowAlertCallback, 
                title, title.NullSafeLength(),
                message, message.NullSafeLength(),
                yesText, yesText.NullSafeLength(),
                noText, noText.NullSafeLength()
            );

            return result.ServiceResponse;
        }

        /// <summary>
        /// Synchronous, unlike the dialog calls; the native int is cast directly to the enum.
        /// </summary>
        public MailCompseAvailabilityState GetComposeMailAvailabilityState()
        {
            return (MailCompseAvailabilityState)BFPlatformUIGetComposeMailAvailabilitySate(m_nativeServicePtr);
        }

        /// <summary>
        /// Each recipient list and the attachment data are copied to arrays and sent with their
        /// Count values. ToArray and Count are called on them directly, so those collections must
        /// not be null, while subject and body go through NullSafeLength.
        /// </summary>
        public ServiceResponse<UIResponseCode, MailComposeResult> ShowComposeMailDialog(ComposeMailParams composeParams)
        {
            var result = new ServiceResponseHandle<UIResponseCode, MailComposeResult>();

            BFPlatformUIShowComposeMailDialog(m_nativeServicePtr, result.GCHandleAsIntPtr, OnComposeMailCallback,
                composeParams.m_recipients.ToArray(), composeParams.m_recipients.Count,                  
                composeParams.m_ccRecipients.ToArray(), composeParams.m_ccRecipients.Count,                
                composeParams.m_bccRecipients.ToArray(), composeParams.m_bccRecipients.Count,           
                composeParams.m_subject, composeParams.m_subject.NullSafeLength(),
                composeParams.m_body, composeParams.m_body.NullSafeLength(),
                composeParams.m_attachmentMime,
                composeParams.m_attachmentFileName,
                composeParams.m_attachmentData.ToArray(), composeParams.m_attachmentData.Count,
                composeParams.m_isBodyHtml ? 1 : 0 
              );

            return result.ServiceResponse;
        }

        /// <summary>
        /// Single-button alert: null with length 0 fills the no and neutral slots, and cancelable
        /// crosses as an int through ToInt32.
        /// </summary>
        public ServiceResponse<UIResponseCode, AlertResponse> ShowAlert(string title, string message, string yesButton, bool cancelable)
        {                        
            var result = new ServiceResponseHandle<UIResponseCode, AlertResponse>();

            BFPlatformUIShowAlert(m_nativeServicePtr, result.GCHandleAsIntPtr, OnShowAlertCallback, title, title.NullSafeLength(), message, message.NullSafeLength(), yesButton, yesButton.NullSafeLength(), null, 0, null, 0, cancelable.ToInt32());

            return result.ServiceResponse;
        }

        /// <summary>
        /// Two-button alert: only the neutral slot is sent as null with length 0.
        /// </summary>
        public ServiceResponse<UIResponseCode, AlertResponse> ShowAlert(string title, string message, string yesButton, string noButton, bool cancelable)
        {
            var result = new ServiceResponseHandle<UIResponseCode, AlertResponse>();

            BFPlatformUIShowAlert(m_nativeServicePtr, result.GCHandleAsIntPtr, OnShowAlertCallback, title, title.NullSafeLength(), message, message.NullSafeLength(), yesButton, yesButton.NullSafeLength(), noButton, noButton.NullSafeLength(), null, 0, cancelable.ToInt32());

            return result.ServiceResponse;
        }

        /// <summary>
        /// Three-button alert: every button slot is filled from the arguments.
        /// </summary>
        public ServiceResponse<UIResponseCode, AlertResponse> ShowAlert(string title, string message, string yesButton, string noButton, string neutralButton, bool cancelable)
        {
            var result = new ServiceResponseHandle<UIResponseCode, AlertResponse>();

            BFPlatformUIShowAlert(m_nativeServicePtr, result.GCHandleAsIntPtr, OnShowAlertCallback, title, title.NullSafeLength(), message, message.NullSafeLength(), yesButton, yesButton.NullSafeLength(), noButton, noButton.NullSafeLength(), neutralButton, neutralButton.NullSafeLength(), cancelable.ToInt32());

            return result.ServiceResponse;
        }

        /// <summary>
        /// buttonLabels must not be null, since its Length sizes the lengths array. Each label gets
        /// one entry computed by NullSafeLength, at the same index as the label.
        /// </summary>
        public ServiceResponse<UIResponseCode, int> ShowDialog(string title, string message, string[] buttonLabels)
        {
            var result = new ServiceResponseHandle<UIResponseCode, int>();

            int[] lengths = new int[buttonLabels.Length];
            for (int i = 0; i < buttonLabels.Length; ++i)
            {
                lengths[i] = buttonLabels[i].NullSafeLength();
            }

            BFPlatformUIShowDialogMultiButton(m_nativeServicePtr, result.GCHandleAsIntPtr, OnDialogButtonSelectedCallback, title, title.NullSafeLength(), message, message.NullSafeLength(), buttonLabels, buttonLabels.Length, lengths);

            return result.ServiceResponse;
        }

        /// <summary>
        /// All three dates go through ToUnixTime before crossing. OnDatePickerDelegateCallback
        /// later truncates the reply to a date.
        /// </summary>
        public ServiceResponse<UIResponseCode, DateTime> ShowDatePicker(DateTime minimumDate, DateTime maximumDate, DateTime selectedDate, string buttonText)
        {
            var result = new ServiceResponseHandle<UIResponseCode, DateTime>();

            BFPlatformUIShowDatePicker(m_nativeServicePtr, result.GCHandleAsIntPtr, OnDatePickerDelegateCallback, minimumDate.ToUnixTime(), maximumDate.ToUnixTime(), selectedDate.ToUnixTime(), buttonText, buttonText.NullSafeLength());

            return result.ServiceResponse;
        }

        /// <summary>
        /// The response string is null whenever native code reports a non-positive byte count; see
        /// OnTextInputCallback.
        /// </summary>
        public ServiceResponse<UIResponseCode, string> PromptForTextInput(string startingText, string placeholderText, string confirmButton, string cancelButton)
        {
            var result = new ServiceResponseHandle<UIResponseCode, string>();

            BFPromptForTextInput(m_nativeServicePtr, result.GCHandleAsIntPtr, OnTextInputCallback, startingText, startingText.NullSafeLength(), placeholderText, placeholderText.NullSafeLength(), confirmButton, confirmButton.NullSafeLength(), cancelButton, cancelButton.NullSafeLength());

            return result.ServiceResponse;
        }

        /// <summary>
        /// The response carries only a UIResponseCode error, with no payload, completed by
        /// OnUIResponseCallback.
        /// </summary>
        public ServiceResponse<UIResponseCode> PromptForApplicationUpdate(string title, string message, string yesText, string noText, string laterText)
        {
            var result = new ServiceResponseHandle<UIResponseCode>();
            BFPromptForApplicationUpdate(m_nativeServicePtr, result.GCHandleAsIntPtr, OnUIResponseCallback, 
                title, title.NullSafeLength(),
                message, message.NullSafeLength(),
                yesText, yesText.NullSafeLength(),
                noText, noText.NullSafeLength(),
                laterText, laterText.NullSafeLength()
            );
            return result.ServiceResponse;
        }

        /// <summary>
        /// Completion arrives through OnUIResponseCallback with no payload.
        /// </summary>
        public ServiceResponse<UIResponseCode> ShowWebView(string url, UIOrientation orientation)
        {
            var result = new ServiceResponseHandle<UIResponseCode>();
            BFPlatformUIShowWebView(m_nativeServicePtr, result.GCHandleAsIntPtr, OnUIResponseCallback, url, (int)orientation);
            return result.ServiceResponse;
        }

        /// <summary>
        /// Overload that also passes onLoadJavascript to a separate native entry; completion works
        /// the same as the plain overload.
        /// </summary>
        public ServiceResponse<UIResponseCode> ShowWebView(string url, string onLoadJavascript, UIOrientation orientation)
        {
            var result = new ServiceResponseHandle<UIResponseCode>();
            BFPlatformUIShowWebViewWithJavascript(m_nativeServicePtr, result.GCHandleAsIntPtr, OnUIResponseCallback, url, onLoadJavascript, (int)orientation);
            return result.ServiceResponse;
        }

        /// <summary>
        /// Passes the path with default string marshalling; completion arrives through
        /// OnUIResponseCallback.
        /// </summary>
        public ServiceResponse<UIResponseCode> PlayLocalVideo(string path, UIOrientation orientation)
        {
            var result = new ServiceResponseHandle<UIResponseCode>();
            BFPlatformUIPlayLocalVideo(m_nativeServicePtr, result.GCHandleAsIntPtr, OnUIResponseCallback, path, (int)orientation);
            return result.ServiceResponse;
        }

        /// <summary>
        /// Synchronous; returns whatever string the native function yields.
        /// </summary>
        public string GetAppRatingURL()
        {
            return BFGetAppRatingURL(m_nativeServicePtr);
        }

        /// <summary>
        /// No response object is created, so the caller cannot learn whether the launch succeeded.
        /// </summary>
        public void LaunchExternalUrl(string url)
        {
            BFLaunchExternalUrl(m_nativeServicePtr, url);
        }
    }
}
