// Stand-in for Spine (the spine-csharp runtime, 3.6): AnimationState, its tracks and TrackEntry.
// The timing follows Spine: tracks advance by Update, entries queued by AddAnimation start after
// their delay, and Apply sends Complete when an entry reaches its animation's end (each loop for
// a looping entry with a length). An entry replaced or cleared sends End. Animations have no
// timelines, so the skeleton is not posed, and mixing is not modelled: an entry ends at once.
// The project has no art, so an animation the skeleton data lacks is played as a zero-length
// animation of that name: it completes on the first Apply.
using System;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>The data an AnimationState plays from. No mixes are set: every mix time is 0.</summary>
    public class AnimationStateData
    {
        private readonly SkeletonData m_skeletonData;

        public AnimationStateData(SkeletonData in_skeletonData)
        {
            if (in_skeletonData == null)
            {
                throw new ArgumentNullException("skeletonData", "skeletonData cannot be null.");
            }
            m_skeletonData = in_skeletonData;
        }

        public SkeletonData SkeletonData
        {
            get { return m_skeletonData; }
        }

        internal float GetMix(Animation in_from, Animation in_to)
        {
            return 0f;
        }
    }

    /// <summary>Plays animations on numbered tracks and sends their events.</summary>
    public class AnimationState
    {
        /// <summary>The handler of a track entry's events.</summary>
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        private enum EventType
        {
            End,
            Complete,
        }

        private readonly AnimationStateData m_data;
        private readonly ExposedList<TrackEntry> m_tracks = new ExposedList<TrackEntry>();
        private readonly List<KeyValuePair<EventType, TrackEntry>> m_queue = new List<KeyValuePair<EventType, TrackEntry>>();
        private bool m_drainDisabled;
        private float m_timeScale = 1f;

        /// <summary>Sent when an entry reaches the end of its animation (each loop when looping).</summary>
        public event TrackEntryDelegate Complete;

        public AnimationState(AnimationStateData in_data)
        {
            if (in_data == null)
            {
                throw new ArgumentNullException("data", "data cannot be null.");
            }
            m_data = in_data;
        }

        public AnimationStateData Data
        {
            get { return m_data; }
        }

        /// <summary>Multiplies the time of every track.</summary>
        public float TimeScale
        {
            get { return m_timeScale; }
            set { m_timeScale = value; }
        }

        /// <summary>Advances every track by the time, and starts queued entries whose delay has passed.</summary>
        public void Update(float in_delta)
        {
            in_delta *= m_timeScale;
            for (int i = 0; i < m_tracks.Count; i++)
            {
                TrackEntry current = m_tracks.Items[i];
                if (current == null)
                {
                    continue;
                }

                current.m_animationLast = current.m_nextAnimationLast;
                current.m_trackLast = current.m_nextTrackLast;

                float currentDelta = in_delta * current.m_timeScale;
                if (current.m_delay > 0f)
                {
                    current.m_delay -= currentDelta;
                    if (current.m_delay > 0f)
                    {
                        continue;
                    }
                    currentDelta = -current.m_delay;
                    current.m_delay = 0f;
                }

                TrackEntry next = current.next;
                if (next != null)
                {
                    // The queued entry starts once the current one has run for its delay.
                    float nextTime = current.m_trackLast - next.m_delay;
                    if (nextTime >= 0f)
                    {
                        next.m_delay = 0f;
                        next.m_trackTime = nextTime + in_delta * next.m_timeScale;
                        current.m_trackTime += currentDelta;
                        SetCurrent(i, next);
                        continue;
                    }
                }

                current.m_trackTime += currentDelta;
            }
            Drain();
        }

        /// <summary>Applies the tracks to the skeleton and sends the Complete events due.</summary>
        public bool Apply(Skeleton in_skeleton)
        {
            if (in_skeleton == null)
            {
                throw new ArgumentNullException("skeleton", "skeleton cannot be null.");
            }
            bool applied = false;
            for (int i = 0; i < m_tracks.Count; i++)
            {
                TrackEntry current = m_tracks.Items[i];
                if (current == null || current.m_delay > 0f)
                {
                    continue;
                }
                applied = true;

                float animationTime = current.AnimationTime;
                float duration = current.m_animationEnd - current.m_animationStart;
                bool complete;
                if (current.m_loop)
                {
                    complete = duration > 0f && (current.m_trackLast % duration) > (current.m_trackTime % duration);
                }
                else
                {
                    complete = animationTime >= current.m_animationEnd && current.m_animationLast < current.m_animationEnd;
                }
                if (complete)
                {
                    m_queue.Add(new KeyValuePair<EventType, TrackEntry>(EventType.Complete, current));
                }

                current.m_nextAnimationLast = animationTime;
                current.m_nextTrackLast = current.m_trackTime;
            }
            Drain();
            return applied;
        }

        /// <summary>Ends every track.</summary>
        public void ClearTracks()
        {
            bool oldDrainDisabled = m_drainDisabled;
            m_drainDisabled = true;
            for (int i = 0; i < m_tracks.Count; i++)
            {
                ClearTrack(i);
            }
            m_tracks.Clear();
            m_drainDisabled = oldDrainDisabled;
            Drain();
        }

        /// <summary>Ends the track's entry and drops the entries queued behind it.</summary>
        public void ClearTrack(int in_trackIndex)
        {
            if (in_trackIndex >= m_tracks.Count)
            {
                return;
            }
            TrackEntry current = m_tracks.Items[in_trackIndex];
            if (current == null)
            {
                return;
            }
            m_queue.Add(new KeyValuePair<EventType, TrackEntry>(EventType.End, current));
            current.next = null;
            m_tracks.Items[in_trackIndex] = null;
            Drain();
        }

        /// <summary>
        /// Plays the named animation on the track now, replacing what it plays. An animation the
        /// data lacks (the project has no art) plays as a zero-length animation of that name.
        /// </summary>
        // The parameter keeps Spine's name `loop`: the game passes it as a named argument.
        public TrackEntry SetAnimation(int in_trackIndex, string in_animationName, bool loop)
        {
            return SetAnimation(in_trackIndex, FindOrMakeAnimation(in_animationName), loop);
        }

        /// <summary>
        /// Plays the animation on the track now, replacing what it plays. A null animation (what
        /// SkeletonData.FindAnimation gives without art) plays as a zero-length animation with an
        /// empty name.
        /// </summary>
        public TrackEntry SetAnimation(int in_trackIndex, Animation in_animation, bool loop)
        {
            if (in_animation == null)
            {
                in_animation = new Animation(string.Empty, 0f);
            }
            TrackEntry current = ExpandToIndex(in_trackIndex);
            if (current != null)
            {
                if (current.m_nextTrackLast == -1f)
                {
                    // An entry that was never applied is dropped, as Spine does.
                    m_tracks.Items[in_trackIndex] = null;
                    m_queue.Add(new KeyValuePair<EventType, TrackEntry>(EventType.End, current));
                }
                current.next = null;
            }
            TrackEntry entry = NewTrackEntry(in_trackIndex, in_animation, loop);
            SetCurrent(in_trackIndex, entry);
            Drain();
            return entry;
        }

        /// <summary>Queues the named animation after the track's last entry; see SetAnimation.</summary>
        public TrackEntry AddAnimation(int in_trackIndex, string in_animationName, bool in_loop, float in_delay)
        {
            return AddAnimation(in_trackIndex, FindOrMakeAnimation(in_animationName), in_loop, in_delay);
        }

        /// <summary>
        /// Queues the animation after the track's last entry, starting in_delay seconds after that
        /// entry started; a delay of 0 or less counts from the end of that entry's animation.
        /// </summary>
        public TrackEntry AddAnimation(int in_trackIndex, Animation in_animation, bool in_loop, float in_delay)
        {
            if (in_animation == null)
            {
                in_animation = new Animation(string.Empty, 0f);
            }
            TrackEntry last = ExpandToIndex(in_trackIndex);
            if (last != null)
            {
                while (last.next != null)
                {
                    last = last.next;
                }
            }

            TrackEntry entry = NewTrackEntry(in_trackIndex, in_animation, in_loop);
            if (last == null)
            {
                SetCurrent(in_trackIndex, entry);
                Drain();
            }
            else
            {
                last.next = entry;
                if (in_delay <= 0f)
                {
                    float duration = last.m_animationEnd - last.m_animationStart;
                    if (duration != 0f)
                    {
                        if (last.m_loop)
                        {
                            in_delay += duration * (1 + (int)(last.m_trackTime / duration));
                        }
                        else
                        {
                            in_delay += duration;
                        }
                        in_delay -= m_data.GetMix(last.m_animation, in_animation);
                    }
                    else
                    {
                        in_delay = 0f;
                    }
                }
            }
            entry.m_delay = in_delay;
            return entry;
        }

        /// <summary>The entry playing on the track, or null.</summary>
        public TrackEntry GetCurrent(int in_trackIndex)
        {
            return in_trackIndex < m_tracks.Count ? m_tracks.Items[in_trackIndex] : null;
        }

        private Animation FindOrMakeAnimation(string in_animationName)
        {
            return m_data.SkeletonData.FindAnimation(in_animationName) ?? new Animation(in_animationName, 0f);
        }

        private TrackEntry ExpandToIndex(int in_index)
        {
            if (in_index < m_tracks.Count)
            {
                return m_tracks.Items[in_index];
            }
            while (m_tracks.Count <= in_index)
            {
                m_tracks.Add(null);
            }
            return null;
        }

        private TrackEntry NewTrackEntry(int in_trackIndex, Animation in_animation, bool in_loop)
        {
            TrackEntry entry = new TrackEntry();
            entry.m_trackIndex = in_trackIndex;
            entry.m_animation = in_animation;
            entry.m_loop = in_loop;
            entry.m_animationEnd = in_animation.Duration;
            return entry;
        }

        private void SetCurrent(int in_index, TrackEntry in_current)
        {
            TrackEntry from = ExpandToIndex(in_index);
            m_tracks.Items[in_index] = in_current;
            if (from != null)
            {
                m_queue.Add(new KeyValuePair<EventType, TrackEntry>(EventType.End, from));
            }
        }

        private void Drain()
        {
            if (m_drainDisabled)
            {
                return;
            }
            m_drainDisabled = true;
            // Handlers may queue more events; they are sent in this same pass.
            for (int i = 0; i < m_queue.Count; i++)
            {
                TrackEntry entry = m_queue[i].Value;
                switch (m_queue[i].Key)
                {
                    case EventType.End:
                        entry.OnEnd();
                        break;
                    case EventType.Complete:
                        if (Complete != null)
                        {
                            Complete(entry);
                        }
                        break;
                }
            }
            m_queue.Clear();
            m_drainDisabled = false;
        }
    }

    /// <summary>One animation played on a track, with its times.</summary>
    public class TrackEntry
    {
        internal Animation m_animation;
        internal int m_trackIndex;
        internal bool m_loop;
        internal float m_delay;
        internal float m_trackTime;
        internal float m_trackLast = -1f;
        internal float m_nextTrackLast = -1f;
        internal float m_animationStart;
        internal float m_animationEnd;
        internal float m_animationLast = -1f;
        internal float m_nextAnimationLast = -1f;
        internal float m_timeScale = 1f;

        // Internal fields in Spine; the game's code uses them directly.
        public TrackEntry next;
        public float mixDuration;

        /// <summary>Sent when the entry is replaced or its track is cleared.</summary>
        public event AnimationState.TrackEntryDelegate End;

        internal TrackEntry()
        {
        }

        public Animation Animation
        {
            get { return m_animation; }
        }

        public int TrackIndex
        {
            get { return m_trackIndex; }
        }

        /// <summary>The entry queued to play after this one, or null.</summary>
        public TrackEntry Next
        {
            get { return next; }
        }

        /// <summary>The seconds the entry has played.</summary>
        public float TrackTime
        {
            get { return m_trackTime; }
            set { m_trackTime = value; }
        }

        /// <summary>The animation time at which the entry completes.</summary>
        public float AnimationEnd
        {
            get { return m_animationEnd; }
        }

        /// <summary>Multiplies the entry's time.</summary>
        public float TimeScale
        {
            get { return m_timeScale; }
            set { m_timeScale = value; }
        }

        /// <summary>The seconds to mix from the previous entry (not modelled by the stand-in).</summary>
        public float MixDuration
        {
            get { return mixDuration; }
            set { mixDuration = value; }
        }

        internal float AnimationTime
        {
            get
            {
                if (m_loop)
                {
                    float duration = m_animationEnd - m_animationStart;
                    if (duration == 0f)
                    {
                        return m_animationStart;
                    }
                    return (m_trackTime % duration) + m_animationStart;
                }
                return Math.Min(m_trackTime + m_animationStart, m_animationEnd);
            }
        }

        internal void OnEnd()
        {
            if (End != null)
            {
                End(this);
            }
        }

        public override string ToString()
        {
            return m_animation == null ? "<none>" : m_animation.Name;
        }
    }
}
