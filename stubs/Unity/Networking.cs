// Stand-in for Unity's UnityEngine.Networking: UnityWebRequest does real HTTP through HttpClient; the coroutine
// that yields SendWebRequest() resumes once the call has finished (polled on the frame thread).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest)
        {
            this.webRequest = webRequest;
        }

        public UnityWebRequest webRequest { get; }

        internal override bool Poll() => webRequest.isDone;
    }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient Client = new HttpClient();

        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _form;
        private Task<Outcome> _task;
        private bool _isDone;

        private UnityWebRequest(string url, string method, Dictionary<string, string> form)
        {
            this.url = url;
            this.method = method;
            _form = form;
        }

        public string url { get; }

        public string method { get; }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public long responseCode { get; private set; }

        public string error { get; private set; }

        public bool isNetworkError { get; private set; }

        public bool isHttpError => responseCode >= 400;

        /// <summary>
        /// True once the HTTP call has finished; the results are taken over on the thread that asks.
        /// </summary>
        public bool isDone
        {
            get
            {
                if (!_isDone && _task != null && _task.IsCompleted)
                {
                    var outcome = _task.Result;
                    responseCode = outcome.Status;
                    downloadHandler.text = outcome.Body;
                    error = outcome.Error;
                    isNetworkError = outcome.NetworkError;
                    _isDone = true;
                }
                return _isDone;
            }
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", null);

        /// <summary>
        /// Sends the fields as an application/x-www-form-urlencoded body.
        /// </summary>
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields) =>
            new UnityWebRequest(uri, "POST", new Dictionary<string, string>(formFields));

        public void SetRequestHeader(string name, string value)
        {
            _headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns another operation on the same pending call and sends nothing,
            // unlike Unity, which throws InvalidOperationException when a request is sent twice.
            if (_task == null)
            {
                _task = SendAsync();
            }
            return new UnityWebRequestAsyncOperation(this);
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which aborts a request still in flight and
        /// frees its resources; here the HTTP call keeps running to its end.
        /// </summary>
        public void Dispose()
        {
        }

        private async Task<Outcome> SendAsync()
        {
            try
            {
                using var request = new HttpRequestMessage(new HttpMethod(method), url);
                if (_form != null)
                {
                    request.Content = new FormUrlEncodedContent(_form);
                }
                foreach (var header in _headers)
                {
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                    {
                        request.Content.Headers.Remove(header.Key);
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                using var response = await Client.SendAsync(request).ConfigureAwait(false);
                var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var status = (int)response.StatusCode;
                var error = status >= 400 ? "HTTP/1.1 " + status + " " + response.ReasonPhrase : null;
                return new Outcome(status, body, error, false);
            }
            catch (Exception e)
            {
                return new Outcome(0, null, e.Message, true);
            }
        }

        private sealed record Outcome(long Status, string Body, string Error, bool NetworkError);
    }
}
