/*
 * Base for streaming the visuals of indexed segments around a current index. Subclasses supply the
 * neighbour counts and the load and unload work. UpdateStreaming asks a SegmentStreamer which
 * indices to load and unload for the given index and calls the subclass for each one.
 * ClearTrackVisuals unloads whatever is still registered.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LordeRix
{
    public abstract class SegmentContentStreamer
    {
        public SegmentContentStreamer()
        {
            m_messageHandler = new MessageHandler("TrackContentStreamer", false);
            m_toBeLoaded = new Queue<int>();
            m_toBeUnloaded = new Queue<int>();

            m_segmentContainer = new GameObject(k_segmentContainerName).transform;
            m_segmentStreamer = new SegmentStreamer();
            // These abstract properties are read from the base constructor before the derived
            // constructor body runs, so their values must not depend on fields the subclass sets
            // there.
            m_segmentStreamer.SetMaximumBackwardsNeighbours(BackwardsNeighbours);
            m_segmentStreamer.SetMaximumForwardNeighbours(ForwardNeighbours);
        }

        protected abstract void LoadSegmentVisualObject(int in_segmentIndex);

        protected abstract void UnloadSegmentVisuals(int in_segmentIndex);

        public abstract int ForwardNeighbours
        {
            get;
        }

        public abstract int BackwardsNeighbours
        {
            get;
        }

        protected void UpdateStreaming(int in_index)
        {
            // The queues are reused across calls and cleared first, so no index left over from an
            // earlier call is processed.
            m_toBeLoaded.Clear();
            m_toBeUnloaded.Clear();

            m_segmentStreamer.RegisterSegmentForLoad(in_index, ref m_toBeLoaded, ref m_toBeUnloaded);

            // All loads are handled before any unloads, each in the order the streamer queued
            // them.
            while (m_toBeLoaded.Count > 0)
            {
                LoadSegmentVisualObject(m_toBeLoaded.Dequeue());
            }

            while (m_toBeUnloaded.Count > 0)
            {
                UnloadSegmentVisuals(m_toBeUnloaded.Dequeue());
            }
        }

        public void ClearTrackVisuals()
        {
            m_toBeUnloaded.Clear();
            m_segmentStreamer.ClearAllSegments(ref m_toBeUnloaded);

            while (m_toBeUnloaded.Count > 0)
            {
                UnloadSegmentVisuals(m_toBeUnloaded.Dequeue());
            }
        }

        public void Dispose()
        {
            OnSegmentContentDispose();
            // Removes this handler from every message subscription after the subclass hook has
            // run.
            m_messageHandler.UnsubscribeFromAllMessages();
        }

        protected virtual void OnSegmentContentDispose()
        {
        }

        protected Transform m_segmentContainer;
        private SegmentStreamer m_segmentStreamer;
        private Queue<int> m_toBeLoaded;
        private Queue<int> m_toBeUnloaded;

        private MessageHandler m_messageHandler;
        private const string k_segmentContainerName = "SegmentContainer";
    }
}
