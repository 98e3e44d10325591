// Stand-in for the Libopus plug-in (Encoder, Decoder, SamplingRate, Application, Signal), handing on to the Concentus package (managed Opus).
using System;
using Concentus.Enums;
using Concentus.Structs;

// The managed codec is used directly (no native library lookup), hence the obsolete constructors.
#pragma warning disable CS0618

namespace Libopus
{
    public enum SamplingRate { Sampling08000 = 8000, Sampling12000 = 12000, Sampling16000 = 16000, Sampling24000 = 24000, Sampling48000 = 48000 }
    public enum Application { VOIP = 2048, AUDIO = 2049, RESTRICTED_LOWLATENCY = 2051 }
    public enum Signal { AUTO = -1000, VOICE = 3001, MUSIC = 3002 }

    public sealed class Encoder : IDisposable
    {
        readonly OpusEncoder _encoder;
        readonly int _channels;
        public Encoder(SamplingRate samplingRate, int channels, Application application)
        {
            _channels = channels;
            _encoder = new OpusEncoder((int)samplingRate, channels, (OpusApplication)(int)application);
        }
        public int Bitrate { get { return _encoder.Bitrate; } set { _encoder.Bitrate = value; } }
        public int Complexity { get { return _encoder.Complexity; } set { _encoder.Complexity = value; } }
        public Signal Signal { get { return (Signal)(int)_encoder.SignalType; } set { _encoder.SignalType = (OpusSignal)(int)value; } }
        /// <summary>Encodes one frame of interleaved samples (pcm.Length / channels per channel); answers the number of bytes written.</summary>
        public int Encode(float[] pcm, byte[] output)
        {
            return _encoder.Encode(pcm, pcm.Length / _channels, output, output.Length);
        }
        public void Dispose() { }
    }

    public sealed class Decoder : IDisposable
    {
        readonly OpusDecoder _decoder;
        readonly int _channels;
        public Decoder(SamplingRate samplingRate, int channels)
        {
            _channels = channels;
            _decoder = new OpusDecoder((int)samplingRate, channels);
        }
        /// <summary>Decodes one packet into interleaved samples; answers the samples per channel.</summary>
        public int Decode(byte[] data, float[] pcm)
        {
            return _decoder.Decode(data, pcm, pcm.Length / _channels, false);
        }
        public void Dispose() { }
    }
}
