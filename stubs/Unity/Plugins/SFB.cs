// Stand-in for the StandaloneFileBrowser plug-in (SFB): no dialog opens here. A dialog answers the
// next answer queued by the caller beforehand through StandaloneFileBrowser.queueAnswer(...) (paths
// for Open*Panel, one path for SaveFilePanel), else "cancelled": an empty array / empty string.
using System;
using System.Collections.Generic;

namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;
        public ExtensionFilter(string filterName, params string[] filterExtensions) { Name = filterName; Extensions = filterExtensions; }
    }

    public class StandaloneFileBrowser
    {
        static readonly Queue<string[]> _answers = new Queue<string[]>();

        /// <summary>Queues the answer of the next dialog: the chosen paths (none = cancelled).</summary>
        public static void queueAnswer(params string[] paths) { _answers.Enqueue(paths ?? new string[0]); }
        /// <summary>Drops the answers not yet used.</summary>
        public static void clearAnswers() { _answers.Clear(); }

        static string[] next(string title)
        {
            return _answers.Count > 0 ? _answers.Dequeue() : new string[0];
        }

        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            return next(title);
        }
        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            return next(title);
        }
        public static string[] OpenFolderPanel(string title, string directory, bool multiselect)
        {
            return next(title);
        }
        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            string[] a = next(title);
            return a.Length > 0 ? a[0] : string.Empty;
        }
        public static string SaveFilePanel(string title, string directory, string defaultName, ExtensionFilter[] extensions)
        {
            string[] a = next(title);
            return a.Length > 0 ? a[0] : string.Empty;
        }
    }
}
