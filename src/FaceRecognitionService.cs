/*
 * Runs a camera face-tracking session as a state machine that ServiceUpdate advances once per
 * frame. A native layer supplies camera frames, and a worker detects faces on a chosen camera
 * frame. Each detection becomes a pooled FaceData with luminance statistics. Those entries are
 * kept in frame order, interpolated to the frame currently rendered, smoothed by a
 * movement-adaptive low-pass and pushed into a face mesh that the current filter renders.
 * Recording captures rendered frames for at most k_maxRecordingDuration seconds, then waits on the
 * native encoder, merges microphone audio when a clip exists and hands the resulting file to the
 * flow service.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using LordeRix;
using UnityEngine;
using Object = UnityEngine.Object;

public class FaceRecognitionService : Service
{
    /// <summary>
    /// Number of FaceData objects put into the pool at initialisation, and the starting capacity of
    /// the list and the stack.
    /// </summary>
    public const int k_initialFaceCount = 3;
    /// <summary>
    /// Compared with elapsed Time.time in ServiceLateUpdate; once reached, StopRecording is called
    /// instead of capturing another frame.
    /// </summary>
    public const int k_maxRecordingDuration = 6; // seconds

    /// <summary>
    /// The normal cycle is INACTIVE, then WAITING_FOR_NATIVE (StartSession), then RUNNING (native
    /// ready), then RECORDING, WAITING_FOR_RECORDING_END and INTERLEAVING, then back to RUNNING;
    /// StopSession returns to INACTIVE from any state.
    /// </summary>
    public enum ServiceState
    {
        INACTIVE,
        WAITING_FOR_NATIVE,
        RUNNING,
        RECORDING,
        WAITING_FOR_RECORDING_END,
        INTERLEAVING
    }
    public ServiceState State { get; private set; }

    /// <summary>
    /// One tracked face at a camera frame index. Instances are pooled and reused, so every setter
    /// overwrites fields in place rather than allocating.
    /// </summary>
    public class FaceData
    {
        public int frame;
        public Rect rect;

        public float averageLuminace;
        public float minLuminance;
        public float maxLuminance;

        /// <summary>
        /// 68 landmark points; the array is never replaced, so copies go element-wise through
        /// CopyTo, which needs the source to have no more than 68 entries.
        /// </summary>
        public readonly Vector2[] points = new Vector2[68];

        /// <summary>
        /// Reads a row-major buffer of 3 bytes per pixel (width*3 bytes per row) and flips the rect
        /// vertically into buffer rows. For example, with height 720 and rect y from 100 to 300,
        /// rows 419 to 618 are read. Pixels darker than the previous face's average are summed into
        /// minLuminance, the rest into maxLuminance, and each sum is divided by its count.
        /// </summary>
        public void CalculateFaceLuminance(byte[] in_pixelBuffer,  float in_lastAverageLuminance)
        {
            FaceRecognitionNative.Data data = FaceRecognitionNative.SessionData;

            int yMin = data.height - 1 - (int)this.rect.yMax;
            int yMax = data.height - 1 - (int)this.rect.yMin;
            int xMin = (int)this.rect.xMin;
            int xMax = (int)this.rect.xMax;

            // Clamping keeps the loops inside the buffer; the upper bounds may equal height or
            // width because both loops use an exclusive end.
            yMin = Mathf.Clamp(yMin, 0, data.height);
            yMax = Mathf.Clamp(yMax, 0, data.height);
            xMin = Mathf.Clamp(xMin, 0, data.width);
            xMax = Mathf.Clamp(xMax, 0, data.width);

            float l_average = 0f;
            float l_min = 1f;
            float l_max = 0f;

            int count = 0;
            int minCount  = 0;
            int maxCount = 0;

            for (int y = yMin; y < yMax; y++)
            {
                int index = y * 3 * data.width + xMin * 3;
                for (int x = xMin; x < xMax; x++)
                {
                    float r = in_pixelBuffer[index] * (1f/255f);
                    float g = in_pixelBuffer[index + 1] * (1f/255f);
                    float b = in_pixelBuffer[index + 2] * (1f/255f);

                    index += 3;

                    // Rec. 709 luma weights applied to channels scaled to 0..1.
                    float l = r * 0.2126f + g * 0.7152f + b * 0.0722f;
                    l_average += l;
                    count++;

                    if( l < in_lastAverageLuminance )
                    {
                        l_min += l;
                        minCount++;
                    }
                    else
                    {
                        l_max += l;
                        maxCount++;
                    }
                }
            }

            // Forcing each count to at least 1 avoids dividing by zero when the rect is empty or
            // every pixel fell on one side of the threshold.
            count = Mathf.Max(1, count);
            minCount = Mathf.Max(1, minCount);
            maxCount = Mathf.Max(1, maxCount);

            this.averageLuminace = l_average / count;
            this.minLuminance = l_min / minCount;
            this.maxLuminance = l_max / maxCount;
        }

        /// <summary>
        /// Points are copied into this instance's own array, so the two instances never share
        /// landmark storage.
        /// </summary>
        public void CopyFaceData(FaceData in_faceData)
        {
            this.frame = in_faceData.frame;
            this.rect = in_faceData.rect;
            in_faceData.points.CopyTo(this.points, 0);

            this.averageLuminace = in_faceData.averageLuminace;
            this.minLuminance = in_faceData.minLuminance;
            this.maxLuminance = in_faceData.maxLuminance;
        }

        /// <summary>
        /// Uses unclamped lerps, so a t outside 0..1 extrapolates. frame is not written here; the
        /// caller sets it.
        /// </summary>
        public void SetInterpolatedData(FaceData in_from, FaceData in_to, float t)
        {
            rect.Set(
                Mathf.LerpUnclamped(in_from.rect.x, in_to.rect.x, t),
                Mathf.LerpUnclamped(in_from.rect.y, in_to.rect.y, t),
                Mathf.LerpUnclamped(in_from.rect.width, in_to.rect.width, t),
                Mathf.LerpUnclamped(in_from.rect.height, in_to.rect.height, t)
            );

            for (int i = 0; i < points.Length;i++)
            {
                points[i] = Vector2.LerpUnclamped(in_from.points[i], in_to.points[i], t);
            }

            this.averageLuminace = Mathf.LerpUnclamped(in_from.averageLuminace, in_to.averageLuminace, t);
            this.minLuminance = Mathf.LerpUnclamped(in_from.minLuminance, in_to.minLuminance, t);
            this.maxLuminance = Mathf.LerpUnclamped(in_from.maxLuminance, in_to.maxLuminance, t);
        }

        /// <summary>
        /// Takes only the face at in_faceIndex from the worker result. The luminance fields are
        /// left as they were until CalculateFaceLuminance runs.
        /// </summary>
        public void SetResultData(FaceRecognitionWorker.ResultData in_results, int  in_faceIndex)
        {
            this.frame = in_results.frame;
            this.rect = in_results.faces[in_faceIndex];
            in_results.points[in_faceIndex].CopyTo(this.points, 0);
        }

    }

    /// <summary>
    /// Set on pause when a session was running, and consumed on resume.
    /// </summary>
    bool m_shouldResumeSession = false;
    /// <summary>
    /// Set by TakePicture and consumed in ServiceLateUpdate, so the capture happens after this
    /// frame's update work.
    /// </summary>
    bool m_takePicture = false;

    FaceRecognitionImage m_image;

    /// <summary>
    /// Moving average of detection latency in camera frames (the newest camera index minus the
    /// detected frame), starting at 10; it drives the native render offset.
    /// </summary>
    float m_detectTime;
    /// <summary>
    /// The last camera frame sent to the worker, so no frame is processed twice; it is reset to -1
    /// whenever the native session becomes ready.
    /// </summary>
    int m_lastProcessedFrame = -1;
    
    FaceRecognitionWorker m_worker;
    FaceMesh m_faceMesh;

    /// <summary>
    /// Low-pass filter state; it stays null until the first smoothed face, when LowPass allocates
    /// it through the ref parameter.
    /// </summary>
    FaceData m_previousFaceData;
    FaceData m_interpolatedFaceData = new FaceData();

    /// <summary>
    /// Detections in arrival order. Frames only increase because the worker is fed strictly newer
    /// camera frames, and InterpolateFaceData's FindLastIndex search depends on that order.
    /// </summary>
    List<FaceData> m_faceData = new List<FaceData>(k_initialFaceCount);
    /// <summary>
    /// Pool of spare FaceData objects, refilled by InterpolateFaceData and drained by
    /// ProcessWorker.
    /// </summary>
    Stack<FaceData> m_faceDataStack = new Stack<FaceData>(k_initialFaceCount);

    FaceRecognitionFiltersList m_filters;
    IFilter m_currentFilter;
    public string CurrentFilterPath { get { return m_currentFilterPath; } }
    string m_currentFilterPath;
    /// <summary>
    /// Countdown of RUNNING or RECORDING updates before the filter at m_currentFilterPath is
    /// loaded; SetFilter sets it to 4.
    /// </summary>
    int m_filterSpawnDelay;
    /// <summary>
    /// Whether the current filter has had Activate called and not yet Deactivate; ApplyFilter
    /// toggles it as the face is found or lost.
    /// </summary>
    bool m_filterActive;

    int m_recordingFrame;
    float m_recordingStartTime;
    /// <summary>
    /// The last render index written to the recording, so each rendered camera frame is captured at
    /// most once.
    /// </summary>
    int m_recordingIndexOfRender;
    Texture2D m_recordingTexture;
    /// <summary>
    /// The native recorder writes video only to the pre-interleave path; the merged audio and video
    /// go to the post-interleave path.
    /// </summary>
    string m_recordingFilePathPreInterleave;
    string m_recordingFilePathPostInterleave;
    AudioClip m_recordingAudio;
    string m_recordingAudioFilePath;

    FaceRecognitionDebugDisplay m_debugDisplay;
    UIWaitingController m_uiWaitingController;


    /// <summary>
    /// Starts only from INACTIVE and only when camera access is authorised; otherwise nothing
    /// changes. The native start completes later, when ServiceUpdate sees IsReady and moves to
    /// RUNNING. The waiting controller is looked up before the guards, so later calls to its Hide,
    /// Show and OnUpdate rely on this method having run.
    /// </summary>
    public void StartSession()
    {
        m_uiWaitingController = GameObject.FindObjectOfType<UIWaitingController>();

        if (State != ServiceState.INACTIVE)
        {
            return;
        }

        if (FaceRecognitionNative.AuthorizationStatus() != FaceRecognitionNative.AVAuthorizationStatus.AVAuthorizationStatusAuthorized)
        {
            return;
        }

        State = ServiceState.WAITING_FOR_NATIVE;
        FaceRecognitionNative.StartSession();
    }

    /// <summary>
    /// Passing clearFilter as true clears the image and destroys the filter through
    /// SetFilter(null). Passing false only deactivates the filter, so after a restart ApplyFilter
    /// can activate it again once the face mesh catches up with the render index. Native teardown
    /// and destroying the recording texture happen only when a session was active.
    /// </summary>
    public void StopSession(bool clearFilter)
    {
        if (State != ServiceState.INACTIVE)
        {
            if (m_recordingTexture != null)
            {
                Object.Destroy(m_recordingTexture);
                m_recordingTexture = null;
            }

            State = ServiceState.INACTIVE;

            FaceRecognitionNative.StopSession();

            m_uiWaitingController.Hide();
        }

        if (clearFilter)
        {
            m_image.ClearImage();
            SetFilter(null);
        }
        else if (m_currentFilter)
        {
            m_currentFilter.Deactivate();
            m_filterActive = false;
        }
    }

    /// <summary>
    /// Allowed only from RUNNING. It allocates the capture texture at the session size, creates
    /// both output paths and starts the native recorder on the pre-interleave path at the texture's
    /// dimensions. Frames are then fed from ServiceLateUpdate.
    /// </summary>
    public void StartRecording()
    {
        if (State != ServiceState.RUNNING)
        {
            return;
        }

        State = ServiceState.RECORDING;
        m_recordingFrame = 0;
        m_recordingStartTime = UnityEngine.Time.time;
        m_recordingIndexOfRender = 0;
        m_recordingTexture = RenderCamera.Instance.Create720ScreenTexture(FaceRecognitionNative.SessionData.width, FaceRecognitionNative.SessionData.height);

        string imageFileExtension = ".mp4";
        string videoFileExtension = ".mp4";

        m_recordingFilePathPreInterleave = Spookygram.GenerateFilePath(imageFileExtension);
        m_recordingFilePathPostInterleave = Spookygram.GenerateFilePath(videoFileExtension);
        FaceRecognitionNative.StartRecording(m_recordingFilePathPreInterleave, m_recordingTexture.width, m_recordingTexture.height); 

        GlobalDirector.Service<AudioService>().Play2DSound("UI_RecordVideo", 0);
        m_recordingAudioFilePath = null; // Create path when mic resource has been gathered and settings are known
    }
    
    /// <summary>
    /// Moves to WAITING_FOR_RECORDING_END. ServiceUpdate then polls HasRecordingFinished before
    /// interleaving. When a microphone clip exists, capture ends and the clip is saved as a .wav
    /// whose path StartInterleaving passes on.
    /// </summary>
    public void StopRecording()
    {
        if (State != ServiceState.RECORDING)
        {
            return;
        }

        State = ServiceState.WAITING_FOR_RECORDING_END;
        FaceRecognitionNative.StopRecording();

        if (m_recordingAudio != null)
        {
            Microphone.End(null);
            m_recordingAudioFilePath = Spookygram.GenerateFilePath(".wav");
            SavWav.Save(m_recordingAudioFilePath, m_recordingAudio);
        }

        m_uiWaitingController.Show();
    }

    /// <summary>
    /// Runs once the native recording has finished. With audio, native code merges the video and
    /// the wav into the post-interleave path, and ServiceUpdate waits on HasInterleavingFinished.
    /// Without audio it finishes immediately.
    /// </summary>
    private void StartInterleaving()
    {
        if(State != ServiceState.WAITING_FOR_RECORDING_END)
        {
            return;
        }
        State = ServiceState.INTERLEAVING;

        if (m_recordingAudio != null)
        {
            FaceRecognitionNative.InterleaveMedia(m_recordingFilePathPostInterleave, m_recordingFilePathPreInterleave, m_recordingAudioFilePath);
            State = ServiceState.INTERLEAVING;
        }
        else
        {
            FinishedInterleaving();
        }
    }

    /// <summary>
    /// If a merged file exists the video-only file is deleted; otherwise the video-only file
    /// becomes the result. When the flow can change state, the texture and the file go to the
    /// video-post state. Otherwise both are discarded here. All recording fields are then cleared
    /// and the state returns to RUNNING.
    /// </summary>
    private void FinishedInterleaving()
    {
        if (m_recordingAudioFilePath != null && File.Exists(m_recordingAudioFilePath))
        {
            File.Delete(m_recordingAudioFilePath);
        }

        if(File.Exists(m_recordingFilePathPostInterleave))
        {
            File.Delete(m_recordingFilePathPreInterleave);
        }
        else
        {
            m_recordingFilePathPostInterleave = m_recordingFilePathPreInterleave;
        }

        FlowService flowService = LocalDirector.GetInstance().GetService<FlowService>();
        if (flowService.IsReadyForStateChange())
        {
            FSSpookygramCreateVideoPost state = new FSSpookygramCreateVideoPost(m_recordingTexture, m_recordingFilePathPostInterleave);
            flowService.PushState(state);
        }
        else
        {
            Object.Destroy(m_recordingTexture);
            File.Delete(m_recordingFilePathPostInterleave);
        }

        m_recordingAudioFilePath = null;
        m_recordingTexture = null;
        m_recordingFilePathPostInterleave = null;
        m_recordingFilePathPreInterleave = null;
        m_recordingAudio = null;

        m_uiWaitingController.Hide();

        State = ServiceState.RUNNING;
    }

    /// <summary>
    /// Tears down any current filter: ends its timed analytics event, deactivates it, kills it,
    /// destroys it and unloads unused assets. Then it stores the new path. The new filter is not
    /// loaded here but in ServiceUpdate after the spawn delay; a null or empty path leaves no
    /// filter.
    /// </summary>
    public void SetFilter(string in_filterPrefabPath)
    {
        if (m_currentFilter != null)
        {
            GlobalDirector.Service<AnalyticsService>().EndTimedEvent(BuildFilterAnalyticsEventName(m_currentFilter), new System.Object[] { "Filter", m_currentFilter.name });

            m_currentFilter.Deactivate();
            m_filterActive = false;

            m_currentFilter.Kill();
            Object.Destroy(m_currentFilter.gameObject);

            m_currentFilter = null;
            m_currentFilterPath = null;
            UnityEngine.Resources.UnloadUnusedAssets();
        }

        m_currentFilterPath = in_filterPrefabPath;
        m_filterSpawnDelay = 4;
    }

    /// <summary>
    /// From INACTIVE this just starts a session. From RUNNING it restarts the session on the other
    /// camera and keeps the filter. In any other state, such as recording, it does nothing.
    /// </summary>
    public void ChangeCamera()
    {
        if (State == ServiceState.INACTIVE)
        {
            StartSession();
        }
        else if (State == ServiceState.RUNNING)
        {
            StopSession(false);
            FaceRecognitionNative.ChangeCamera();
            StartSession();
        }
    }

    /// <summary>
    /// Only flags the capture; ServiceLateUpdate takes it after this frame's filter rendering.
    /// Analytics log "None" when no filter is loaded.
    /// </summary>
    public void TakePicture()
    {
        if (State != ServiceState.RUNNING)
        {
            return;
        }

        m_takePicture = true;

        GlobalDirector.Service<AudioService>().Play2DSound("UI_PhotoShutter", 0);

        AnalyticsService analyticsService = GlobalDirector.Service<AnalyticsService>();
        analyticsService.LogEvent("Selfie_Filters", new System.Object[] { "Filter_Used", (!m_currentFilter ? "None" : m_currentFilter.name) });
        analyticsService.LogEvent("camera_used", new System.Object[] { "Filter", (!m_currentFilter ? "None" : m_currentFilter.name) });

        RewardBank.GetInstance().AddScore("Selfie_PHOTO", 1.0f, false);
    }

    /// <summary>
    /// Renders the filter one unit back along the image's local axis. The filter activates only
    /// when the mesh frame equals the current render index, and it deactivates once the mesh lags
    /// by more than 5. For example, a mesh frame of 100 with a render index of 106 deactivates it.
    /// </summary>
    private void ApplyFilter()
    {
        if (!m_currentFilter)
        {
            return;
        }

        Matrix4x4 l_worldMatrix = m_image.transform.localToWorldMatrix * Matrix4x4.TRS(Vector3.back, Quaternion.identity, Vector3.one);

        int currentRender = FaceRecognitionNative.GetIndexOfRender();

        if (m_filterActive && currentRender - m_faceMesh.Frame > 5) // Reset filter if face is lost for more than few frames
        {
            m_currentFilter.Deactivate();
            m_filterActive = false;
            return;
        }

        if (!m_filterActive && currentRender == m_faceMesh.Frame)
        {
            m_currentFilter.Activate();
            m_filterActive = true;
        }

        if (m_filterActive)
        {
            m_currentFilter.Render(m_faceMesh, l_worldMatrix);
        }
    }

    /// <summary>
    /// Moves output toward input by a factor t. t grows from 0.2 to 0.95 with the larger of the x
    /// and y rect movement divided by the threshold, and Lerp caps it at 0.95. For example, a
    /// threshold of 384 (0.3 of a 1280 width) and a 96-pixel move give a ratio of 0.25 and t = 0.2
    /// + 0.75 * 0.25 ≈ 0.39. When output is null it is allocated as a copy of input.
    /// </summary>
    private void LowPass(FaceData input, ref FaceData output, float lowPassMovementThreshold)
    {
        if (output == null)
        {
            output = new FaceData();
            output.CopyFaceData(input);
        }
        else
        {
            var xMovement = Mathf.Abs(input.rect.x - output.rect.x);
            var yMovement = Mathf.Abs(input.rect.y - output.rect.y);
            var t = Mathf.Lerp(0.2f, 0.95f, Mathf.Max(xMovement / lowPassMovementThreshold, yMovement / lowPassMovementThreshold));

            output.averageLuminace = output.averageLuminace + (input.averageLuminace - output.averageLuminace) * t;
            output.minLuminance = output.minLuminance + (input.minLuminance - output.minLuminance) * t;
            output.maxLuminance = output.maxLuminance + (input.maxLuminance - output.maxLuminance) * t;

            for (int i = 0; i < output.points.Length; i++)
            {
                output.points[i] = output.points[i] + (input.points[i] - output.points[i]) * t;
            }

            output.rect.Set(
                output.rect.x + (input.rect.x - output.rect.x) * t,
                output.rect.y + (input.rect.y - output.rect.y) * t,
                output.rect.width + (input.rect.width - output.rect.width) * t,
                output.rect.height + (input.rect.height - output.rect.height) * t
            );

            output.frame = input.frame;
        }
    }

    /// <summary>
    /// Finds the last detection at or before the current render frame. If a later detection exists,
    /// it blends the two, so frames 10 and 14 with a current frame of 12 give t = 0.5. If none
    /// exists, it uses the detection only on an exact frame match; otherwise the mesh keeps its old
    /// frame, which lets ApplyFilter notice the loss.
    /// </summary>
    private void InterpolateFaceData()
    {
        var current = FaceRecognitionNative.GetIndexOfRender();
        var lastIndex  = m_faceData.FindLastIndex(faceData => faceData.frame <= current);
        if (lastIndex >= 0)
        {
            var current_faceData = m_faceData[lastIndex];

            if (lastIndex + 1 < m_faceData.Count)
            {
                var next_faceData = m_faceData[lastIndex + 1];
                m_interpolatedFaceData.SetInterpolatedData(current_faceData, next_faceData, (current - current_faceData.frame) / (float) (next_faceData.frame - current_faceData.frame));
                m_interpolatedFaceData.frame = current;

                LowPass(m_interpolatedFaceData, ref m_previousFaceData,
                    FaceRecognitionNative.SessionData.width * 0.3f /*30% of the screen*/);
                // Copying the smoothed result back keeps m_previousFaceData as separate filter
                // state while the mesh receives the smoothed values.
                m_interpolatedFaceData.CopyFaceData(m_previousFaceData);
                m_faceMesh.UpdateMesh(current, m_interpolatedFaceData, FaceRecognitionNative.SessionData.width, FaceRecognitionNative.SessionData.height);
            }
            else if (current_faceData.frame == current)
            {
                m_interpolatedFaceData.CopyFaceData(current_faceData);
                m_interpolatedFaceData.frame = current;

                LowPass(m_interpolatedFaceData, ref m_previousFaceData,
                    FaceRecognitionNative.SessionData.width * 0.3f /*30% of the screen*/);
                m_interpolatedFaceData.CopyFaceData(m_previousFaceData);
                m_faceMesh.UpdateMesh(current, m_interpolatedFaceData,FaceRecognitionNative.SessionData.width, FaceRecognitionNative.SessionData.height);
            }
        }

        // reclaim memory
        if (lastIndex > 0)
        {
            // Entries older than lastIndex can no longer be interpolation endpoints, so they go
            // back to the pool. The entry at lastIndex stays as the next start point.
            for (var j = 0; j < lastIndex; j++)
            {
                m_faceDataStack.Push(m_faceData[j]);
            }

            m_faceData.RemoveRange(0, lastIndex);
        }
    }

    /// <summary>
    /// Consumes a finished worker result, then starts the worker on the newest camera frame.
    /// Latency is averaged with weight 0.1, and the render offset becomes ceil(2 * latency + 1),
    /// clamped to 1..pixelBufferCount-1. For example, a latency of 2.3 gives 6, which a buffer
    /// count of 4 clamps to 3.
    /// </summary>
    private void ProcessWorker()
    {
        FaceRecognitionNative.Data data = FaceRecognitionNative.SessionData;

        if (m_debugDisplay)
        {
            m_debugDisplay.DebugWorkers(m_worker);
        }

        int frame = FaceRecognitionNative.GetIndexOfCamera();
        FaceRecognitionWorker.ResultData results = m_worker.Results;

        if (results.frame >= 0 && !m_worker.IsRunning)
        {
            m_detectTime = Mathf.LerpUnclamped(m_detectTime, frame - results.frame, 0.1f);
            FaceRecognitionNative.SetRenderOffset(Mathf.Clamp(Mathf.CeilToInt(m_detectTime * 2 + 1), 1, data.pixelBufferCount - 1));

            if (results.count > 0)
            {
                int faceIndex = 0;
                // Among several faces, the code keeps tracking the one nearest the last stored
                // rect centre; with no history it takes the largest face by squared diagonal.
                if (results.count > 1)
                {
                    if (m_faceData.Count > 0)
                    {
                        Vector2 center = m_faceData[m_faceData.Count - 1].rect.center;

                        float minDistance = float.PositiveInfinity;
                        for (int i = 0; i < results.count; i++)
                        {
                            float distance = (results.faces[i].center - center).sqrMagnitude;
                            if (distance < minDistance)
                            {
                                minDistance = distance;
                                faceIndex = i;
                            }
                        }
                    }
                    else
                    {
                        //First Frame, take the one with largest size
                        float maxSize = 0;
                        for (int i = 0; i < results.count; i++)
                        {
                            var sqrSize = results.faces[i].size.sqrMagnitude;
                            if (sqrSize > maxSize)
                            {
                                maxSize = sqrSize;
                                faceIndex = i;
                            }
                        }
                    }
                }

                FaceData faceData = (m_faceDataStack.Count > 0) ? m_faceDataStack.Pop() : new FaceData();
                faceData.SetResultData(results, faceIndex);
                // The luminance split threshold is the previous stored face's average, or 0.5 when
                // there is no history.
                faceData.CalculateFaceLuminance(m_worker.PixelBuffer, (m_faceData.Count > 0) ? m_faceData[m_faceData.Count - 1].averageLuminace : 0.5f);
                m_faceData.Add(faceData);
            }

            results.frame = -1;
        }

        // A new job starts only when a filter exists, the worker is alive and idle, and the camera
        // index has moved past the last processed frame.
        if (m_worker.IsAlive && !m_worker.IsRunning && m_lastProcessedFrame < frame && m_currentFilter != null)
        {
            m_lastProcessedFrame = frame;
            m_worker.Process(frame, data);
        }
    }

    #region Service Overrides
    /// <summary>
    /// Sets the latency estimate to 10 frames, fills the pool with k_initialFaceCount entries,
    /// finds the scene's image and optional debug display, and starts a session.
    /// </summary>
    public override void OnCompleteInitialisation()
    {
        m_detectTime = 10;
        m_lastProcessedFrame = -1;

        m_worker = new FaceRecognitionWorker();
        m_faceMesh = new FaceMesh();

        for (int i = 0; i < k_initialFaceCount; i++)
        {
            m_faceDataStack.Push(new FaceData());
        }

        m_image = Object.FindObjectOfType<FaceRecognitionImage>();
        m_debugDisplay = GameObject.FindObjectOfType<FaceRecognitionDebugDisplay>();

        StartSession();
    }

    /// <summary>
    /// Destroys the filter and the image first, then stops the worker, destroys the mesh and
    /// empties both face lists.
    /// </summary>
    public override void OnUnregister()
    {
        StopSession(true);

        m_worker.Stop();
        m_worker = null;

        m_faceMesh.Destroy();

        m_faceData.Clear();
        m_faceDataStack.Clear();
    }

    /// <summary>
    /// Per-frame driver. The tracking states run the filter countdown, then worker results,
    /// interpolation, filter rendering and the native frame advance, in that order. The waiting
    /// states only poll native completion.
    /// </summary>
    public override void ServiceUpdate()
    {
        switch (State)
        {
            case ServiceState.WAITING_FOR_NATIVE:
                if (FaceRecognitionNative.IsReady())
                {
                    m_lastProcessedFrame = -1;

                    m_image.SetImage(FaceRecognitionNative.SessionTexture);
                    if (m_debugDisplay)
                    {
                        m_debugDisplay.Initialize();
                    }

                    if (m_currentFilter)
                    {
                        m_currentFilter.Refresh();
                    }

                    State = ServiceState.RUNNING;
                }
                break;

            case ServiceState.RUNNING:
                {
                    if(m_filterSpawnDelay > 0)
                    {
                        m_filterSpawnDelay--;
                        if (m_filterSpawnDelay == 0)
                        {
                            // The filter loads only if no filter already exists and a path is set,
                            // so clearing the path during the countdown cancels the load.
                            if ( !string.IsNullOrEmpty(m_currentFilterPath) && m_currentFilter == null )
                            {
                                IFilter filter = Resources.Load<IFilter>(m_currentFilterPath);
                                m_currentFilter = Object.Instantiate<IFilter>(filter);

                                m_currentFilter.Initialize();
                                m_filterActive = false;

                                GlobalDirector.Service<AnalyticsService>().StartTimedEvent(BuildFilterAnalyticsEventName(m_currentFilter));
                            }
                        }
                    }
              
                    // ProcessWorker must run before interpolation so that a detection finished
                    // this frame is used, and ApplyFilter must follow the mesh update.
                    ProcessWorker();

                    InterpolateFaceData();
                    ApplyFilter();

                    if (m_debugDisplay)
                    {
                        m_debugDisplay.UpdateDisplay(m_faceMesh);
                    }

                    FaceRecognitionNative.UpdateFrame();

                    break;
                }

            // Recording repeats the RUNNING work so that tracking and filter rendering continue
            // into the captured frames.
            case ServiceState.RECORDING:
                {
                    if (m_filterSpawnDelay > 0)
                    {
                        m_filterSpawnDelay--;
                        if (m_filterSpawnDelay == 0)
                        {
                            if (!string.IsNullOrEmpty(m_currentFilterPath) && m_currentFilter == null)
                            {
                                IFilter filter = Resources.Load<IFilter>(m_currentFilterPath);
                                m_currentFilter = Object.Instantiate<IFilter>(filter);

                                m_currentFilter.Initialize();
                                m_filterActive = false;

                                GlobalDirector.Service<AnalyticsService>().StartTimedEvent(BuildFilterAnalyticsEventName(m_currentFilter));
                            }
                        }
                    }

                    ProcessWorker();

                    InterpolateFaceData();
                    ApplyFilter();

                    if (m_debugDisplay)
                    {
                        m_debugDisplay.UpdateDisplay(m_faceMesh);
                    }

                    FaceRecognitionNative.UpdateFrame();

                    break;
                }

            case ServiceState.WAITING_FOR_RECORDING_END:
                if (FaceRecognitionNative.HasRecordingFinished())
                {
                    StartInterleaving();
                }
                break;

            case ServiceState.INTERLEAVING:
                if (FaceRecognitionNative.HasInterleavingFinished())
                {
                    FinishedInterleaving();
                }
                break;
        }

        // Runs in every state, including INACTIVE, and uses the controller found by StartSession.
        m_uiWaitingController.OnUpdate();
    }

    /// <summary>
    /// Handles a pending photo only in RUNNING; if the flow cannot change state, the photo is
    /// dropped. While recording, it captures each new render index until the duration limit is
    /// reached, then stops.
    /// </summary>
    public override void ServiceLateUpdate()
    {
        if (State == ServiceState.RUNNING)
        {
            if (m_takePicture)
            {
                m_takePicture = false;
                FlowService flowService = LocalDirector.GetInstance().GetService<FlowService>();
                if( flowService.IsReadyForStateChange() )
                {
                    Texture2D forPost = RenderCamera.Instance.RenderScreen720Instant(FaceRecognitionNative.SessionData.width, FaceRecognitionNative.SessionData.height);
                    FSSpookygramCreateImagePost state = new FSSpookygramCreateImagePost(FSSpookygramCreateImagePost.ImageType.Selfie, forPost);
                    flowService.PushState(state);
                }
            }
        }

        if (State != ServiceState.RECORDING)
            return;

        int currentRender = FaceRecognitionNative.GetIndexOfRender();
        if (m_recordingIndexOfRender >= currentRender)
            return; // No new rendered frame from camera.

        m_recordingIndexOfRender = currentRender;
        // Frames are numbered from 0 in capture order, independently of camera indices.
        if (UnityEngine.Time.time - m_recordingStartTime < k_maxRecordingDuration)
        {
            RenderCamera.Instance.RenderInstant(m_recordingTexture);
            FaceRecognitionNative.RecordFrame(m_recordingTexture.GetRawTextureData(), m_recordingFrame++);
        }
        else // Video has reached max allowed length.
        {
            StopRecording();
        }
    }

    /// <summary>
    /// Remembers whether any session state was active, then stops while keeping the filter; resume
    /// starts a fresh session only in that case.
    /// </summary>
    public override void OnApplicationPause()
    {
        m_shouldResumeSession = (State != ServiceState.INACTIVE);
        StopSession(false);
    }
    public override void OnApplicationResume()
    {
        if(m_shouldResumeSession)
        {
            m_shouldResumeSession = false;
            StartSession();
        }
    }
    #endregion

    /// <summary>
    /// For example, a type name of Foo gives "Selfie_Foo_filter_duration". The same name starts and
    /// ends the timed event, so both calls must agree.
    /// </summary>
    private string BuildFilterAnalyticsEventName(IFilter filter)
    {
        return $"Selfie_{filter.GetAnalyticsTypeName()}_filter_duration";
    }
}
