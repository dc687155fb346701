// Stand-in for Spine (the spine-csharp runtime, 3.6): the skeleton, its data, bones, slots,
// attachments, skins and animations. No art is in the project, so skeletons are built from the
// data given: an empty SkeletonData gives an empty skeleton, and code and tests build a small one
// by adding BoneData and SlotData to SkeletonData.Bones and SkeletonData.Slots (parents first)
// before creating the Skeleton. Bone world transforms are computed as Spine does (no shear).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>A list whose backing array and count are open fields, as Spine uses them.</summary>
    public class ExposedList<T> : IEnumerable<T>
    {
        /// <summary>The backing array; only the first Count items are in the list.</summary>
        public T[] Items;
        public int Count;

        public ExposedList()
        {
            Items = new T[0];
        }

        public ExposedList(int in_capacity)
        {
            Items = new T[in_capacity];
        }

        public void Add(T in_item)
        {
            if (Count == Items.Length)
            {
                Array.Resize(ref Items, Math.Max(4, Items.Length * 2));
            }
            Items[Count++] = in_item;
        }

        public void TrimExcess()
        {
            Array.Resize(ref Items, Count);
        }

        public void Clear()
        {
            Array.Clear(Items, 0, Count);
            Count = 0;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return Items[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>The setup of a skeleton: its bones, slots, skins and animations.</summary>
    public class SkeletonData
    {
        private readonly ExposedList<BoneData> m_bones = new ExposedList<BoneData>();
        private readonly ExposedList<SlotData> m_slots = new ExposedList<SlotData>();
        private readonly ExposedList<Skin> m_skins = new ExposedList<Skin>();
        private readonly ExposedList<Animation> m_animations = new ExposedList<Animation>();

        /// <summary>The bones, each parent before its children.</summary>
        public ExposedList<BoneData> Bones
        {
            get { return m_bones; }
        }

        /// <summary>The slots, in setup draw order.</summary>
        public ExposedList<SlotData> Slots
        {
            get { return m_slots; }
        }

        public ExposedList<Skin> Skins
        {
            get { return m_skins; }
        }

        /// <summary>The skin searched when the skeleton's own skin lacks an attachment; may be null.</summary>
        public Skin DefaultSkin { get; set; }

        public ExposedList<Animation> Animations
        {
            get { return m_animations; }
        }

        /// <summary>The animation with the name, or null.</summary>
        public Animation FindAnimation(string in_animationName)
        {
            if (in_animationName == null)
            {
                throw new ArgumentNullException("animationName", "animationName cannot be null.");
            }
            for (int i = 0; i < m_animations.Count; i++)
            {
                if (m_animations.Items[i].Name == in_animationName)
                {
                    return m_animations.Items[i];
                }
            }
            return null;
        }

        /// <summary>The skin with the name, or null.</summary>
        public Skin FindSkin(string in_skinName)
        {
            if (in_skinName == null)
            {
                throw new ArgumentNullException("skinName", "skinName cannot be null.");
            }
            for (int i = 0; i < m_skins.Count; i++)
            {
                if (m_skins.Items[i].Name == in_skinName)
                {
                    return m_skins.Items[i];
                }
            }
            return null;
        }
    }

    /// <summary>The setup pose of a bone.</summary>
    public class BoneData
    {
        private readonly int m_index;
        private readonly string m_name;
        private readonly BoneData m_parent;

        internal float m_rotation;
        internal float m_scaleX = 1f;
        internal float m_scaleY = 1f;

        /// <param name="in_index">The bone's index in SkeletonData.Bones.</param>
        /// <param name="in_parent">May be null for a root bone.</param>
        public BoneData(int in_index, string in_name, BoneData in_parent)
        {
            if (in_index < 0)
            {
                throw new ArgumentException("index must be >= 0", "index");
            }
            if (in_name == null)
            {
                throw new ArgumentNullException("name", "name cannot be null.");
            }
            m_index = in_index;
            m_name = in_name;
            m_parent = in_parent;
        }

        internal int Index
        {
            get { return m_index; }
        }

        internal BoneData Parent
        {
            get { return m_parent; }
        }

        public string Name
        {
            get { return m_name; }
        }

        /// <summary>The setup position, relative to the parent bone.</summary>
        public float X { get; set; }

        public float Y { get; set; }

        public override string ToString()
        {
            return m_name;
        }
    }

    /// <summary>The setup of a slot: the bone it is on and the attachment it shows at setup.</summary>
    public class SlotData
    {
        private readonly int m_index;
        private readonly string m_name;
        private readonly BoneData m_boneData;

        /// <param name="in_index">The slot's index in SkeletonData.Slots.</param>
        public SlotData(int in_index, string in_name, BoneData in_boneData)
        {
            if (in_index < 0)
            {
                throw new ArgumentException("index must be >= 0.", "index");
            }
            if (in_name == null)
            {
                throw new ArgumentNullException("name", "name cannot be null.");
            }
            if (in_boneData == null)
            {
                throw new ArgumentNullException("boneData", "boneData cannot be null.");
            }
            m_index = in_index;
            m_name = in_name;
            m_boneData = in_boneData;
        }

        internal int Index
        {
            get { return m_index; }
        }

        internal BoneData BoneData
        {
            get { return m_boneData; }
        }

        public string Name
        {
            get { return m_name; }
        }

        /// <summary>The name of the attachment shown at setup, or null.</summary>
        public string AttachmentName { get; set; }

        public override string ToString()
        {
            return m_name;
        }
    }

    /// <summary>Something a slot shows (a region, a mesh...).</summary>
    public abstract class Attachment
    {
        private readonly string m_name;

        protected Attachment(string in_name)
        {
            if (in_name == null)
            {
                throw new ArgumentNullException("name", "name cannot be null");
            }
            m_name = in_name;
        }

        public string Name
        {
            get { return m_name; }
        }

        public override string ToString()
        {
            return m_name;
        }
    }

    /// <summary>An attachment that shows one atlas region.</summary>
    public class RegionAttachment : Attachment
    {
        public RegionAttachment(string in_name) : base(in_name)
        {
        }
    }

    /// <summary>A set of attachments by slot index and name.</summary>
    public class Skin
    {
        private readonly string m_name;
        private readonly Dictionary<KeyValuePair<int, string>, Attachment> m_attachments =
            new Dictionary<KeyValuePair<int, string>, Attachment>();

        public Skin(string in_name)
        {
            if (in_name == null)
            {
                throw new ArgumentNullException("name", "name cannot be null.");
            }
            m_name = in_name;
        }

        public string Name
        {
            get { return m_name; }
        }

        public void AddAttachment(int in_slotIndex, string in_name, Attachment in_attachment)
        {
            if (in_attachment == null)
            {
                throw new ArgumentNullException("attachment", "attachment cannot be null.");
            }
            m_attachments[new KeyValuePair<int, string>(in_slotIndex, in_name)] = in_attachment;
        }

        /// <summary>The attachment, or null.</summary>
        public Attachment GetAttachment(int in_slotIndex, string in_name)
        {
            Attachment attachment;
            m_attachments.TryGetValue(new KeyValuePair<int, string>(in_slotIndex, in_name), out attachment);
            return attachment;
        }

        public override string ToString()
        {
            return m_name;
        }
    }

    /// <summary>
    /// A named animation. The stand-in has no timelines: an animation only has a name and a
    /// duration, which the AnimationState uses for its track times and Complete events.
    /// </summary>
    public class Animation
    {
        private readonly string m_name;

        /// <summary>Stand-in constructor (Spine's also takes the timelines, which the stand-in has not).</summary>
        public Animation(string in_name, float in_duration)
        {
            if (in_name == null)
            {
                throw new ArgumentNullException("name", "name cannot be null.");
            }
            m_name = in_name;
            Duration = in_duration;
        }

        public string Name
        {
            get { return m_name; }
        }

        /// <summary>The length in seconds.</summary>
        public float Duration { get; set; }

        public override string ToString()
        {
            return m_name;
        }
    }

    /// <summary>
    /// A bone of a skeleton. The world values are in the skeleton's space (the space of the
    /// object showing the skeleton) and are computed by UpdateWorldTransform.
    /// </summary>
    public class Bone
    {
        private readonly BoneData m_data;
        private readonly Skeleton m_skeleton;
        private readonly Bone m_parent;

        internal float m_x;
        internal float m_y;
        internal float m_rotation;
        internal float m_scaleX;
        internal float m_scaleY;

        internal float m_a;
        internal float m_b;
        internal float m_c;
        internal float m_d;

        // Internal fields in Spine; the game's code reads them directly.
        public float worldX;
        public float worldY;

        public Bone(BoneData in_data, Skeleton in_skeleton, Bone in_parent)
        {
            if (in_data == null)
            {
                throw new ArgumentNullException("data", "data cannot be null.");
            }
            if (in_skeleton == null)
            {
                throw new ArgumentNullException("skeleton", "skeleton cannot be null.");
            }
            m_data = in_data;
            m_skeleton = in_skeleton;
            m_parent = in_parent;
            SetToSetupPose();
        }

        public BoneData Data
        {
            get { return m_data; }
        }

        internal Bone Parent
        {
            get { return m_parent; }
        }

        /// <summary>The local position, relative to the parent bone.</summary>
        public float X
        {
            get { return m_x; }
            set { m_x = value; }
        }

        public float Y
        {
            get { return m_y; }
            set { m_y = value; }
        }

        public float WorldX
        {
            get { return worldX; }
        }

        public float WorldY
        {
            get { return worldY; }
        }

        /// <summary>The world rotation of the bone's X axis, in degrees.</summary>
        public float WorldRotationX
        {
            get { return MathF.Atan2(m_c, m_a) * (180f / MathF.PI); }
        }

        public float WorldScaleX
        {
            get { return MathF.Sqrt(m_a * m_a + m_c * m_c); }
        }

        public float WorldScaleY
        {
            get { return MathF.Sqrt(m_b * m_b + m_d * m_d); }
        }

        /// <summary>Puts the local values back to the bone's setup pose.</summary>
        public void SetToSetupPose()
        {
            m_x = m_data.X;
            m_y = m_data.Y;
            m_rotation = m_data.m_rotation;
            m_scaleX = m_data.m_scaleX;
            m_scaleY = m_data.m_scaleY;
        }

        /// <summary>Computes the world transform from the local values and the parent's world transform.</summary>
        public void UpdateWorldTransform()
        {
            float rotationY = m_rotation + 90f;
            float la = CosDeg(m_rotation) * m_scaleX;
            float lb = CosDeg(rotationY) * m_scaleY;
            float lc = SinDeg(m_rotation) * m_scaleX;
            float ld = SinDeg(rotationY) * m_scaleY;

            if (m_parent == null)
            {
                float x = m_x;
                float y = m_y;
                if (m_skeleton.FlipX)
                {
                    x = -x;
                    la = -la;
                    lb = -lb;
                }
                if (m_skeleton.m_flipY)
                {
                    y = -y;
                    lc = -lc;
                    ld = -ld;
                }
                m_a = la;
                m_b = lb;
                m_c = lc;
                m_d = ld;
                worldX = x + m_skeleton.m_x;
                worldY = y + m_skeleton.m_y;
                return;
            }

            float pa = m_parent.m_a;
            float pb = m_parent.m_b;
            float pc = m_parent.m_c;
            float pd = m_parent.m_d;
            worldX = pa * m_x + pb * m_y + m_parent.worldX;
            worldY = pc * m_x + pd * m_y + m_parent.worldY;
            m_a = pa * la + pb * lc;
            m_b = pa * lb + pb * ld;
            m_c = pc * la + pd * lc;
            m_d = pc * lb + pd * ld;
        }

        public override string ToString()
        {
            return m_data.Name;
        }

        private static float CosDeg(float in_degrees)
        {
            return MathF.Cos(in_degrees * (MathF.PI / 180f));
        }

        private static float SinDeg(float in_degrees)
        {
            return MathF.Sin(in_degrees * (MathF.PI / 180f));
        }
    }

    /// <summary>A slot of a skeleton: a place on a bone that shows one attachment at a time.</summary>
    public class Slot
    {
        private readonly SlotData m_data;
        private readonly Bone m_bone;
        private Attachment m_attachment;

        public Slot(SlotData in_data, Bone in_bone)
        {
            if (in_data == null)
            {
                throw new ArgumentNullException("data", "data cannot be null.");
            }
            if (in_bone == null)
            {
                throw new ArgumentNullException("bone", "bone cannot be null.");
            }
            m_data = in_data;
            m_bone = in_bone;
        }

        internal SlotData Data
        {
            get { return m_data; }
        }

        public Bone Bone
        {
            get { return m_bone; }
        }

        /// <summary>The attachment shown, or null.</summary>
        public Attachment Attachment
        {
            get { return m_attachment; }
            set { m_attachment = value; }
        }

        public override string ToString()
        {
            return m_data.Name;
        }
    }

    /// <summary>A posed instance of a SkeletonData.</summary>
    public class Skeleton
    {
        private readonly SkeletonData m_data;
        private readonly ExposedList<Bone> m_bones;
        private readonly ExposedList<Slot> m_slots;
        private Skin m_skin;

        internal bool m_flipY;
        internal float m_x;
        internal float m_y;

        public Skeleton(SkeletonData in_data)
        {
            if (in_data == null)
            {
                throw new ArgumentNullException("data", "data cannot be null.");
            }
            m_data = in_data;

            m_bones = new ExposedList<Bone>(in_data.Bones.Count);
            foreach (BoneData boneData in in_data.Bones)
            {
                Bone parent = boneData.Parent == null ? null : m_bones.Items[boneData.Parent.Index];
                m_bones.Add(new Bone(boneData, this, parent));
            }

            m_slots = new ExposedList<Slot>(in_data.Slots.Count);
            foreach (SlotData slotData in in_data.Slots)
            {
                m_slots.Add(new Slot(slotData, m_bones.Items[slotData.BoneData.Index]));
            }

            SetSlotsToSetupPose();
            UpdateWorldTransform();
        }

        public SkeletonData Data
        {
            get { return m_data; }
        }

        /// <summary>The bones, each parent before its children.</summary>
        public ExposedList<Bone> Bones
        {
            get { return m_bones; }
        }

        public ExposedList<Slot> Slots
        {
            get { return m_slots; }
        }

        /// <summary>Mirrors the skeleton horizontally.</summary>
        public bool FlipX { get; set; }

        /// <summary>The bone with the name, or null.</summary>
        public Bone FindBone(string in_boneName)
        {
            if (in_boneName == null)
            {
                throw new ArgumentNullException("boneName", "boneName cannot be null.");
            }
            for (int i = 0; i < m_bones.Count; i++)
            {
                if (m_bones.Items[i].Data.Name == in_boneName)
                {
                    return m_bones.Items[i];
                }
            }
            return null;
        }

        /// <summary>The slot with the name, or null.</summary>
        public Slot FindSlot(string in_slotName)
        {
            int index = FindSlotIndex(in_slotName);
            return index < 0 ? null : m_slots.Items[index];
        }

        /// <summary>The index of the slot with the name, or -1.</summary>
        public int FindSlotIndex(string in_slotName)
        {
            if (in_slotName == null)
            {
                throw new ArgumentNullException("slotName", "slotName cannot be null.");
            }
            for (int i = 0; i < m_slots.Count; i++)
            {
                if (m_slots.Items[i].Data.Name == in_slotName)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Shows the named attachment in the slot, or nothing for a null name. As in Spine, an
        /// attachment that the skins lack throws. A slot the skeleton lacks is passed over: the
        /// skeletons of the stand-in have no art, so their slots are missing.
        /// </summary>
        public void SetAttachment(string in_slotName, string in_attachmentName)
        {
            int index = FindSlotIndex(in_slotName);
            if (index < 0)
            {
                return;
            }
            Attachment attachment = null;
            if (in_attachmentName != null)
            {
                attachment = GetAttachment(index, in_attachmentName);
                if (attachment == null)
                {
                    throw new Exception("Attachment not found: " + in_attachmentName + ", for slot: " + in_slotName);
                }
            }
            m_slots.Items[index].Attachment = attachment;
        }

        /// <summary>The attachment from the skeleton's skin, else from the default skin; or null.</summary>
        public Attachment GetAttachment(int in_slotIndex, string in_attachmentName)
        {
            if (in_attachmentName == null)
            {
                throw new ArgumentNullException("attachmentName", "attachmentName cannot be null.");
            }
            if (m_skin != null)
            {
                Attachment attachment = m_skin.GetAttachment(in_slotIndex, in_attachmentName);
                if (attachment != null)
                {
                    return attachment;
                }
            }
            return m_data.DefaultSkin != null ? m_data.DefaultSkin.GetAttachment(in_slotIndex, in_attachmentName) : null;
        }

        /// <summary>Uses the named skin. As in Spine, a skin the data lacks throws.</summary>
        public void SetSkin(string in_skinName)
        {
            Skin skin = m_data.FindSkin(in_skinName);
            if (skin == null)
            {
                throw new ArgumentException("Skin not found: " + in_skinName, "skinName");
            }
            m_skin = skin;
            SetSlotsToSetupPose();
        }

        /// <summary>Puts every bone and slot back to the setup pose.</summary>
        public void SetToSetupPose()
        {
            SetBonesToSetupPose();
            SetSlotsToSetupPose();
        }

        private void SetBonesToSetupPose()
        {
            for (int i = 0; i < m_bones.Count; i++)
            {
                m_bones.Items[i].SetToSetupPose();
            }
        }

        private void SetSlotsToSetupPose()
        {
            for (int i = 0; i < m_slots.Count; i++)
            {
                Slot slot = m_slots.Items[i];
                string attachmentName = slot.Data.AttachmentName;
                slot.Attachment = attachmentName == null ? null : GetAttachment(i, attachmentName);
            }
        }

        /// <summary>Computes the world transform of every bone, parents first.</summary>
        public void UpdateWorldTransform()
        {
            for (int i = 0; i < m_bones.Count; i++)
            {
                m_bones.Items[i].UpdateWorldTransform();
            }
        }
    }
}
