/*
 * Builds a small WAV file in memory, passes it to the card manager's sound picker as the queued
 * file-browser answer, and pumps HostLoop until the load task finishes. The same is then done with
 * a non-WAV file, which must fail with a FormatException.
 */
using System;
using System.IO;
using System.Text;
using Game;
using SFB;
using UnityEngine;
using Xunit;

namespace Tests.CardPools
{
    /// <summary>
    /// A custom card sound chosen in the editor loads from its file; other formats are refused.
    /// </summary>
    public class CardSoundTests
    {
        /// <summary>
        /// A mono 16-bit PCM WAV file of the given samples at 8000 Hz.
        /// </summary>
        private static byte[] wav(short[] samples)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            // The RIFF size counts the 36 bytes from WAVE through the data chunk header plus two
            // bytes per sample.
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + samples.Length * 2); w.Write(Encoding.ASCII.GetBytes("WAVE"));
            // Format chunk: size 16, PCM, one channel, 8000 Hz, 16000 bytes per second (8000 × 2),
            // block align 2 and 16 bits per sample.
            w.Write(Encoding.ASCII.GetBytes("fmt ")); w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(samples.Length * 2);
            foreach (var s in samples) w.Write(s);
            return stream.ToArray();
        }

        [Fact]
        public void ChosenWavSoundLoadsAndOtherFormatIsRefused()
        {
            using (var scene = new CardPoolScene())
            {
                var path = Path.Combine(scene.dir, "hit.wav");
                // 16384 is half of 32768, so the second sample reads back as 0.5 in the clip's
                // float data.
                File.WriteAllBytes(path, wav(new short[] { 0, 16384, -16384, 0 }));
                StandaloneFileBrowser.queueAnswer(path);
                var task = scene.card.selectExternalSound();
                Assert.True(HostLoop.runUntil(() => task.IsCompleted, 10));
                var clip = task.Result;
                Assert.Equal(4, clip.samples);
                var data = new float[4];
                clip.GetData(data, 0);
                Assert.Equal(0.5f, data[1]);

                var other = Path.Combine(scene.dir, "hit.flac");
                File.WriteAllBytes(other, new byte[] { 1 });
                StandaloneFileBrowser.queueAnswer(other);
                var refused = scene.card.selectExternalSound();
                Assert.True(HostLoop.runUntil(() => refused.IsCompleted, 10));
                // The task faults instead of throwing directly, so the error is read as the inner
                // exception of its AggregateException.
                Assert.IsType<FormatException>(refused.Exception.InnerException);
            }
        }
    }
}
