namespace GooglePlayGames.BasicApi.Multiplayer
{
    using System.Security;

    /// <summary>
    /// A player in a multiplayer game. Contains both Google+ profile information
    /// as well as player-specific Play Games info.
    /// </summary>
    public class Player : PlayGamesUserProfile
    {
        /// <summary>
        /// The constructor is internal, so players are built only inside this assembly.
        /// </summary>
        internal Player(string displayName, string playerId, string avatarUrl)
           : base(displayName, playerId, avatarUrl)
        {
        }
    }
}
