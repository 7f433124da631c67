// Stand-in of the Unity engine: WWW, a real HTTP POST (System.Net.Http). The client honours
// HttpClient.DefaultProxy, so the host can send all of the game's traffic to a local server. progress
// is above zero once the request has been sent, 1 when the answer is in; no retries of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static HttpClient client;
        static IWebProxy client_proxy;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool sent, done;
        static int unanswered;
        // Requests not yet answered (nor failed): a test waits for them in real time.
        public static int Unanswered { get { return unanswered; } }
        string answer = "", failure;
        // As in Unity, the answer is seen from the frame after the request's.
        readonly int frame = Time.frameCount;

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
            PostContent content = new PostContent(postData, this);
            foreach (KeyValuePair<string, string> header in headers)
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            request.Content = content;
            Interlocked.Increment(ref unanswered);
            Send(Client(), request);
        }

        // One client while the default proxy stays the same.
        static HttpClient Client()
        {
            if (client == null || client_proxy != HttpClient.DefaultProxy)
            {
                client_proxy = HttpClient.DefaultProxy;
                client = new HttpClient();
            }
            return client;
        }

        async void Send(HttpClient http, HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await http.SendAsync(request, cancel.Token).ConfigureAwait(false))
                {
                    answer = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (response.StatusCode != HttpStatusCode.OK) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                failure = cancel.IsCancellationRequested ? "Request aborted" : e.Message;
            }
            done = true;
            Interlocked.Decrement(ref unanswered);
        }

        void Sent()
        {
            sent = true;
        }

        public bool isDone { get { return done && Time.frameCount > frame; } }
        public float progress { get { return done ? 1f : sent ? 0.5f : 0f; } }
        public string error { get { return done ? failure : null; } }
        public string text { get { return done ? answer : ""; } }
        public override bool keepWaiting { get { return !isDone; } }
        public void Dispose() { cancel.Cancel(); }

        // The body; once it is written to the connection, the request has been sent.
        sealed class PostContent : ByteArrayContent
        {
            readonly WWW owner;
            public PostContent(byte[] data, WWW owner) : base(data) { this.owner = owner; }
            protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context, CancellationToken token)
            {
                await base.SerializeToStreamAsync(stream, context, token).ConfigureAwait(false);
                owner.Sent();
            }
            protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
            {
                await base.SerializeToStreamAsync(stream, context).ConfigureAwait(false);
                owner.Sent();
            }
        }
    }
}
