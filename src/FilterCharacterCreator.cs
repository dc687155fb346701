/*
 * Calibrates a FilterCharacter against a reference face sprite through two context-menu commands.
 * Both find the first detected face in the sprite texture and convert its 68 landmarks into sprite
 * units. Both then build a FaceInfo from those points. Create stores that face's size as the
 * filter's reference size and saves each attachment's current position as a face-scaled offset
 * from its anchor. Apply does the reverse, moving every attachment back to anchor plus offset, so
 * a layout saved by Create can be restored.
 */
using UnityEngine;
using DlibFaceLandmarkDetector;
using System.Collections.Generic;

[RequireComponent(typeof(FilterCharacter))]
public class FilterCharacterCreator : MonoBehaviour
{
    public SpriteRenderer m_faceReference;

    [ContextMenu("Create")]
    private void Create()
    {
        if (m_faceReference == null || m_faceReference.sprite == null)
        {
            return;
        }

        // The predictor data is loaded again on every command.
        FaceLandmarkDetector detector = new FaceLandmarkDetector(Utils.getFilePath("shape_predictor_68_face_landmarks_for_mobile.dat", false));

        Texture2D texture = m_faceReference.sprite.texture;
        detector.SetImage(texture);

        List<Rect> rectangles = detector.Detect();
        // If no face is detected, nothing is changed.
        if (rectangles.Count <= 0)
        {
            return;
        }

        Vector2[] points = new Vector2[68];
        points = detector.DetectLandmark(rectangles[0]).ToArray();
        Vector2 pivot = new Vector2(texture.width, texture.height) * 0.5f;

        for (int i = 0; i < points.Length; ++i)
        {
            // Flips image rows to y-up, moves the origin to the texture centre and converts pixels
            // to units. Example: a 512×512 texture at 100 pixels per unit maps landmark (256, 156)
            // to (0, 1).
            points[i] = new Vector2(points[i].x, texture.height - points[i].y) - pivot;
            points[i] /= m_faceReference.sprite.pixelsPerUnit;
        }

        IFilter.FaceInfo info = new IFilter.FaceInfo(points);

        FilterAttachment[] attachments = GetComponentsInChildren<FilterAttachment>(true);
        FilterCharacter filter = GetComponent<FilterCharacter>();
        // These are the divisors Render uses, so at runtime a face the size of this reference gets
        // scale 1.
        filter.m_faceWidthReference = info.width;
        filter.m_faceHeightReference = info.height;

        for (int i = 0; i < attachments.Length; ++i)
        {
            FilterAttachment attach = attachments[i];
            Vector2 basePos = Vector2.zero;
            switch (attach.location)
            {
                case FilterAttachment.Location.POINT:
                    basePos = points[attach.point];
                    break;

                case FilterAttachment.Location.CENTRE:
                    basePos = info.centre;
                    break;

                case FilterAttachment.Location.TOP:
                    basePos = info.headTop;
                    break;

                case FilterAttachment.Location.LEFTEYE:
                    basePos = info.leftEye;
                    break;

                case FilterAttachment.Location.RIGHTEYE:
                    basePos = info.rightEye;
                    break;
            }

            // World position minus anchor, divided by face size: this is the inverse of the offset
            // mapping in FilterCharacter.Render. Example: 2 units right on a face 10 wide stores x
            // 0.2.
            attach.offset = ((Vector2)attach.transform.position - basePos);
            attach.offset = new Vector2(attach.offset.x / (info.width), attach.offset.y / (info.height));
        }
    }

    [ContextMenu("Apply")]
    private void Apply()
    {
        if (m_faceReference == null || m_faceReference.sprite == null)
        {
            return;
        }

        FaceLandmarkDetector detector = new FaceLandmarkDetector(Utils.getFilePath("shape_predictor_68_face_landmarks_for_mobile.dat", false));

        Texture2D texture = m_faceReference.sprite.texture;
        detector.SetImage(texture);

        List<Rect> rectangles = detector.Detect();
        if (rectangles.Count <= 0)
        {
            return;
        }

        Vector2[] points = new Vector2[68];
        points = detector.DetectLandmark(rectangles[0]).ToArray();
        Vector2 pivot = new Vector2(texture.width, texture.height) * 0.5f;

        for (int i = 0; i < points.Length; ++i)
        {
            points[i] = new Vector2(points[i].x, texture.height - points[i].y) - pivot;
            points[i] /= m_faceReference.sprite.pixelsPerUnit;
        }

        // Apply uses this face's size for the offsets but leaves the filter's reference size
        // unchanged.
        IFilter.FaceInfo info = new IFilter.FaceInfo(points);

        FilterAttachment[] attachments = GetComponentsInChildren<FilterAttachment>(true);

        for (int i = 0; i < attachments.Length; ++i)
        {
            FilterAttachment attach = attachments[i];
            Vector2 basePos = Vector2.zero;
            switch (attach.location)
            {
                case FilterAttachment.Location.POINT:
                    basePos = points[attach.point];
                    break;

                case FilterAttachment.Location.CENTRE:
                    basePos = info.centre;
                    break;

                case FilterAttachment.Location.TOP:
                    basePos = info.headTop;
                    break;

                case FilterAttachment.Location.LEFTEYE:
                    basePos = info.leftEye;
                    break;

                case FilterAttachment.Location.RIGHTEYE:
                    basePos = info.rightEye;
                    break;
            }

            // Rebuilds the position as anchor plus offset times face size, undoing the division
            // done by Create.
            attach.transform.position = (Vector3)(basePos + new Vector2(attach.offset.x * info.width, attach.offset.y * info.height));
        }
    }
}
