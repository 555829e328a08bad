/*
 * Sends a tweet through native code and reports the outcome asynchronously. The TweetParams
 * classes carry the message and URL, plus either a screenshot file name or raw image bytes, and
 * Tweet picks the native function from the runtime type of the parameters. Each tweet creates a
 * ServiceResponseHandle, hands its GCHandle pointer and the static OnResponseCallback to native
 * code, and returns the pending ServiceResponse, which the callback fulfils when native code
 * reports the result.
 */
using Dalrovik.Platform.Core;
using Dalrovik.Platform.Extensions;
using AOT;
using System;
using System.Runtime.InteropServices;

namespace Dalrovik.Platform.Twitter
{
    /// <summary>
    /// Passed as the base type, it sends only text and URL, through the screenshot call with a null
    /// file name.
    /// </summary>
    public class TweetParams
    {
        public string m_message;
        public string m_url;
    }

    public class TweetParamsScreenShot : TweetParams
    {
        public string m_screenShotFileName;
    }

    public class TweetParamsImageData : TweetParams
    {
        /// <summary>
        /// A null array is sent with a length of zero.
        /// </summary>
        public byte[] m_imageData;
    }

    public class TwitterService : ITwitterService
    {
        // the callback handed to native code must be static as it is also compiled with IL2CPP
        private delegate void OnResponseDelegate( IntPtr handle, PlatformErrorInternal error );

        IntPtr m_nativeServicePtr;

    #region Service Id

        public static string ServiceId
        {
            get
            {
                return "twitter";
            }
        }

     #endregion

    #region Native Code Import

        [DllImport("game")]
        static extern int BFTwitterCanTweet( IntPtr nativeServicePtr );

        /// <summary>
        /// The message is marshalled as a UTF-16 string, with its length passed alongside it; the
        /// URL and file name use default string marshalling.
        /// </summary>
        [DllImport("game")]
        static extern void BFTwitterTweetScreenShot( IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback, [MarshalAs(UnmanagedType.LPWStr)] string message, int messageLength, string url, string screenshotFileName );

        [DllImport("game")]
        static extern void BFTwitterTweetImageData(IntPtr nativeServicePtr, IntPtr handle, OnResponseDelegate callback, [MarshalAs(UnmanagedType.LPWStr)] string message, int messageLength, string url, byte[] imageData, int imageDataLen);
    #endregion
    
    #region Public Interface

        public TwitterService( IntPtr nativeServicePtr )
        {
            m_nativeServicePtr = nativeServicePtr;
        }

        /// <summary>
        /// Static so native code can call it; it recovers the ServiceResponseHandle from the
        /// GCHandle pointer and fulfils it, dropping the result if the lookup yields null.
        /// </summary>
        [MonoPInvokeCallback( typeof( OnResponseDelegate ) )]
        static void OnResponseCallback( IntPtr handle, PlatformErrorInternal error )
        {
            var responseHandle = ServiceResponseHandle<TwitterResponseCode>.ServiceResponseHandleFromIntPtr( handle );
            if ( responseHandle != null )
            {
                responseHandle.Fulfill( PlatformError<TwitterResponseCode>.MakeFromInternal( error ) );
            }
        }

        public bool CanTweet()
        {
            return BFTwitterCanTweet(m_nativeServicePtr).ToBool();
        }

        public ServiceResponse<TwitterResponseCode> Tweet(TweetParams tweetParams)
        {
            var responseHandle = new ServiceResponseHandle<TwitterResponseCode>();

            // Type tests choose the native call: screenshot parameters first, then image data, and
            // anything else falls through to the screenshot call with no file name. A null
            // tweetParams fails both tests and throws when its message is read in the last branch.
            if(tweetParams is TweetParamsScreenShot)
            {
                TweetParamsScreenShot sparams = (TweetParamsScreenShot)tweetParams;

                BFTwitterTweetScreenShot( 
                    m_nativeServicePtr, 
                    responseHandle.GCHandleAsIntPtr, 
                    OnResponseCallback, 
                    tweetParams.m_message, 
                    tweetParams.m_message.NullSafeLength(), 
                    tweetParams.m_url,
                    sparams.m_screenShotFileName );
            }
            else
            {
                if(tweetParams is TweetParamsImageData)
                {
                    TweetParamsImageData iparams = (TweetParamsImageData)tweetParams;

                    int imageLength = 0;
                    if(iparams.m_imageData != null)
                    {
                        imageLength = iparams.m_imageData.Length;
                    }

                    BFTwitterTweetImageData(
                        m_nativeServicePtr,
                        responseHandle.GCHandleAsIntPtr,
                        OnResponseCallback,
                        tweetParams.m_message,
                        tweetParams.m_message.NullSafeLength(),
                        tweetParams.m_url,
                        iparams.m_imageData,
                        imageLength                        
                    );
                }
                else
                {
                    BFTwitterTweetScreenShot(
                        m_nativeServicePtr,
                        responseHandle.GCHandleAsIntPtr,
                        OnResponseCallback,
                        tweetParams.m_message,
                        tweetParams.m_message.NullSafeLength(),
                        tweetParams.m_url,
                        null );
                }

            }

            // Returned before native code finishes; the caller waits on it for the result.
            return responseHandle.ServiceResponse;
        }
    #endregion
    }
}
