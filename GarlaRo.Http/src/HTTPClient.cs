/*
 * Sends synchronous HTTP GET, POST, PUT and DELETE requests through HttpWebRequest, with an
 * optional proxy and a request body that is form pairs, a string or a streamed upload. Every
 * public Send method passes to SendRequest, which appends query parameters to the URL, builds a
 * configured HttpWebRequest, adds headers, writes the body and wraps the response in
 * HTTPResponseContent. HTTPRequestContent records which body kind its constructor received, and
 * SendRequest picks the matching writer from that kind. Server and network failures come back as
 * GarlaRoException carrying the error response text. The certificate callback and
 * Expect100Continue are set on ServicePointManager, so they affect every request in the process.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Web;
using System.Net;
using System.IO;
using GarlaRo.Common;

namespace GarlaRo.Http
{
    public class HTTPProxySettings
    {
        public string HttpProxyHost { set; get; }
        public int HttpProxyPort { set; get; }
        public string HttpProxyUserName { set; get; }
        public string HttpProxyPassword { set; get; }
        public bool UseProxy { set; get; }
    }

    public class HTTPRequestContent
    {
        public enum Type
        {
            KV, STRING_CONTENT, STREAM
        }
        public enum ContentType
        {
            JSON, URL_ENCODED, UNSET, OCTET_STREAM
        }
        /// <summary>
        /// A value of -1 means the length is unknown, and WriteStreamContent then sends the body
        /// chunked; only STREAM bodies read this value.
        /// </summary>
        public long ContentLength { get; set; } = -1;
        Dictionary<string, string> paramTable;
        string requestBody;
        Stream stream;
        Type type;
        /// <summary>
        /// The dictionary constructor leaves this UNSET, so a KV body goes out with no Content-Type
        /// header unless SetContentType is called first.
        /// </summary>
        ContentType contentType = ContentType.UNSET;

        public HTTPRequestContent(Dictionary<string, string> paramTable)
        {
            this.paramTable = paramTable;
            type = Type.KV;
        }

        /// <summary>
        /// A body given without a content type is labelled as JSON.
        /// </summary>
        public HTTPRequestContent(string requestBody)
            : this(requestBody, ContentType.JSON)
        {
        }

        public HTTPRequestContent(string requestBody, ContentType contentType)
        {
            this.requestBody = requestBody;
            type = Type.STRING_CONTENT;
            this.contentType = contentType;
        }

        public HTTPRequestContent(Stream stream, ContentType contentType)
        {
            this.stream = stream;
            type = Type.STREAM;
            this.contentType = contentType;
        }
        public Type GetRequestType()
        {
            return type;
        }
        /// <summary>
        /// UNSET falls through to null, which SendRequest takes as a reason to leave the request's
        /// ContentType alone.
        /// </summary>
        public string GetContentTypeString()
        {
            switch (contentType)
            {
                case ContentType.JSON:
                    return "application/json";
                case ContentType.URL_ENCODED:
                    return "application/x-www-form-urlencoded";
                case ContentType.OCTET_STREAM:
                    return "application/octet-stream";
                        
            }
            return null;
        }
        public string GetRequestBody()
        {
            return requestBody;
        }

        public Dictionary<string, string> GetParamTable()
        {
            return paramTable;
        }
        public void SetContentType(ContentType contentType)
        {
            this.contentType = contentType;
        }
        public Stream GetStream()
        {
            return stream;
        }
    }
    public class HTTPResponseContent
    {
        HttpWebResponse response;
        public HTTPResponseContent(HttpWebResponse response)
        {
            this.response = response;
        }
        /// <summary>
        /// Disposing the reader also closes the response stream, so the body can be read only once,
        /// through this method or GetResponseAsStream but not both.
        /// </summary>
        public string GetResponseAsString()
        {
            using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                return sr.ReadToEnd();
        }
        /// <summary>
        /// The stream comes from the live response; the caller reads it and closes it, or calls
        /// TryClose.
        /// </summary>
        public Stream GetResponseAsStream()
        {
            return response.GetResponseStream();
        }
        public HttpStatusCode GetStatus()
        {
            return response.StatusCode;
        }
        /// <summary>
        /// Any exception from closing is swallowed, so this can run during cleanup without
        /// replacing an earlier exception.
        /// </summary>
        public void TryClose()
        {
            try
            {
                if (response != null)
                {
                    response.Close();
                }
            }
            catch (Exception) { }
        }
    }
    public class HTTPClient
    {
        HTTPProxySettings proxySettings;
        public HTTPClient()
        {

        }
        public HTTPClient(HTTPProxySettings proxySettings)
        {
            this.proxySettings = proxySettings;
        }
        public HTTPResponseContent SendGetRequest(string url, Dictionary<string, string> queryParams, Dictionary<string, string> headers)
        {
            return SendRequest(url, "GET", queryParams, headers, null);
        }

        public HTTPResponseContent SendPostRequest(string url, Dictionary<string, string> headers, HTTPRequestContent requestContent)
        {
            return SendRequest(url, "POST", null, headers, requestContent);
        }
        public HTTPResponseContent SendPutRequest(string url, Dictionary<string, string> headers, HTTPRequestContent requestContent)
        {
            return SendRequest(url, "PUT", null, headers, requestContent);
        }
        public HTTPResponseContent SendDeleteRequest(string url, Dictionary<string, string> headers, HTTPRequestContent requestContent)
        {
            return SendRequest(url, "DELETE", null, headers, requestContent);
        }

        /// <summary>
        /// Steps run in a fixed order: the URL is completed first, because the request object is
        /// created from it, and the body is written before GetResponse, which sends the request.
        /// </summary>
        private HTTPResponseContent SendRequest(string url, string requestMethod, Dictionary<string, string> queryParams, Dictionary<string, string> headers, HTTPRequestContent requestContent)
        {
            url = AppendQueryParamsToUrl(url, queryParams);

            SkipCertificateCheck();

            HttpWebRequest webRequest = GetWebRequest(url, requestMethod);

            if (headers != null)
            {
                foreach (string key in headers.Keys)
                {
                    webRequest.Headers.Add(key, headers[key]);
                }
            }

            // A body is written only for these three methods; SendGetRequest always passes null
            // content.
            if (requestMethod.Equals("PUT") || requestMethod.Equals("POST") || requestMethod.Equals("DELETE"))
            {
                if (requestContent != null)
                {
                    if (!string.IsNullOrEmpty(requestContent.GetContentTypeString()))
                    {
                        webRequest.ContentType = requestContent.GetContentTypeString();
                    }
                    // The constructor fixes a single type, so at most one of these three writers
                    // runs.
                    if (requestContent.GetRequestType() == HTTPRequestContent.Type.KV)
                    {
                        WriteKVRequestContent(webRequest, requestContent.GetParamTable());
                    }
                    if (requestContent.GetRequestType() == HTTPRequestContent.Type.STREAM)
                    {
                        WriteStreamContent(webRequest, requestContent.GetStream(), requestContent.ContentLength);
                    }
                    if (requestContent.GetRequestType() == HTTPRequestContent.Type.STRING_CONTENT)
                    {
                        WriteStringRequestContent(webRequest, requestContent.GetRequestBody());
                    }
                }
            }

            HttpWebResponse response = null;
            try
            {
                // HttpWebRequest throws WebException for error status codes, so a response that
                // reaches the return line has a success status.
                response = (HttpWebResponse)webRequest.GetResponse();
            }
            catch (WebException webException)
            {
                EvdezaMailLogger.WriteException(webException);
                // This text is kept when there is no response at all, for example on a timeout or
                // a failed connection.
                string responseString = "Internal Error";
                if (webException.Response != null)
                {
                    responseString = ReadResponseAsString(webException.Response);
                }
                
                // The original WebException stays as the inner exception, and the error body
                // becomes the message.
                throw new GarlaRoException(responseString, webException);      
            }
           

            return new HTTPResponseContent(response);
        }

        /// <summary>
        /// Installs a process-wide validation callback that accepts a server certificate only when
        /// SslPolicyErrors is None; it replaces any callback set elsewhere and is set again on
        /// every request.
        /// </summary>
        private void SkipCertificateCheck()
        {
            ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(ValidateRemoteCertificate);
        }

        private bool ValidateRemoteCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate cert, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors policyErrors)
        {
            return policyErrors == System.Net.Security.SslPolicyErrors.None;
        }
        /// <summary>
        /// Keys are appended as they are, and only values are URL-encoded, in dictionary order; for
        /// example, {a: "x y", b: "1"} gives "a=x+y&amp;b=1" after the trailing '&amp;' is removed.
        /// A null or empty dictionary gives "".
        /// </summary>
        public string GetParamsAsString(Dictionary<string, string> queryParams)
        {
            StringBuilder paramString = new StringBuilder();
            if (queryParams != null && queryParams.Count > 0)
            {
                foreach (string key in queryParams.Keys)
                {
                    paramString.Append(key).Append("=").Append(HttpUtility.UrlEncode(queryParams[key])).Append("&");
                }
                if (paramString.Length > 0)
                {
                    if (paramString[paramString.Length - 1].Equals('&'))
                    {
                        paramString.Remove(paramString.Length - 1, 1);
                    }
                }
            }
            return paramString.ToString();

        }
        public string ReadResponseAsString(WebResponse response)
        {
            using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                return sr.ReadToEnd();
        }

        public HttpWebRequest GetWebRequest(string url, string requestMethod)
        {
            // This flag is process-wide; it stops POST and PUT bodies from waiting on an interim
            // 100-continue reply.
            ServicePointManager.Expect100Continue = false;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = requestMethod;
            // A new GUID per request puts each request in its own connection group, so requests do
            // not share pooled connections.
            request.ConnectionGroupName = Guid.NewGuid().ToString();
            request.Timeout = 120 * 1000;//milli seconds
            request.ReadWriteTimeout = 120 * 1000;//milli seconds
            request.CachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);
            // A null proxy makes the request go direct and ignore the system default proxy.
            request.Proxy = GetProxy(url);
            return request;
        }

        private WebProxy GetProxy(string url)
        {
            if (proxySettings != null)
            {
                string proxyHost = proxySettings.HttpProxyHost;
                int proxyPort = proxySettings.HttpProxyPort;
                string proxyUser = proxySettings.HttpProxyUserName;
                string proxyPassword = proxySettings.HttpProxyPassword;
                if (proxySettings.UseProxy)
                {
                    // Port 0 passes this check; only -1 counts as unset.
                    if (proxyHost != null && !proxyHost.Trim().Equals("") && proxyPort != -1)
                    {
                        return GetProxy(url, proxyHost, proxyPort, proxyUser, proxyPassword);
                    }
                }
            }
            return null;
        }

        private WebProxy GetProxy(string url, string proxyHost, int proxyPort, string proxyUser, string proxyPassword)
        {
            if (proxyHost != null && !proxyHost.Trim().Equals("") && proxyPort != -1)
            {
                WebProxy proxyObject = new WebProxy(proxyHost, proxyPort);
                if (proxyUser != null)
                {
                    int pos = proxyUser.IndexOf("\\");
                    if (pos != -1)
                    {
                        string domain = proxyUser.Substring(0, pos);
                        string uname = proxyUser.Substring(pos + 1);
                        proxyObject.Credentials = new NetworkCredential(uname, proxyPassword, domain);
                    }
                    else
                    {
                        // Without a backslash the credential has no domain; a null password is
                        // passed through as it is.
                        proxyObject.Credentials = new NetworkCredential(proxyUser, proxyPassword);
                    }
                }
                return proxyObject;
            }
            return null;
        }
        private string AppendQueryParamsToUrl(string url, Dictionary<string, string> queryParams)
        {
            string paramString = GetParamsAsString(queryParams);
            if (!(string.IsNullOrEmpty(paramString)))
            {
                if (paramString.StartsWith("?") || paramString.StartsWith("&"))
                {
                    paramString = paramString.Remove(0, 1);
                }
                if (url.Contains("?"))
                {
                    url = url + "&" + paramString;
                }
                else
                {
                    url = url + "?" + paramString;
                }
            }
            return url;
        }



        /// <summary>
        /// Pairs are encoded the same way as query strings, so this suits a URL_ENCODED content
        /// type set by the caller.
        /// </summary>
        private void WriteKVRequestContent(HttpWebRequest request, Dictionary<string, string> paramDict)
        {
            string queryString = GetParamsAsString(paramDict);
            WriteStringRequestContent(request, queryString);
        }
        /// <summary>
        /// The text is written as UTF-8 bytes, and the request stream is closed in finally even
        /// when the write fails; a null body throws from GetBytes.
        /// </summary>
        private void WriteStringRequestContent(HttpWebRequest request, string param)
        {
            Stream requestStream = request.GetRequestStream();
            try
            {
                byte[] postBytes = Encoding.UTF8.GetBytes(param);
                requestStream.Write(postBytes, 0, postBytes.Length);
                requestStream.Flush();
            }
            finally
            {
                requestStream.Close();
            }
        }

        private void WriteStreamContent(HttpWebRequest request, Stream stream, long contentLength)
        {
            if (contentLength != -1)
            {
                request.ContentLength = contentLength;
            }
            else
            {
                request.SendChunked = true;
            }

            // With buffering off, the length must be set before the stream is opened, or the body
            // has to go out chunked; a ContentLength of -1 leaves it unset, so it goes chunked.
            request.AllowWriteStreamBuffering = false;
            // The 120-second limits from GetWebRequest are lifted for uploads, so a long upload is
            // not cut off; GetRequestStreamWithTimeout falls back to request.Timeout and so also
            // waits without limit.
            request.Timeout = Timeout.Infinite;
            request.ReadWriteTimeout = Timeout.Infinite;

            Stream requestStream = request.GetRequestStreamWithTimeout();
            try
            {
                // Copies in pieces no larger than this buffer until Read returns 0, so the whole
                // source is sent without being loaded into memory.
                byte[] buffer = new byte[4096 + 1];
                int bytesRead = stream.Read(buffer, 0, buffer.Length);
                while (bytesRead > 0)
                {
                    requestStream.Write(buffer, 0, bytesRead);
                    bytesRead = stream.Read(buffer, 0, buffer.Length);
                }
                requestStream.Flush();
            }
            finally
            {
                // The source stream is closed here even though the caller passed it in; it cannot
                // be reused after the upload, whether or not the upload succeeded.
                if (stream != null)
                {
                    stream.Close();
                }
                if (requestStream != null)
                {
                    requestStream.Close();
                }
            }
        }

    }

    public static class WebRequestExtensions
    {
        /// <summary>
        /// With no timeout given, the request's own Timeout is used.
        /// </summary>
        public static Stream GetRequestStreamWithTimeout(this WebRequest request, int? millisecondsTimeout = null)
        {
            return AsyncToSyncWithTimeout(request.BeginGetRequestStream, request.EndGetRequestStream, millisecondsTimeout ?? request.Timeout);
        }

        public static WebResponse GetResponseWithTimeout(this HttpWebRequest request, int? millisecondsTimeout = null)
        {
            return AsyncToSyncWithTimeout(request.BeginGetResponse, request.EndGetResponse, millisecondsTimeout ?? request.Timeout);
        }

        /// <summary>
        /// Begin runs with no callback or state, and the caller's thread blocks on the wait handle;
        /// a timeout of -1 (Timeout.Infinite) waits forever. When time runs out it throws a
        /// WebException with status Timeout, so callers catch it like other network failures;
        /// otherwise end returns the result and rethrows any error from the operation.
        /// </summary>
        static T AsyncToSyncWithTimeout<T>(Func<AsyncCallback, object, IAsyncResult> begin, Func<IAsyncResult, T> end, int millisecondsTimeout)
        {
            var asyncResult = begin(null, null);
            if (!asyncResult.AsyncWaitHandle.WaitOne(millisecondsTimeout))
            {
                var tex = new TimeoutException();
                throw new System.Net.WebException(tex.Message, tex, WebExceptionStatus.Timeout, null);
            }
            return end(asyncResult);
        }
    }
}
