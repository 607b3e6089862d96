namespace CalmeTo.CustomControls
{
    /// <summary>
    /// Opens the store's rating page; the head project implements it.
    /// </summary>
    public interface IAppRating
    {
        void RateApp();
    }
}
