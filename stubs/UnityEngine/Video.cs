// Stand-in for the Unity engine's VideoPlayer. Plain: no decoding. Prepare reads the URL on another
// thread; the next frame after it answers raises prepareCompleted (a 10 second clip at 30 frames a
// second, in targetTexture when it has one) or errorReceived. Time advances while playing; setting
// it raises seekCompleted a frame later.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Video
{
    /// <summary>
    /// Each Update handles at most one of three things, in this order: a finished prepare, a
    /// pending seek, or one step of playback, so a seek made during a prepare waits until the
    /// prepare has been handled.
    /// </summary>
    public class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public event EventHandler prepareCompleted;
        public event EventHandler seekCompleted;
        public event ErrorEventHandler errorReceived;

        private static readonly HttpClient client = new HttpClient();
        private const double ClipSeconds = 10, FrameRate = 30;
        private Task<bool> _preparing;
        private double _time;
        private bool _seekPending;

        public string url;
        public RenderTexture targetTexture;
        public double length { get; private set; }
        public ulong frameCount => (ulong)(length * FrameRate);
        public long frame => (long)(_time * FrameRate);
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public Texture texture { get; private set; }
        public float directAudioVolume { get; private set; } = 1f;

        public double time
        {
            get => _time;
            set { _time = Math.Clamp(value, 0, length); _seekPending = true; }
        }

        public void Prepare()
        {
            isPrepared = false;
            string source = url;
            _preparing = Task.Run(async () =>
            {
                try
                {
                    if (!source.StartsWith("http")) return File.Exists(source);
                    using var response = await client.GetAsync(source, HttpCompletionOption.ResponseHeadersRead);
                    return response.IsSuccessStatusCode;
                }
                catch (Exception) { return false; }
            });
        }

        /// <summary>
        /// Play on a player that is not prepared does nothing here, whereas Unity's Play prepares
        /// the clip first and then starts it.
        /// </summary>
        public void Play() => isPlaying = isPrepared;
        public void Pause() => isPlaying = false;
        /// <summary>
        /// trackIndex is ignored, so one volume covers every track, where Unity keeps a volume per
        /// track.
        /// </summary>
        public void SetDirectAudioVolume(ushort trackIndex, float volume) => directAudioVolume = volume;

        private void Update()
        {
            if (_preparing != null && _preparing.IsCompleted)
            {
                bool readable = _preparing.Result;
                _preparing = null;
                if (readable)
                {
                    length = ClipSeconds;
                    isPrepared = true;
                    texture = targetTexture != null ? targetTexture : new Texture2D(16, 9);
                    texture.name = Path.GetFileName(url);
                    prepareCompleted?.Invoke(this);
                }
                else errorReceived?.Invoke(this, "Cannot read " + url);
            }
            else if (_seekPending)
            {
                _seekPending = false;
                seekCompleted?.Invoke(this);
            }
            else if (isPlaying)
            {
                _time = Math.Min(length, _time + Time.deltaTime);
                isPlaying = _time < length;
            }
        }
    }
}
