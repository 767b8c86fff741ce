using System.Collections.Generic;
using System.IO;

namespace BranoVex
{
    /// <summary>
    /// Reports whether an update or an upload succeeded.
    /// </summary>
    public delegate void ZallezoCallbackDelegate(bool success);

    /// <summary>
    /// Gets the response code ("0" when unknown) and the body; (null, null) when the request failed.
    /// </summary>
    internal delegate void RequestFinishedCallback(string responseCode, Stream body);

    internal delegate void HttpRequestDelegate(string url, Dictionary<string, string> headers, string method, string body, int timeoutForRequest, RequestFinishedCallback cb);

    internal delegate List<ALStringPosition> CollectStringsOnScreenDelegate();

    internal delegate void ScreenshotCallbackDelegate(byte[] png);

    internal delegate void CaptureScreenshotDelegate(ScreenshotCallbackDelegate cb);

    internal delegate void UploadScreenshotDelegate(string url, Dictionary<string, string> headers, string stringBody, byte[] imageBody, ZallezoCallbackDelegate cb);
}
