// Stand-in for Android.Media of Mono.Android: a MediaPlayer that fetches its URI over HTTP and
// plays for as many seconds as the file has bytes, or until the device's `complete` command. As on
// Android, a stopped player must be prepared again: Start after Stop leaves it silent.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Media
{
    public enum Stream { Music = 3 }

    public class MediaPlayer
    {
        public interface IOnPreparedListener { void OnPrepared(MediaPlayer mp); }
        public interface IOnCompletionListener { void OnCompletion(MediaPlayer mp); }
        public interface IOnBufferingUpdateListener { void OnBufferingUpdate(MediaPlayer mp, int percent); }
        public interface IOnSeekCompleteListener { void OnSeekComplete(MediaPlayer mp); }

        internal Context Context;
        int duration, position;
        DateTime startedAt;
        bool stopped;
        IOnPreparedListener prepared;
        IOnCompletionListener completion;
        IOnBufferingUpdateListener buffering;
        IOnSeekCompleteListener seekComplete;

        public bool IsPlaying { get; private set; }
        public int Duration { get { return duration; } }

        public int CurrentPosition
        {
            get { return IsPlaying ? Math.Min(duration, position + (int)(DateTime.Now - startedAt).TotalMilliseconds) : position; }
        }

        // Null when the URI cannot be fetched, as Android's MediaPlayer.create answers.
        public static MediaPlayer Create(Context context, Android.Net.Uri uri)
        {
            byte[] data;
            try { string type; data = Device.Fetch(uri.ToString(), out type); }
            catch (Exception) { return null; }
            MediaPlayer mp = new MediaPlayer { Context = context, duration = data.Length * 1000 };
            Device.Players.Add(mp);
            return mp;
        }

        public void SetOnPreparedListener(IOnPreparedListener listener) { prepared = listener; }
        public void SetOnCompletionListener(IOnCompletionListener listener) { completion = listener; }
        public void SetOnBufferingUpdateListener(IOnBufferingUpdateListener listener) { buffering = listener; }
        public void SetOnSeekCompleteListener(IOnSeekCompleteListener listener) { seekComplete = listener; }
        public void SetAudioStreamType(Stream streamtype) { }
        public void SetScreenOnWhilePlaying(bool screenOn) { }

        public void Start()
        {
            if (IsPlaying || stopped) return;
            startedAt = DateTime.Now;
            IsPlaying = true;
            // Playing streams the file: its listeners hear buffering (all of it at once) and prepared.
            Device.Post(() =>
            {
                if (buffering != null) buffering.OnBufferingUpdate(this, 100);
                if (prepared != null) prepared.OnPrepared(this);
            });
        }

        public void Pause()
        {
            position = CurrentPosition;
            IsPlaying = false;
        }

        public void Stop()
        {
            stopped = true;
            IsPlaying = false;
            position = 0;
        }

        public void Reset() { Stop(); }

        public void Release()
        {
            Stop();
            Device.Players.Remove(this);
        }

        public void SeekTo(int msec)
        {
            position = Math.Max(0, Math.Min(duration, msec));
            startedAt = DateTime.Now;
            Device.Post(() => { if (seekComplete != null) seekComplete.OnSeekComplete(this); });
        }

        internal void Complete()
        {
            IsPlaying = false;
            position = duration;
            if (completion != null) completion.OnCompletion(this);
        }
    }
}
