namespace GooglePlayGames.BasicApi.Events
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Play Games events client.
    /// </summary>
    public interface IEventsClient
    {
        /// <summary>
        /// Fetch all events
        /// </summary>
        /// <param name="source">Data source</param>
        /// <param name="callback">Callback</param>
        void FetchAllEvents(DataSource source, Action<ResponseStatus, List<IEvent>> callback);

        /// <summary>
        /// Fetch specified event.
        /// </summary>
        /// <param name="source">Data source</param>
        /// <param name="eventId">Event identifier to fetch.</param>
        /// <param name="callback">Callback.</param>
        void FetchEvent(DataSource source, String eventId, Action<ResponseStatus, IEvent> callback);

        /// <summary>
        /// Increment the specified event.
        /// </summary>
        /// <param name="eventId">Event identifier to increment.</param>
        /// <param name="stepsToIncrement">Amount to increment the event.</param>
        /// <remarks>
        /// This assumes that the event is configured as an incremental event, and that the identifier passed in is valid. If these conditions are not met, this call will fail silently.
        /// </remarks>
        void IncrementEvent(String eventId, UInt32 stepsToIncrement);
    }
}
