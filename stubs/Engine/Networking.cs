// Stand-in for UnityEngine.Networking: UnityWebRequest over HttpClient. The environment variable
// STANDIN_HOSTS ("host=http://127.0.0.1:PORT;host2=...") sends the requests for a named host to this
// machine instead; the URLs the plug-ins hold stay as they are. WAV audio through
// UnityWebRequestMultimedia.GetAudioClip.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] Data;
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) => Data = data;
    }

    public class DownloadHandler
    {
        internal byte[] Data = Array.Empty<byte>();

        public string text => Encoding.UTF8.GetString(Data);

        // Reads the body once it has arrived; false marks data it could not process.
        internal virtual bool Receive(byte[] data)
        {
            Data = data;
            return true;
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        private AudioClip _clip;

        public static AudioClip GetContent(UnityWebRequest request) => (request.downloadHandler as DownloadHandlerAudioClip)?._clip;

        // A 16-bit PCM WAV file: its "fmt " and "data" chunks.
        internal override bool Receive(byte[] data)
        {
            base.Receive(data);
            try
            {
                using var reader = new BinaryReader(new MemoryStream(data));
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF")
                {
                    return false;
                }

                reader.ReadBytes(8);
                int channels = 1, frequency = 22050;
                while (reader.BaseStream.Position + 8 <= data.Length)
                {
                    string chunk = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    int size = reader.ReadInt32();
                    if (chunk == "fmt ")
                    {
                        reader.ReadInt16();
                        channels = reader.ReadInt16();
                        frequency = reader.ReadInt32();
                        reader.ReadBytes(size - 8);
                    }
                    else if (chunk == "data")
                    {
                        size = (int)Math.Min(size, data.Length - reader.BaseStream.Position);
                        var samples = new float[size / 2];
                        for (int i = 0; i < samples.Length; i++)
                        {
                            samples[i] = reader.ReadInt16() / 32768f;
                        }

                        _clip = AudioClip.Create("downloaded", samples.Length / channels, channels, frequency, false);
                        _clip.SetData(samples, 0);
                        return true;
                    }
                    else
                    {
                        reader.ReadBytes(size);
                    }
                }
            }
            catch (EndOfStreamException)
            {
            }

            return false;
        }
    }

    public enum AudioType
    {
        WAV = 20,
    }

    public static class UnityWebRequestMultimedia
    {
        /// <summary>
        /// The audio type is ignored and the body is always parsed as 16-bit PCM WAV; Unity picks
        /// the decoder from the audio type.
        /// </summary>
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAudioClip() };
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest Request;

        /// <summary>
        /// Result, response code and error are filled only when this is read; in Unity they update
        /// as the request ends, whether or not isDone is polled.
        /// </summary>
        public override bool isDone => Request.Finish();
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError,
        }

        /// <summary>
        /// Every request here times out after 30 seconds; a UnityWebRequest has no timeout unless
        /// its timeout property is set.
        /// </summary>
        private static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        private Task<(long code, byte[] body)> _task;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; }
        public string method { get; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        public void SetRequestHeader(string name, string value) => _headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var message = new HttpRequestMessage(new HttpMethod(method), MapHost(url));
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.Data);
            }

            foreach (var header in _headers)
            {
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            _task = Send(message);
            return new UnityWebRequestAsyncOperation { Request = this };
        }

        private static async Task<(long, byte[])> Send(HttpRequestMessage message)
        {
            using HttpResponseMessage response = await s_Client.SendAsync(message).ConfigureAwait(false);
            return ((long)response.StatusCode, await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
        }

        // Fills the result on the main thread once the request has ended.
        internal bool Finish()
        {
            if (result != Result.InProgress)
            {
                return true;
            }

            if (!_task.IsCompleted)
            {
                return false;
            }

            if (_task.IsFaulted || _task.IsCanceled)
            {
                error = _task.Exception?.GetBaseException().Message ?? "Request timed out";
                result = Result.ConnectionError;
                return true;
            }

            responseCode = _task.Result.code;
            bool processed = (downloadHandler ?? new DownloadHandler()).Receive(_task.Result.body);
            result = responseCode >= 400 ? Result.ProtocolError : processed ? Result.Success : Result.DataProcessingError;
            error = result == Result.Success ? null : $"HTTP/1.1 {responseCode}";
            return true;
        }

        private static string MapHost(string url)
        {
            var uri = new Uri(url);
            string map = Environment.GetEnvironmentVariable("STANDIN_HOSTS") ?? "";
            foreach (string[] pair in map.Split(';').Select(entry => entry.Split(new[] { '=' }, 2)).Where(pair => pair.Length == 2))
            {
                if (pair[0].Trim().Equals(uri.Host, StringComparison.OrdinalIgnoreCase))
                {
                    return pair[1].Trim().TrimEnd('/') + uri.PathAndQuery;
                }
            }

            return url;
        }

        /// <summary>
        /// Nothing is released here; Unity's Dispose frees the request's native resources and its
        /// handlers.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
