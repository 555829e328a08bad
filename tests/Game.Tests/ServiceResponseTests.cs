using System;
using System.Collections;
using Dalrovik.Platform.Core;
using Dalrovik.Platform.Coroutines;
using Dalrovik.Platform.UI;
using Xunit;

public class ServiceResponseTests
{
    private static IEnumerator Await(ServiceResponse<UIResponseCode, string> response, Action<string> done)
    {
        yield return response;
        done(response.Value);
    }

    [Fact]
    public void AResponseFulfilledThroughItsHandlePointerResumesTheCoroutine()
    {
        var handle = new ServiceResponseHandle<UIResponseCode, string>();
        IntPtr pointer = handle.GCHandleAsIntPtr;
        string received = null;
        var routines = new Routines();
        routines.Add(Await(handle.ServiceResponse, value => received = value));
        routines.Update();
        Assert.Null(received);

        ServiceResponseHandle<UIResponseCode, string>.ServiceResponseHandleFromIntPtr(pointer).Fulfill(null, "typed text");
        routines.Update();

        Assert.Equal("typed text", received);
        Assert.Null(handle.ServiceResponse.Error);
    }

    [Fact]
    public void AStaleOrForeignPointerResolvesToNull()
    {
        var handle = new ServiceResponseHandle<UIResponseCode>();
        IntPtr pointer = handle.GCHandleAsIntPtr;

        Assert.Null(ServiceResponseHandle<UIResponseCode, string>.ServiceResponseHandleFromIntPtr(pointer));

        ServiceResponseHandle<UIResponseCode>.ServiceResponseHandleFromIntPtr(pointer).Fulfill(null);

        Assert.Null(ServiceResponseHandle<UIResponseCode>.ServiceResponseHandleFromIntPtr(pointer));
    }

    [Fact]
    public void TheNativeErrorCodeIsReadBackAsTheServicesCode()
    {
        var handle = new ServiceResponseHandle<UIResponseCode>();
        IntPtr pointer = handle.GCHandleAsIntPtr;

        ServiceResponseHandle<UIResponseCode>.ServiceResponseHandleFromIntPtr(pointer)
            .Fulfill(PlatformError<UIResponseCode>.MakeFromInternal(new PlatformErrorInternal { code = 4, message = "no mail account" }));

        Assert.Equal(UIResponseCode.MailNotConfigured, handle.ServiceResponse.Error.Code);
        Assert.Contains("no mail account", handle.ServiceResponse.Error.ToString());
    }
}
