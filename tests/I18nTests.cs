/*
 * Checks that the I18n catalogue and the LangManager component switch languages. The constructor
 * writes a small English .mo file under the streaming assets folder. Each test loads that file for
 * en-US beside an empty zh-Hans catalogue, switches between the two, and checks the translations
 * and the count of change events. Dispose deletes the folder again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Game;
using MukioI18n;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Language switching: a catalogue loaded from a small .mo (written here) is used once its
    /// language is set, and setting a language raises the change event.
    /// </summary>
    public class I18nTests : IDisposable
    {
        /// <summary>
        /// A fresh folder name per instance. xUnit builds one instance per test, so each test
        /// writes and deletes its own file.
        /// </summary>
        private readonly string _dir = "i18n-test-" + Guid.NewGuid().ToString("N");
        private readonly CultureInfo _en = new CultureInfo("en-US");
        private readonly CultureInfo _zh = new CultureInfo("zh-Hans");

        public I18nTests()
        {
            string fullDir = Path.Combine(Application.streamingAssetsPath, _dir);
            Directory.CreateDirectory(fullDir);
            File.WriteAllBytes(Path.Combine(fullDir, "en_US.mo"), buildMo(new Dictionary<string, string>
            {
                [""] = "Content-Type: text/plain; charset=UTF-8\nPlural-Forms: nplurals=2; plural=(n != 1);\n",
                ["警告"] = "Warning",
                ["{0}张卡\0{0}张卡"] = "{0} card\0{0} cards",
                ["按钮\u0004确定"] = "OK",
            }));
        }

        public void Dispose()
        {
            Directory.Delete(Path.Combine(Application.streamingAssetsPath, _dir), true);
        }

        [Fact]
        public void SetLangSwitchesCatalogueAndRaisesEvent()
        {
            var i18n = new I18n();
            i18n.LoadFile(_dir + "/en_US.mo", _en);
            // The zh-Hans catalogue has no entries, so once it is set a lookup gives back its own
            // key, as the last assert shows.
            i18n.AddEmpty(_zh);
            int changes = 0;
            i18n.OnLanguageChange += () => changes++;

            i18n.SetLang(_en);
            Assert.Equal(1, changes);
            Assert.Equal("Warning", i18n._("警告"));
            // Three under the rule n != 1 picks the second form, "{0} cards", which reads "3
            // cards".
            Assert.Equal("3 cards", i18n._n("{0}张卡", "{0}张卡", 3, 3));
            Assert.Equal("OK", i18n._p("按钮", "确定"));
            Assert.Equal("未翻译", i18n._("未翻译"));

            i18n.SetLang(_zh);
            Assert.Equal(2, changes);
            Assert.Equal("警告", i18n._("警告"));
        }

        [Fact]
        public void LangManagerSetLanguageTranslatesAndRaisesEvent()
        {
            var go = new GameObject("LangManager");
            try
            {
                var lang = go.AddComponent<LangManager>();
                lang.i18n.LoadFile(_dir + "/en_US.mo", _en);
                lang.i18n.AddEmpty(_zh);
                int changes = 0;
                lang.OnLanguageChange += () => changes++;

                lang.setLanguage("en-US");
                Assert.Equal(1, changes);
                Assert.Equal("Warning", lang._("警告"));

                lang.setLanguage("zh-Hans");
                Assert.Equal(2, changes);
                Assert.Equal("警告", lang._("警告"));
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(go);
            }
        }

        /// <summary>
        /// A GNU .mo file (little-endian, no hash table) holding the given msgid/msgstr pairs.
        /// </summary>
        private static byte[] buildMo(IDictionary<string, string> messages)
        {
            // The originals are sorted ordinally, as the format expects, and the empty header key
            // sorts first.
            var entries = messages.OrderBy(p => p.Key, StringComparer.Ordinal)
                .Select(p => (id: Encoding.UTF8.GetBytes(p.Key), str: Encoding.UTF8.GetBytes(p.Value))).ToArray();
            int n = entries.Length;
            // The header is seven ints (28 bytes) and each table entry is a length and an offset
            // (8 bytes). With the four messages above, the original table starts at 28, the
            // translation table at 60 and the string data at 92.
            int idTable = 28, strTable = idTable + 8 * n, data = strTable + 8 * n;
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // Magic, revision 0, the count, both table offsets, a hash table size of 0, and a hash
            // offset pointed at the data.
            foreach (int v in new[] { unchecked((int)0x950412de), 0, n, idTable, strTable, 0, data })
                writer.Write(v);
            int offset = data;
            // Lengths leave out the NUL that ends each string, so each next offset steps one byte
            // further.
            foreach (var e in entries) { writer.Write(e.id.Length); writer.Write(offset); offset += e.id.Length + 1; }
            foreach (var e in entries) { writer.Write(e.str.Length); writer.Write(offset); offset += e.str.Length + 1; }
            foreach (var e in entries) { writer.Write(e.id); writer.Write((byte)0); }
            foreach (var e in entries) { writer.Write(e.str); writer.Write((byte)0); }
            return stream.ToArray();
        }
    }
}
