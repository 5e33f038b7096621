using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using GarlaRo.Common;
using GarlaRo.Http;
using Xunit;

namespace AntiSpamOutlookAddin.Tests
{
    public class HttpClientTests
    {
        /// <summary>What one request to a listener on 127.0.0.1 carried.</summary>
        private class Received
        {
            public string Method, Url, ContentType, Body, Custom;
        }

        /// <summary>
        /// call gets the listener's URL ending in /api/x and must return the client's response; the
        /// reply text is checked here, so every test also checks the response body.
        /// </summary>
        private static Received Serve(Func<string, HTTPResponseContent> call, int status = 200, string reply = "done")
        {
            int port = TestEnv.FreePort();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            try
            {
                // The task calls GetContext once, so the listener answers exactly one request per
                // Serve.
                Task<Received> served = Task.Run(() =>
                {
                    // GetContext blocks until a request arrives, which is why it runs on a task
                    // while this thread makes the call.
                    HttpListenerContext context = listener.GetContext();
                    Received received = new Received()
                    {
                        Method = context.Request.HttpMethod,
                        Url = context.Request.Url.PathAndQuery,
                        ContentType = context.Request.ContentType,
                        Custom = context.Request.Headers["X-Custom"],
                        Body = new StreamReader(context.Request.InputStream).ReadToEnd()
                    };
                    byte[] bytes = Encoding.UTF8.GetBytes(reply);
                    context.Response.StatusCode = status;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    // Closing the response ends the reply so that the client's read can return.
                    context.Response.Close();
                    return received;
                });
                HTTPResponseContent response = call("http://127.0.0.1:" + port + "/api/x");
                Assert.Equal(reply, response.GetResponseAsString());
                // If the task failed, Result rethrows its exception wrapped in an
                // AggregateException.
                return served.Result;
            }
            finally
            {
                // Closing in finally frees the port even when the client call throws, as in the
                // non-OK reply test.
                listener.Close();
            }
        }

        [Fact]
        public void GetSendsQueryParametersEncodedAndHeaders()
        {
            Received r = Serve(url => new HTTPClient().SendGetRequest(url + "?a=1",
                new Dictionary<string, string>() { { "q", "x y&z" }, { "mode", "get" } }, new Dictionary<string, string>() { { "X-Custom", "h" } }));
            Assert.Equal("GET", r.Method);
            // Extra parameters follow the existing query after "&", in dictionary order,
            // form-encoded: a space becomes "+" and "&" becomes "%26".
            Assert.Equal("/api/x?a=1&q=x+y%26z&mode=get", r.Url);
            Assert.Equal("h", r.Custom);
        }

        [Fact]
        public void PostSendsFormFields()
        {
            HTTPRequestContent form = new HTTPRequestContent(new Dictionary<string, string>() { { "user", "a b" }, { "n", "1" } });
            // URL_ENCODED sends the fields as a form body, so "a b" arrives as "a+b".
            form.SetContentType(HTTPRequestContent.ContentType.URL_ENCODED);
            Received r = Serve(url => new HTTPClient().SendPostRequest(url, null, form));
            Assert.Equal("POST", r.Method);
            Assert.Equal("application/x-www-form-urlencoded", r.ContentType);
            Assert.Equal("user=a+b&n=1", r.Body);
        }

        [Fact]
        public void PutSendsAJsonString()
        {
            // A string body is sent as application/json, and the "é" must arrive unchanged through
            // the listener's UTF-8 read.
            Received r = Serve(url => new HTTPClient().SendPutRequest(url, null, new HTTPRequestContent("{\"mode\":\"é\"}")));
            Assert.Equal("PUT", r.Method);
            Assert.Equal("application/json", r.ContentType);
            Assert.Equal("{\"mode\":\"é\"}", r.Body);
        }

        [Fact]
        public void DeleteSendsABody()
        {
            Received r = Serve(url => new HTTPClient().SendDeleteRequest(url, null, new HTTPRequestContent("[\"a@b.c\"]")));
            Assert.Equal("DELETE", r.Method);
            Assert.Equal("[\"a@b.c\"]", r.Body);
        }

        [Fact]
        public void StreamedUploadSendsTheWholeStreamAndClosesIt()
        {
            byte[] data = new byte[10000];
            for (int i = 0; i < data.Length; i++)
            {
                // The letters a to z repeat, so the 10000-byte body reads back as ASCII text.
                data[i] = (byte)('a' + i % 26);
            }
            MemoryStream stream = new MemoryStream(data);
            HTTPRequestContent content = new HTTPRequestContent(stream, HTTPRequestContent.ContentType.OCTET_STREAM) { ContentLength = data.Length };
            Received r = Serve(url => new HTTPClient().SendPostRequest(url, null, content));
            Assert.Equal("application/octet-stream", r.ContentType);
            Assert.Equal(Encoding.ASCII.GetString(data), r.Body);
            // CanRead is false because the client disposed the stream after sending it.
            Assert.False(stream.CanRead);

            // Without ContentLength, the same data must still arrive in full.
            HTTPRequestContent unknownLength = new HTTPRequestContent(new MemoryStream(data), HTTPRequestContent.ContentType.OCTET_STREAM);
            Assert.Equal(Encoding.ASCII.GetString(data), Serve(url => new HTTPClient().SendPostRequest(url, null, unknownLength)).Body);
        }

        [Fact]
        public void NonOkReplyThrowsWithTheServersReply()
        {
            GarlaRoException e = Assert.Throws<GarlaRoException>(() =>
                Serve(url => new HTTPClient().SendGetRequest(url, null, null), 400, "{\"data\":{\"moreInfo\":\"Data already exists\"}}"));
            Assert.Equal("{\"data\":{\"moreInfo\":\"Data already exists\"}}", e.Message);
            Assert.IsType<WebException>(e.InnerException);
        }

        [Fact]
        public void RequestGoesThroughTheProxyWhenItIsOn()
        {
            // Port 0 lets the OS pick a free port, which is read back from LocalEndpoint.
            TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            try
            {
                Task<string> requestLine = Task.Run(() =>
                {
                    using (TcpClient client = proxy.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        // Only the request line is read; a request sent to a proxy names the full
                        // target URL there, and that is what gets asserted.
                        string line = new StreamReader(stream).ReadLine();
                        // Content-Length 7 matches "proxied", and Connection: close tells the
                        // client the reply is complete.
                        byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 7\r\nConnection: close\r\n\r\nproxied");
                        stream.Write(reply, 0, reply.Length);
                        return line;
                    }
                });
                HTTPProxySettings settings = new HTTPProxySettings()
                {
                    UseProxy = true, HttpProxyHost = "127.0.0.1", HttpProxyPort = ((IPEndPoint)proxy.LocalEndpoint).Port
                };
                // The .invalid host never resolves, so the reply can only come through the proxy.
                HTTPResponseContent response = new HTTPClient(settings).SendGetRequest("http://evdeza-target.invalid/api/accounts", null, null);
                Assert.Equal("proxied", response.GetResponseAsString());
                Assert.Equal("GET http://evdeza-target.invalid/api/accounts HTTP/1.1", requestLine.Result);
            }
            finally
            {
                proxy.Stop();
            }
        }
    }
}
