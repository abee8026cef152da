/*
 * Holds path and logging settings for the plugin: the log path falls back lazily to
 * Log.LogDirectory when unset, the model folder name is fixed, and logging starts enabled.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace PluginLib.Utils
{
    public class PathConfig : IIiPathConfig
    {
        public string LogPath
        {
            get
            {
                // Both null and empty count as unset, so assigning an empty string brings back the
                // default on the next read.
                bool flag = string.IsNullOrEmpty(this._LogPath);
                if (flag)
                {
                    this._LogPath = Log.LogDirectory;
                }
                return this._LogPath;
            }
            set
            {
                this._LogPath = value;
            }
        }

        public string ModelFolderName
        {
            get
            {
                return "Model";
            }
        }

        public bool EnableLogging
        {
            get
            {
                return this._enableLogging;
            }
            set
            {
                this._enableLogging = value;
            }
        }

        private string _LogPath;

        private string _SupportFilesPath;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _enableLogging = true;
    }
}
