/*
 * Turns the attached photo frame into a new image post. It clones the frame's texture and converts
 * the frame's position to a screen point. It then builds and pushes an image-post creation state
 * from these and logs the photo-choice loop step.
 */
using LordeRix;
using UnityEngine;

[RequireComponent(typeof(UIPhotoFrame))]
public class FAEventPhotoMono : MonoBehaviour, IFlowActionMono
{
	public FlowActionResult Execute(FlowState in_flowState)
	{
		Texture texture = Object.Instantiate(GetComponent<UIPhotoFrame>().Image.texture);
		Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, base.transform.position);
		FSEventCreateImagePost createImagePostState = new FSEventCreateImagePost(FSSpookygramCreateImagePost.ImageType.Character, screenPoint, base.transform);
		createImagePostState.CreateImagePost(texture);
		LocalDirector.GetInstance().GetService<FlowService>().PushState(createImagePostState);
		// Making the frame the last sibling draws it above its siblings in the UI.
		base.transform.SetAsLastSibling();
		GlobalDirector.Service<AnalyticsService>().LogLoopStepEvent(AnalyticsService.LoopSteps.CHOOSE_PHOTO, ignoreOnSubsequentLoops: true);
		return FlowActionResult.EXECUTED;
	}
}
