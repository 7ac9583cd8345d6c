// Stand-in for UnityHTTP's Request and Response: the request is handed on to System.Net.Http.
using System;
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

        string method, uri;
        byte[] bytes;

        public Request(string method, string uri, byte[] bytes)
        {
            this.method = method;
            this.uri = uri;
            this.bytes = bytes;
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
                    using (HttpResponseMessage answer = await client.SendAsync(message))
                    {
                        byte[] body = await answer.Content.ReadAsByteArrayAsync();
                        response = new Response { status = (int)answer.StatusCode, Text = Encoding.UTF8.GetString(body) };
                    }
                }
                catch (Exception e)
                {
                    exception = e;
                }
                if (callback != null)
                    dispatcher.Enqueue(() => callback(this));
            });
        }
    }

    public class Response
    {
        public int status;
        public string Text;
    }
}
