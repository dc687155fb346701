using UnityEngine;

namespace LordeRix
{
    /// <summary>
    /// Spine skeleton helpers. Spine's types are written qualified: the game has its own
    /// Attachment.
    /// </summary>
    public static class SpineUtils
    {
        /// <summary>
        /// Puts an attachment object (or null, for none) on the named slot. Unlike
        /// Skeleton.SetAttachment, which looks an attachment up by name in the skins, this takes
        /// the attachment itself, so attachments made at run time can be restored. An unknown
        /// slot is ignored.
        /// </summary>
        public static void SetAttachment(Spine.Skeleton in_skeleton, string in_slotName, Spine.Attachment in_attachment)
        {
            Spine.Slot slot = in_skeleton.FindSlot(in_slotName);
            if (slot != null)
            {
                slot.Attachment = in_attachment;
            }
        }

        /// <summary>
        /// Maps a screen position to UV space [0, 1] x [0, 1] of an in_width x in_height pixel
        /// image centred on in_bone and turning and scaling with it. in_skeletonScale is the
        /// skeleton's world units per image pixel. Returns false, with the UV still set, when the
        /// position falls outside the image.
        /// </summary>
        public static bool TryConvertScreenToUVSpace(Spine.Bone in_bone, Vector2 in_screenPosition, Transform in_skeletonTransform, int in_width, int in_height, float in_skeletonScale, out Vector2 out_uv)
        {
            // Screen to world on the main camera, then into the skeleton's own space, where the
            // bone's world values live.
            Vector3 worldPosition = Camera.main.ScreenToWorldPoint(new Vector3(in_screenPosition.x, in_screenPosition.y, 0.0f));
            Vector3 skeletonPosition = in_skeletonTransform.InverseTransformPoint(worldPosition);

            // Undo the bone's position, rotation and scale.
            float dx = skeletonPosition.x - in_bone.WorldX;
            float dy = skeletonPosition.y - in_bone.WorldY;
            float radians = -in_bone.WorldRotationX * Mathf.Deg2Rad;
            float cos = Mathf.Cos(radians);
            float sin = Mathf.Sin(radians);
            float localX = (dx * cos - dy * sin) / NonZero(in_bone.WorldScaleX);
            float localY = (dx * sin + dy * cos) / NonZero(in_bone.WorldScaleY);

            // Bone space to the image: its width spans in_width pixels of in_skeletonScale units.
            out_uv = new Vector2(localX / (in_width * in_skeletonScale) + 0.5f, localY / (in_height * in_skeletonScale) + 0.5f);
            return out_uv.x >= 0.0f && out_uv.x <= 1.0f && out_uv.y >= 0.0f && out_uv.y <= 1.0f;
        }

        private static float NonZero(float in_value)
        {
            return (Mathf.Abs(in_value) < k_epsilon) ? k_epsilon : in_value;
        }

        private const float k_epsilon = 1e-6f;
    }
}
