namespace PVPSdk.Leaderboards
{
    /// <summary>
    /// Time dimension for leaderboard.
    /// </summary>
    public enum TimeDimension
    {
        /// <summary>
        /// Scores in last week.
        /// </summary>
        LastWeek = 1,

        /// <summary>
        /// All scores.
        /// </summary>
        AllTime = 2, 

        /// <summary>
        /// Scores in the current week.
        /// </summary>
        ThisWeek = 3
    }

    /// <summary>
    /// Numbering starts at 1, so default(SpatialDimension) is 0 and names no scope.
    /// </summary>
    public enum SpatialDimension
    {
        /// <summary>
        /// Scores of the player's country.
        /// </summary>
        Country = 1,

        /// <summary>
        /// Sccores of the player's friends.
        /// </summary>
        Friends = 2,

        /// <summary>
        /// All leaderboard.
        /// </summary>
        World = 3
    }

    /// <summary>
    /// Decides whether a submitted score replaces the total or is added to it: a total of 100 plus
    /// a submission of 20 gives 20 or 120.
    /// </summary>
    public enum UpdateType
    {
        /// <summary>
        /// Update the total score to a explicit value.
        /// </summary>
        TotalScore = 1,

        /// <summary>
        /// Update the total score by plus a value.
        /// </summary>
        AddScore = 2
    }
}
