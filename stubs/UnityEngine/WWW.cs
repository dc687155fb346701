// Stand-in for UnityEngine (Unity engine): WWW. The program is offline: local files are read, web
// addresses fail with an error.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>A request, done when made: a local file ("file://" or a plain path) gives its bytes; anything else the error of an unreachable network.</summary>
    public class WWW : IDisposable
    {
        private readonly byte[] m_bytes = new byte[0];
        private readonly string m_error;

        public WWW(string url)
        {
            string l_path = url ?? string.Empty;
            if (l_path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                l_path = l_path.Substring("file://".Length);
            }
            if (l_path.Length > 0 && !l_path.Contains("://") && File.Exists(l_path))
            {
                m_bytes = File.ReadAllBytes(l_path);
            }
            else
            {
                m_error = "Cannot resolve destination host";
            }
        }

        public bool isDone
        {
            get { return true; }
        }

        public byte[] bytes
        {
            get { return m_bytes; }
        }

        public string error
        {
            get { return m_error; }
        }

        public void Dispose()
        {
        }
    }
}
