// Stand-in for UnityHTTP's Request and Response: the request is handed on to System.Net.Http.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace HTTP
{
    public class Request
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public Response response;
        public Exception exception;
        public bool isDone;

        string method, uri;
        byte[] bytes;
        Dictionary<string, string> headers = new Dictionary<string, string>();

        public Request(string method, string uri, byte[] bytes)
        {
            this.method = method;
            this.uri = uri;
            this.bytes = bytes;
        }

        public Request(string method, string uri) : this(method, uri, null) { }

        public void SetHeader(string name, string value)
        {
            headers[name] = value;
        }

        public void Send(Action<Request> callback)
        {
            ResponseCallbackDispatcher dispatcher = ResponseCallbackDispatcher.Init();
            Task.Run(async () =>
            {
                try
                {
                    var message = new HttpRequestMessage(new HttpMethod(method), uri);
                    if (bytes != null)
                        message.Content = new ByteArrayContent(bytes);
                    foreach (var h in headers)
                        if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
                            message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using (HttpResponseMessage answer = await client.SendAsync(message))
                    {
                        byte[] body = await answer.Content.ReadAsByteArrayAsync();
                        response = new Response { status = (int)answer.StatusCode, bytes = body, Text = Encoding.UTF8.GetString(body) };
                    }
                }
                catch (Exception e)
                {
                    exception = e;
                }
                isDone = true;
                if (callback != null)
                    dispatcher.Enqueue(() => callback(this));
            });
        }
    }

    public class Response
    {
        public int status;
        public string Text;
        public byte[] bytes;
    }
}
