using UnityEngine;

namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter (string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }

    public class StandaloneFileBrowser
    {
        private static IStandaloneFileBrowser _platformWrapper;

        static StandaloneFileBrowser ()
        {
#if UNITY_EDITOR
            _platformWrapper = new StandaloneFileBrowserWindows ();
#elif UNITY_STANDALONE_OSX
            _platformWrapper = new StandaloneFileBrowserMac ();
#elif UNITY_STANDALONE_WIN
            _platformWrapper = new StandaloneFileBrowserWindows ();
#elif UNITY_STANDALONE_LINUX
            _platformWrapper = new StandaloneFileBrowserLinux ();
#elif UNITY_WEBGL
            _platformWrapper = new StandaloneFileBrowserWebGL ();
#endif
        }

        #region File browser
        /// <summary>
        /// Open file browser dialog with the extension filters.
        /// </summary>
        /// <param name="title">Dialog title</param>
        /// <param name="directory">Root directory</param>
        /// <param name="extension">Allowed extension</param>
        /// <param name="multiselect">Allow multiple file selection</param>
        /// <returns>Selected files path</returns>
        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            ExtensionFilter[] extensions = string.IsNullOrEmpty (extension) ? null : new [] { new ExtensionFilter (string.Empty, extension) };
            return OpenFilePanel (title, directory, extensions, multiselect);
        }

        /// <summary>
        /// Open file browser dialog with the extension filters.
        /// </summary>
        /// <param name="title">Dialog title</param>
        /// <param name="directory">Root directory</param>
        /// <param name="extensions">Allowed extensions</param>
        /// <param name="multiselect">Allow multiple file selection</param>
        /// <returns>Selected files path</returns>
        public static string[] OpenFilePanel (string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            return _platformWrapper.OpenFilePanel(title, directory, extensions, multiselect);
        }

        /// <summary>
        /// Open folder browser dialog.
        /// </summary>
        /// <param name="title">Dialog title</param>
        /// <param name="directory">Root directory</param>
        /// <param name="multiselect">Allow multiple folder selection</param>
        /// <returns>Selected folder path</returns>
        public static string[] OpenFolderPanel (string title, string directory, bool multiselect)
        {
            return _platformWrapper.OpenFolderPanel(title, directory, multiselect);
        }

        /// <summary>
        /// Open save file browser dialog.
        /// </summary>
        /// <param name="title">Dialog title</param>
        /// <param name="directory">Root directory</param>
        /// <param name="defaultName">Default file name</param>
        /// <param name="extension">Allowed extension</param>
        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            ExtensionFilter[] extensions = string.IsNullOrEmpty (extension) ? null : new [] { new ExtensionFilter (string.Empty, extension) };
            return SaveFilePanel (title, directory, defaultName, extensions);
        }

        /// <summary>
        /// Open save file browser dialog.
        /// </summary>
        /// <param name="title">Dialog title</param>
        /// <param name="directory">Root directory</param>
        /// <param name="defaultName">Default file name</param>
        /// <param name="extensions">Allowed extension</param>
        public static string SaveFilePanel(string title, string directory, string defaultName, ExtensionFilter[] extensions)
        {
            return _platformWrapper.SaveFilePanel(title, directory, defaultName, extensions);
        }
        #endregion
    }
}
