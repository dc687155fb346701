#if UNITY_ANDROID

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using DlibFaceLandmarkDetector;
using UnityEngine;

public class FaceRecognitionWorker
{
    public const string k_shapePredictorAssetPath = "shape_predictor_68_face_landmarks_for_mobile.dat";
    private FaceLandmarkDetector m_detector; // dlib
    private Thread m_thread;
    private AutoResetEvent m_event;
    private byte[] m_downSampled; // greyscale working buffer
    private byte[] m_pixelBuffer;
    private int m_width;
    private int m_height;
    private int m_frameIndex;
    /// <summary>
    /// Worker thread processed results
    /// </summary>
    public class ResultData
    {
        public long deltaTime;
        public int frame;
        public int count;
        public List<Rect> faces = new List<Rect>();
        public List<Vector2[]> points = new List<Vector2[]>();
    }

    public FaceRecognitionWorker()
    {
        m_detector = new FaceLandmarkDetector(Utils.getFilePath(k_shapePredictorAssetPath, false));
        m_pixelBuffer = new byte[0];
        IsAlive = true;
        IsRunning = false;
        Results = new ResultData();
        Results.frame = -1;
        m_event = new AutoResetEvent(false);
        m_thread = new Thread(Update);
        m_thread.Name = "FaceRecognitionWorker";
        m_thread.Start();
    }

    public bool IsAlive
    {
        get;
        private set;
    }

    public bool IsRunning
    {
        get;
        private set;
    }

    public ResultData Results
    {
        get;
        private set;
    }

    public byte[] PixelBuffer
    {
        get
        {
            return m_pixelBuffer;
        }
    }

    ~FaceRecognitionWorker()
    {
        Stop();
    }

    /// <summary>
    /// Setup new buffers upon change in resolution and detection method
    /// </summary>
    public void Process(int in_frame, FaceRecognitionNative.Data in_data)
    {
        // Ensure that our external buffer has enough space
        if (m_pixelBuffer.Length < in_data.bytesPerBuffer)
        {
            m_pixelBuffer = new byte[in_data.bytesPerBuffer];
        }

        // Ensure that greyscale buffer has the correct dimension
        var outputLength = (FaceRecognitionNative.IsNativeFaceDetectionSupported() ?
            in_data.bytesPerBuffer : (in_data.bytesPerBuffer >> 2)) / 3; // RGB -> Greyscale
        if (m_downSampled == null || outputLength != m_downSampled.Length)
        {
            m_downSampled = new byte[outputLength];
        }

        // Note: The pixel buffer may be read by the worker thread while it is
        // being overwritten here; this is accepted instead of buffering the data
        // and locking, which would be more computationally expensive.
        m_frameIndex = in_frame;
        var intPtr = new IntPtr(in_data.pixelBuffers.ToInt64() + (in_data.bytesPerBuffer * (in_frame % in_data.pixelBufferCount)));
        Marshal.Copy(intPtr, m_pixelBuffer, 0, in_data.bytesPerBuffer);
        m_width = in_data.width;
        m_height = in_data.height;
        Results.frame = in_frame;
        Results.deltaTime = 0L;
        Results.count = 0;
        IsRunning = true;
        m_event.Set();
    }

    public void Stop()
    {
        if (!IsAlive)
        {
            return;
        }
        IsAlive = false;
        IsRunning = false;
        m_event.Set();
        if (m_thread != null && m_thread.IsAlive)
        {
            m_thread.Join();
        }

        m_detector.Dispose();
        m_detector = null;
        m_pixelBuffer = null;
        m_downSampled = null;
        Results = null;
    }

    // Averages each 2x2 block of RGB pixels and converts it to greyscale
    // For simplicity, we stick with fixed width/height image size (fixed bit shift)
    private void DownsampleAndGreyscaleImageHalfRes()
    {
        // Downsample frame to 1/2 size and convert to greyscale
        var outputWidth = m_width >> 1;
        var outputHeight = m_height >> 1;
        var writeIndex = 0;
        var readIndex = 0;
        var pixelSkip = 3; // RGB
        var nextRow = pixelSkip * m_width;

        for (var inY = 0; inY < outputHeight; inY++)
        {
            for (var inX = 0; inX < outputWidth; inX++)
            {
                var r = (m_pixelBuffer[readIndex] +
                        m_pixelBuffer[readIndex + pixelSkip] +
                        m_pixelBuffer[readIndex + nextRow] +
                        m_pixelBuffer[readIndex + nextRow + pixelSkip]) >> 2;
                ++readIndex;

                var g = (m_pixelBuffer[readIndex] +
                        m_pixelBuffer[readIndex + pixelSkip] +
                        m_pixelBuffer[readIndex + nextRow] +
                        m_pixelBuffer[readIndex + nextRow + pixelSkip]) >> 2;
                ++readIndex;

                var b = (m_pixelBuffer[readIndex] +
                        m_pixelBuffer[readIndex + pixelSkip] +
                        m_pixelBuffer[readIndex + nextRow] +
                        m_pixelBuffer[readIndex + nextRow + pixelSkip]) >> 2;
                ++readIndex;

                m_downSampled[writeIndex++] = (byte)((r + g + b) / 3);
                readIndex += pixelSkip;
            }
            readIndex += nextRow;
        }
    }

    // RGB to Greyscale
    private void GreyscaleImage()
    {
        var writeIndex = 0;
        var readIndex = 0;
        for (var inY = 0; inY < m_height; inY++)
        {
            for (var inX = 0; inX < m_width; inX++)
            {
                var r = m_pixelBuffer[readIndex++];
                var g = m_pixelBuffer[readIndex++];
                var b = m_pixelBuffer[readIndex++];
                m_downSampled[writeIndex++] = (byte)((r + g + b) / 3);
            }
        }
    }

    // Algorithm:
    // 1) If native face detection is supported, use it to find the face;
    //    if a face was detected, greyscale the full image and pass it to dlib.
    //    Otherwise downsample and greyscale the image and let dlib detect faces.
    // 2) Use dlib to detect facial landmark points for each face.
    //
    private void Update()
    {
        AndroidJNI.AttachCurrentThread();
        while (IsAlive)
        {
            if (IsRunning)
            {
                float ratio;
                if (FaceRecognitionNative.IsNativeFaceDetectionSupported())
                {
                    // Native detection provides the face rect, so the full res image is processed
                    ratio = 1.0f;
                    Results.faces.Clear();
                    if (FaceRecognitionNative.IsFaceDetected(m_frameIndex))
                    {
                        Results.faces.Add(FaceRecognitionNative.GetFaceRect(m_frameIndex, 1.0f / ratio));
                        Results.count = 1;
                        GreyscaleImage();
                        m_detector.SetImage(m_downSampled, m_width, m_height, 1, true);
                    }
                    else
                        Results.count = 0; // clear frame
                }
                else // fallback solution: use half res image if no native ref is provided, cheaply downsample
                {
                    ratio = 2.0f;
                    DownsampleAndGreyscaleImageHalfRes();
                    m_detector.SetImage(m_downSampled, m_width >> 1, m_height >> 1, 1, true);
                    Results.faces = m_detector.Detect();
                    Results.count = Results.faces.Count;
                }

                // Detect landmark points for each face
                if (Results.count > 0)
                {
                    var points = Results.points;
                    for (var i = points.Count; i < Results.count; ++i)
                        points.Add(new Vector2[68]); // fixed number of points for each face

                    for (var i = 0; i < Results.count; ++i)
                    {
                        points[i] = m_detector.DetectLandmark(Results.faces[i]).ToArray();
                    }

                    // scale rects and points
                    for (var i = 0; i < Results.count; ++i)
                    {
                        var rect = Results.faces[i];
                        rect.Set(rect.x * ratio, rect.y * ratio, rect.width * ratio, rect.height * ratio);
                        Results.faces[i] = rect;
                        var p = points[i];
                        for (var j = 0; j < p.Length; ++j)
                            p[j] *= ratio;
                    }
                }

                IsRunning = false;
            }
            else
            {
                m_event.WaitOne();
            }
        }
        AndroidJNI.DetachCurrentThread();
    }
}
#endif
