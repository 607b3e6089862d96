namespace CalmeTo.CustomControls
{
    /// <summary>
    /// A toast; the head project implements it.
    /// </summary>
    public interface IMessage
    {
        void LongAlert(string message);
        void ShortAlert(string message);
    }
}
