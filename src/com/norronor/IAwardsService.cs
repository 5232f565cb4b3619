namespace com.norronor
{
    /// <summary>
    /// Award operations keyed by a uint award id. Showing an award and granting it are separate
    /// calls.
    /// </summary>
    public interface IAwardsService
    {
        #region Public Methods and Operators

        /// <summary>
        /// uint awardId - ID of the Award
        /// </summary>
        /// <param name="awardId">
        ///   ID of the award.
        /// </param>
        void ShowAward(uint awardId);

        /// <summary>
        /// uint awardId - ID of the Award
        /// </summary>
        /// <param name="awardId">
        ///   ID of the award.
        /// </param>
        void GiveAward(uint awardId);

        bool HasAward(uint awardId);
        #endregion
    }
}
