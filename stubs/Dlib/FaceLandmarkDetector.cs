// Stand-in for Dlib FaceLandmarkDetector (DlibFaceLandmarkDetector): face and landmark detection that finds no face.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace DlibFaceLandmarkDetector
{
    /// <summary>
    /// A detector built on a shape predictor file. No detection model runs here: Detect finds no
    /// face and DetectLandmark finds no point.
    /// </summary>
    public class FaceLandmarkDetector : IDisposable
    {
        private string m_shapePredictorPath;
        private bool m_disposed;

        public FaceLandmarkDetector(string in_shapePredictorFilePath)
        {
            m_shapePredictorPath = in_shapePredictorFilePath;
        }

        public void SetImage(Texture2D in_texture)
        {
            ThrowIfDisposed();
        }

        public void SetImage<T>(T[] in_array, int in_width, int in_height, int in_bytesPerPixel, bool in_flip) where T : struct
        {
            ThrowIfDisposed();
        }

        public List<Rect> Detect()
        {
            ThrowIfDisposed();
            return new List<Rect>();
        }

        public List<Vector2> DetectLandmark(Rect in_rect)
        {
            ThrowIfDisposed();
            return new List<Vector2>();
        }

        public void Dispose()
        {
            m_disposed = true;
        }

        private void ThrowIfDisposed()
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException("FaceLandmarkDetector");
            }
        }
    }

    /// <summary>
    /// File helpers.
    /// </summary>
    public static class Utils
    {
        private const string k_streamingAssetsFolder = "StreamingAssets";

        /// <summary>
        /// The full path of a file in the streaming assets folder (beside the program), or null
        /// when the file is not there.
        /// </summary>
        public static string getFilePath(string in_filepath, bool in_refresh = false)
        {
            string path = Path.Combine(AppContext.BaseDirectory, k_streamingAssetsFolder, in_filepath);
            return File.Exists(path) ? path : null;
        }
    }
}
