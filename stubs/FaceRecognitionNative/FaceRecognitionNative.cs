// Stand-in for the native camera plugin (global static class FaceRecognitionNative): the phone's
// camera, face tracking and video encoder. One front camera of a fixed size gives blank frames.
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// The camera session: a ring of pixel buffers (RGB, 3 bytes a pixel) that the camera fills, one
/// new frame per UpdateFrame, rendered renderOffset frames behind the camera. The device has no
/// face detection of its own. Permissions answer as on a phone whose user has allowed the camera
/// and the microphone, unless a test sets TestAuthorization. Recording writes the frames it is
/// handed, compressed, to the file it is given; interleaving writes the video then the audio
/// file to the output file.
/// </summary>
public static class FaceRecognitionNative
{
    public enum AVAuthorizationStatus
    {
        AVAuthorizationStatusNotDetermined,
        AVAuthorizationStatusAuthorized,
    }

    public enum MicAuthorizationStatus
    {
        Undetermined,
        Granted,
    }

    public struct Data
    {
        public int width;
        public int height;
        public int pixelBufferCount;
        public int bytesPerBuffer;
        public int renderOffset;
        public IntPtr pixelBuffers;
    }

    private const int k_width = 640;
    private const int k_height = 480;
    private const int k_bufferCount = 8;

    /// <summary>
    /// What the camera permission answers; a test may set it before the scene starts. Asking
    /// gets it allowed.
    /// </summary>
    public static AVAuthorizationStatus TestAuthorization = AVAuthorizationStatus.AVAuthorizationStatusAuthorized;

    private static Data s_data;
    private static Texture2D s_texture;
    private static bool s_running;
    private static int s_cameraFrame;
    private static Stream s_recording;
    private static int s_recordedFrames;

    public static Data SessionData
    {
        get { return s_data; }
    }

    public static Texture SessionTexture
    {
        get { return s_texture; }
    }

    public static void StartSession()
    {
        if (s_data.pixelBuffers == IntPtr.Zero)
        {
            s_data.width = k_width;
            s_data.height = k_height;
            s_data.pixelBufferCount = k_bufferCount;
            s_data.bytesPerBuffer = k_width * k_height * 3;
            s_data.renderOffset = 1;
            s_data.pixelBuffers = Marshal.AllocHGlobal(s_data.bytesPerBuffer * k_bufferCount);
            byte[] blank = new byte[s_data.bytesPerBuffer];
            for (int i = 0; i < k_bufferCount; ++i)
            {
                Marshal.Copy(blank, 0, new IntPtr(s_data.pixelBuffers.ToInt64() + (long)i * s_data.bytesPerBuffer), blank.Length);
            }
        }
        s_texture = new Texture2D(k_width, k_height);
        s_cameraFrame = 0;
        s_running = true;
        Debug.Log("Camera session started: front camera " + k_width + "x" + k_height);
    }

    public static void StopSession()
    {
        s_running = false;
        Debug.Log("Camera session stopped");
    }

    public static bool IsReady()
    {
        return s_running;
    }

    public static void UpdateFrame()
    {
        ++s_cameraFrame;
    }

    public static int GetIndexOfCamera()
    {
        return s_cameraFrame;
    }

    public static int GetIndexOfRender()
    {
        return Math.Max(0, s_cameraFrame - s_data.renderOffset);
    }

    public static void SetRenderOffset(int in_offset)
    {
        s_data.renderOffset = in_offset;
    }

    public static bool HasFrontCamera()
    {
        return true;
    }

    public static bool HasBackCamera()
    {
        return false;
    }

    public static void ChangeCamera()
    {
    }

    public static bool IsNativeFaceDetectionSupported()
    {
        return false;
    }

    public static bool IsFaceDetected(int in_frame)
    {
        return false;
    }

    public static Rect GetFaceRect(int in_frame, float in_scale)
    {
        return new Rect();
    }

    public static AVAuthorizationStatus AuthorizationStatus()
    {
        return TestAuthorization;
    }

    public static void RequestAuthorization()
    {
        Debug.Log("Camera permission asked: allowed");
        TestAuthorization = AVAuthorizationStatus.AVAuthorizationStatusAuthorized;
    }

    public static MicAuthorizationStatus GetMicAuthorizationStatus()
    {
        return MicAuthorizationStatus.Granted;
    }

    public static void RequestMicAuthorization()
    {
    }

    public static bool IsRecordingSupported()
    {
        return true;
    }

    public static void StartRecording(string in_path, int in_width, int in_height)
    {
        s_recording = new GZipStream(File.Create(in_path), CompressionLevel.Fastest);
        s_recordedFrames = 0;
        Debug.Log("Recording " + in_width + "x" + in_height + " video to " + in_path);
    }

    public static void RecordFrame(byte[] in_raw, int in_frame)
    {
        s_recording.Write(in_raw, 0, in_raw.Length);
        ++s_recordedFrames;
    }

    public static void StopRecording()
    {
        s_recording.Dispose();
        s_recording = null;
        Debug.Log("Recorded " + s_recordedFrames + " frames");
    }

    public static bool HasRecordingFinished()
    {
        return s_recording == null;
    }

    public static void InterleaveMedia(string in_outputPath, string in_videoPath, string in_audioPath)
    {
        using (FileStream output = File.Create(in_outputPath))
        {
            foreach (string input in new[] { in_videoPath, in_audioPath })
            {
                using (FileStream stream = File.OpenRead(input))
                {
                    stream.CopyTo(output);
                }
            }
        }
        Debug.Log("Interleaved " + in_outputPath);
    }

    public static bool HasInterleavingFinished()
    {
        return true;
    }
}
