/*
 * Flow action that renders a 720 by 720 image and pushes an image-post state with it, scoring the
 * camera sub-task. Because the capture runs as a coroutine across frames, flow readiness is
 * checked both before starting and again before pushing.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using LordeRix;

public class CameraTool : MonoBehaviour, IFlowActionMono
{
	[SerializeField]
	private Canvas m_backgroundCanvas;

	private ActivityValidationService m_validationService;

	public FlowActionResult Execute(FlowState in_flowState) 
	{
		FlowService flowService = LocalDirector.GetInstance().GetService<FlowService>();
		if (flowService.IsReadyForStateChange())
		{
			StartCoroutine(TakePicture());
			return FlowActionResult.EXECUTED;
		}

		return FlowActionResult.NOT_EXECUTED;
	}

	private IEnumerator TakePicture()
	{
		RenderCamera camera = RenderCamera.Instance;
		if (camera == null)
		{
			yield break;
		}

		// Restore value, used only when no background canvas is assigned.
		var backgroundRenderMode = RenderMode.ScreenSpaceCamera;
		if (m_backgroundCanvas)
		{
			backgroundRenderMode = m_backgroundCanvas.renderMode;
			// The canvas is in world space for the render, one frame passes after each change, and
			// its earlier mode is restored afterwards.
			m_backgroundCanvas.renderMode = RenderMode.WorldSpace;
			yield return null;
		}

		var image = camera.Render(720, 720);
		yield return null;

		if (m_backgroundCanvas)
		{
			m_backgroundCanvas.renderMode = backgroundRenderMode;
		}
		
		FlowService flowService = LocalDirector.GetInstance().GetService<FlowService>();
		if (flowService.IsReadyForStateChange())
		{
			FSSpookygramCreateImagePost photoState = new FSSpookygramCreateImagePost(FSSpookygramCreateImagePost.ImageType.Character, image);
			flowService.PushState(photoState);
			ActivityValidationService validationService = LocalDirector.GetInstance().GetService<ActivityValidationService>();
			validationService.AddScoreToSubTask(1, "HairTool_Camera", Vector3.zero);
		}
		else
		{
			// If the flow is no longer ready, the rendered image is destroyed instead of handed
			// on.
			Destroy(image);
		}
	}
}
