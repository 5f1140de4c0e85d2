namespace GooglePlayGames.BasicApi
{
    public class CommonTypesUtil
    {

        /// <summary>
        /// Helper method to determine if the given ResponseStatus value is success or not.
        /// </summary>
        /// <returns><c>true</c>, if the status is considered to be a success case, 
        /// false otherwise <c>false</c>.</returns>
        /// <param name="status">ResponseStatus status to check.</param>
        public static bool StatusIsSuccess(ResponseStatus status)
        {
            // Only positive status values count as success. Zero and negative values are failures.
            return (int)status > 0;
        }
    }
}
