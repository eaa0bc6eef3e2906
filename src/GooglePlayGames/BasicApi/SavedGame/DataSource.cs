namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Chooses whether a saved-game read may be served from cache or must reach the network.
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// Whether to get from last cached game or do a network request if possible.
        /// </summary>
        ReadCacheOrNetwork,

        /// <summary>
        /// Always force a network request.
        /// </summary>
        ReadNetworkOnly,
    }
}
