// Stand-ins for the phone's audio: WaveOut, WaveIn, Sound and SpeakerPhone (PInvokeLibrary),
// Recorder and Player (OpenNETCF.Multimedia.Audio), and RIL (RilWrapper). Playing prints a
// device line, WaveOut's with the volume it was given; the microphone is the device folder's
// mic.wav (silence without it).
using System;
using System.IO;
using NAudio.Wave;
using Stubs;

namespace Stubs
{
    static class Wav
    {
        internal static TimeSpan Length(string file)
        {
            using (WaveFileReader reader = new WaveFileReader(file)) return reader.TotalTime;
        }

        /// <summary>Prints the playing line; detail, such as ", volume 30000", goes inside its brackets.</summary>
        internal static void Play(string file, TimeSpan length, string detail)
        {
            Device.Print("playing " + file + " (" + (int)length.TotalMilliseconds + " ms" + detail + ")");
        }

        /// <summary>Writes what the microphone heard for that long as a WAV; format null keeps mic.wav's.</summary>
        internal static void Record(Stream output, TimeSpan length, bool muted, WaveFormat format)
        {
            string mic = Path.Combine(Device.Folder, "mic.wav");
            WaveFileReader reader = !muted && File.Exists(mic) ? new WaveFileReader(mic) : null;
            int rate = reader != null ? reader.WaveFormat.SampleRate : 11025;
            ISampleProvider silence = new SilenceProvider(WaveFormat.CreateIeeeFloatWaveFormat(rate, 1)).ToSampleProvider();
            ISampleProvider heard = reader != null ? reader.ToSampleProvider().FollowedBy(silence) : silence;
            heard = heard.Take(length);
            if (format == null) format = new WaveFormat(rate, 16, 1);
            if (format.SampleRate != rate) heard = new NAudio.Wave.SampleProviders.WdlResamplingSampleProvider(heard, format.SampleRate);
            if (format.Channels == 2) heard = heard.ToStereo(1, 1);
            using (WaveFileWriter writer = new WaveFileWriter(output, format))
            {
                float[] samples = new float[4096];
                int n;
                // Take(length) takes everything when length is under one sample, so such a recording stays empty.
                bool empty = (int)(length.TotalSeconds * rate) == 0;
                while (!empty && (n = heard.Read(samples, 0, samples.Length)) > 0)
                {
                    if (format.BitsPerSample == 16) writer.WriteSamples(samples, 0, n);
                    else
                    {
                        byte[] bytes = new byte[n];
                        for (int i = 0; i < n; i++) bytes[i] = (byte)(Math.Max(-1f, Math.Min(1f, samples[i])) * 127 + 128);
                        writer.Write(bytes, 0, n);
                    }
                }
            }
            if (reader != null) reader.Dispose();
        }
    }
}

namespace PInvokeLibrary
{
    public class WaveOut : IDisposable
    {
        TimeSpan length;
        public void Play(string file, uint bufferSize, ushort volLeft, ushort volRight, uint volume)
        {
            if (!File.Exists(file)) throw new FileNotFoundException(file);
            length = Wav.Length(file);
            Wav.Play(file, length, ", volume " + volume);
        }
        public uint Milliseconds() { return (uint)length.TotalMilliseconds; }
        public void Dispose() { }
    }

    public class WaveIn : IDisposable
    {
        int max;
        DateTime start;
        bool muted;
        public void Preload(int maxMilliseconds, int bufferSize) { max = maxMilliseconds; }
        public void Start()
        {
            start = DateTime.Now;
            muted = Device.MicMuted;
            Device.Print("recording");
        }
        public void Save(string file)
        {
            TimeSpan length = DateTime.Now - start;
            if (length.TotalMilliseconds > max) length = TimeSpan.FromMilliseconds(max);
            using (FileStream output = File.Create(file)) Wav.Record(output, length, muted || Device.MicMuted, null);
            Device.Print("saved " + file + " (" + (int)length.TotalMilliseconds + " ms)");
        }
        public void Dispose() { }
    }

    public class Sound
    {
        static Sound playing;
        static DateTime until;
        string file;
        public Sound(string file) { this.file = file; }
        public void Play()
        {
            if (!File.Exists(file)) return;
            Stop();
            playing = this;
            TimeSpan length = Wav.Length(file);
            until = DateTime.Now + length;
            Wav.Play(file, length, "");
        }
        public void Stop()
        {
            if (playing != null && DateTime.Now < until) Device.Print("sound stopped");
            playing = null;
        }
    }

    public static class SpeakerPhone
    {
        public static void Speaker() { Device.ToggleSpeaker(); }
        public static bool GetSpeakerStatus() { return Device.SpeakerOn; }
    }
}

namespace RilWrapper
{
    public static class RIL
    {
        public static void Initialize() { }
        public static void SetMute() { Device.Mute(); }
    }
}

namespace OpenNETCF.Multimedia.Audio
{
    public enum SoundFormats
    {
        Mono16bit11kHz, Mono16bit22kHz, Mono16bit44kHz, Mono8bit11kHz, Mono8bit22kHz, Mono8bit44kHz,
        Stereo16bit11kHz, Stereo16bit22kHz, Stereo16bit44kHz, Stereo8bit11kHz, Stereo8bit22kHz, Stereo8bit44kHz
    }

    /// <summary>
    /// This Player has no members, so nothing can be played through it; OpenNETCF's Player plays
    /// WAV streams.
    /// </summary>
    public class Player
    {
    }

    /// <summary>Records the microphone for at most that long, then (or at Stop) writes the WAV and closes the stream.</summary>
    public class Recorder
    {
        readonly object sync = new object();
        Stream stream;
        WaveFormat format;
        DateTime start;
        short seconds;
        bool muted;
        System.Threading.Timer timer;
        public bool Recording { get; private set; }

        public void RecordFor(Stream stream, short seconds, SoundFormats format)
        {
            string name = format.ToString();
            int rate = name.EndsWith("11kHz") ? 11025 : name.EndsWith("22kHz") ? 22050 : 44100;
            this.format = new WaveFormat(rate, name.Contains("16bit") ? 16 : 8, name.StartsWith("Stereo") ? 2 : 1);
            this.stream = stream;
            this.seconds = seconds;
            start = DateTime.Now;
            muted = Device.MicMuted;
            Recording = true;
            Device.Print("recording " + name);
            timer = new System.Threading.Timer(delegate { Stop(); }, null, seconds * 1000, System.Threading.Timeout.Infinite);
        }

        public void Stop()
        {
            lock (sync)
            {
                if (!Recording) return;
                Recording = false;
                timer.Dispose();
                TimeSpan length = DateTime.Now - start;
                if (length.TotalSeconds > seconds) length = TimeSpan.FromSeconds(seconds);
                Wav.Record(stream, length, muted || Device.MicMuted, format);
                stream.Close();
                Device.Print("recorded " + (int)length.TotalMilliseconds + " ms");
            }
        }
    }
}
