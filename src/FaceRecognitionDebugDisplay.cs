/*
 * Debug overlay for the native face-recognition pipeline: one row of two images for each pixel
 * buffer in the session's ring, plus a text readout. Initialize clones a template row once per
 * buffer, and DebugWorkers records each finished worker result. UpdateDisplay colours the rows
 * from the current camera and render indices and from the recorded results, then writes the face,
 * index and worker text. UpdateDisplay does nothing until Initialize has built the rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FaceRecognitionDebugDisplay : MonoBehaviour
{
	/// <summary>
	/// Copy of the last read worker result, shown in the text readout.
	/// </summary>
	public struct WorkerData
	{
		public int frame;
		public int count;
		public long deltaTime;
	}

	private struct DebugFrame
	{
		public Image blip;
		public Image detector;
	}

	/// <summary>
	/// Frame numbers of finished worker runs, oldest first: positive when faces were found and
	/// negated when none were.
	/// </summary>
	private List<int> m_processedFrames;
	private WorkerData m_workerData;
	private DebugFrame[] m_frames;
	private Text m_info;

	public void Initialize()
	{
		FaceRecognitionNative.Data data = FaceRecognitionNative.SessionData;
		// Builds only once, because later calls return when rows exist, and builds nothing while
		// the session reports no pixel buffers.
		if (m_frames != null || data.pixelBufferCount == 0)
		{
			return;
		}

		m_info = GetComponentInChildren<Text>();
		m_frames = new DebugFrame[data.pixelBufferCount];
		m_processedFrames = new List<int>(data.pixelBufferCount);
		m_workerData = new WorkerData();

		// The template is found even when inactive; each clone is placed beside it and activated,
		// and the template itself is left as it is.
		Transform original = GetComponentInChildren<VerticalLayoutGroup>(true).transform;
		for (int i = 0; i < data.pixelBufferCount; i++)
		{
			Transform frame = Object.Instantiate(original);
			frame.SetParent(original.parent, false);
			Image[] image = frame.GetComponentsInChildren<Image>(true);
			// image[0] is the first Image in GetComponentsInChildren order and image[1] the next,
			// so each row needs at least two.
			m_frames[i] = new DebugFrame() {
				blip = image[1],
				detector = image[0]
			};
			frame.gameObject.SetActive(true);
		}
	}

	private void AddProcessedFrame(int in_frame)
	{
		if (m_processedFrames == null)
		{
			return;
		}
		m_processedFrames.Add(in_frame);
	}

	public void DebugWorkers(FaceRecognitionWorker in_worker)
	{
		FaceRecognitionWorker worker = in_worker;
		// Skips workers that are not alive, are still running, or report a negative frame.
		if (!worker.IsAlive || worker.IsRunning || worker.Results.frame < 0)
		{
			return;
		}
		FaceRecognitionWorker.ResultData results = worker.Results;
		// The sign carries the outcome: frame 12 with 3 faces is stored as 12, and frame 12 with
		// no faces as -12.
		AddProcessedFrame(results.count > 0 ? results.frame : -results.frame);
		m_workerData = new WorkerData()
		{
			frame = results.frame,
			count = results.count,
			deltaTime = results.deltaTime
		};
	}

	public void UpdateDisplay(FaceMesh in_faceMesh)
	{
		if (m_frames == null)
		{
			return;
		}

		FaceRecognitionNative.Data data = FaceRecognitionNative.SessionData;
		int cameraFrame = FaceRecognitionNative.GetIndexOfCamera();
		int renderFrame = FaceRecognitionNative.GetIndexOfRender();
		int i = cameraFrame % data.pixelBufferCount;
		int j = renderFrame % data.pixelBufferCount;
		// Slots from the render index forward to the camera index, wrapping round, keep a colour
		// (red at render, blue at camera, gray between), and the rest go black. With 4 slots,
		// camera 3 and render 1 give slot 0 black, 1 red, 2 gray, 3 blue; camera 1 and render 3
		// give slot 2 black, 3 red, 0 gray, 1 blue.
		for (int k = 0; k < m_frames.Length; k++)
		{
			bool isActive = false;
			if (i == j)
			{
				if (k != i)
				{
					isActive = true;
				}
			}
			else
			{
				if (i > j)
				{
					if (k > i || k < j)
					{
						isActive = true;
					}
				}
				if (i < j)
				{
					if (k > i && k < j)
					{
						isActive = true;
					}
				}
			}
			if (isActive)
			{
				m_frames[k].blip.color = Color.black;
				m_frames[k].detector.color = Color.black;
			}
            else
            {
                m_frames[k].blip.color = (i == k) ? Color.blue : ((j == k) ? Color.red : Color.gray);
                m_frames[k].detector.color = m_frames[k].blip.color;
            }
        }

		// Finds the newest entry older than the render frame and drops everything before it while
		// keeping that entry; an index of 0 or -1 removes nothing.
		int index = m_processedFrames.FindLastIndex(frame => (Mathf.Abs(frame) < renderFrame));
		if (index > 0)
		{
			m_processedFrames.RemoveRange(0, index);
		}
		for (int f = 0; f < m_processedFrames.Count; f++)
		{
			int frame = Mathf.Abs(m_processedFrames[f]) % data.pixelBufferCount;
			if (frame < m_frames.Length)
			{
				// The detector image turns green for results with faces and yellow for results
				// without, overriding the slot colour set above.
				m_frames[frame].detector.color = m_processedFrames[f] >= 0 ? Color.green : Color.yellow;
			}
		}

		System.Text.StringBuilder debugInfo = new System.Text.StringBuilder();

		// Face measurements are shown only when the mesh was last updated for the frame being
		// rendered.
		if (in_faceMesh.Frame == renderFrame)
		{
			IFilter.FaceInfo faceInfo = new IFilter.FaceInfo(in_faceMesh);
			debugInfo.AppendFormat("Width = {0:0}, Height = {1:0}\n", faceInfo.width, faceInfo.height);
			debugInfo.AppendFormat("Roll = {0:0.#}, Yaw = {1:0.#}, MouthOpen = {2}\n", faceInfo.rollAngle, faceInfo.yawAngle, faceInfo.isMouthOpen);
		}

		debugInfo.AppendFormat("Camera = {0}, Render = {1}\n", i, j);
		// The processed count is one less than the list length, floored at zero.
		debugInfo.AppendFormat("Processed = {2}, R.Offset = {0} ({1})\n", cameraFrame - renderFrame, data.renderOffset, Mathf.Max(0, m_processedFrames.Count - 1));
		debugInfo.AppendFormat("Worker[{0}]: frame = {1}, count = {2}, deltaTime {3}ms\n", 0, m_workerData.frame, m_workerData.count, m_workerData.deltaTime);

		m_info.text = debugInfo.ToString();
	}

}
