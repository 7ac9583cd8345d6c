// Stands in for the Unity engine's WWW: an HTTP GET on a worker thread, waited on by coroutines. Only this machine is
// reached here: an address elsewhere fails as it would on a device with no network.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new() { Timeout = TimeSpan.FromSeconds(5) };
        volatile bool done;
        byte[] data;
        string err;

        public WWW(string url)
        {
            this.url = url;
            Task.Run(async () =>
            {
                try
                {
                    if (!new Uri(url).IsLoopback) throw new HttpRequestException("no network beyond this machine");
                    using (var r = await client.GetAsync(url))
                    {
                        data = await r.Content.ReadAsByteArrayAsync();
                        if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
                    }
                }
                catch (Exception e) { err = e.Message; }
                done = true;
            });
        }

        public string url { get; private set; }
        public string error => done ? err : null;
        public byte[] bytes => done && data != null ? data : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public Texture2D texture => done && err == null ? new Texture2D() : null;
        public override bool keepWaiting => !done;
    }
}
