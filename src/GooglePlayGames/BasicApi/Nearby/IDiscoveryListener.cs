namespace GooglePlayGames.BasicApi.Nearby
{
    /// <summary>
    /// Discovery listener for finding remote endpoints.
    /// </summary>
    public interface IDiscoveryListener
    {
        /// <summary>
        /// Raises the endpoint found event.
        /// </summary>
        /// <param name="discoveredEndpoint">Discovered endpoint.</param>
        void OnEndpointFound(EndpointDetails discoveredEndpoint);

        /// <summary>
        /// Raises the endpoint lost event.
        /// </summary>
        /// <param name="lostEndpointId">Lost endpoint identifier.</param>
        void OnEndpointLost(string lostEndpointId);
    }
}
