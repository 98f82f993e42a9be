// Stand-in for the engine's web requests (WWW, WWWForm, UnityWebRequest): real HTTP through the
// framework's HttpClient, which takes the standard http_proxy setting. Not the engine; see README.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    /// <summary>
    /// WWW and UnityWebRequest.SendWebRequest both post the form's fields URL-encoded through one
    /// shared Http.Post. That call turns a non-success status or any thrown exception into
    /// Result.error, and code stays 0 when PostAsync itself throws. Dispose is empty on both
    /// classes, unlike Unity, where it frees the request's resources.
    /// </summary>
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Task<Http.Result> request;
        public WWW(string url, WWWForm form) { request = Http.Post(url, form); }
        public bool isDone { get { return request.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string text { get { return isDone ? request.Result.text : ""; } }
        public string error { get { return isDone ? request.Result.error : null; } }
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
        public void Dispose() { }
    }

    static class Http
    {
        internal class Result { public string text = "", error; public long code; }
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { PooledConnectionLifetime = TimeSpan.Zero }) { Timeout = TimeSpan.FromSeconds(10) };

        internal static async Task<Result> Post(string url, WWWForm form)
        {
            Result result = new Result();
            try
            {
                using (HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields)))
                {
                    result.code = (long)response.StatusCode;
                    result.text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode) result.error = "HTTP/1.1 " + result.code + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { result.error = e.GetBaseException().Message; }
            return result;
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        readonly string url;
        readonly WWWForm form;
        Http.Result result;
        UnityWebRequest(string url, WWWForm form) { this.url = url; this.form = form; }
        public static UnityWebRequest Post(string uri, WWWForm formData) { return new UnityWebRequest(uri, formData); }
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
            Http.Post(url, form).ContinueWith(t => { result = t.Result; op.isDone = true; });
            return op;
        }
        public bool isNetworkError { get { return result != null && result.code == 0 && result.error != null; } }
        public bool isHttpError { get { return result != null && result.code >= 400; } }
        public string error { get { return result?.error; } }
        public void Dispose() { }
    }
}
