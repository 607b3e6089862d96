using System;

namespace CalmeTo.CustomControls
{
    /// <summary>
    /// A snackbar, with or without an action; the head project implements it.
    /// </summary>
    public interface ISnackbar
    {
        void ShowSnackbar(string message, int duration, string actionText, Action<object> action);
        void ShowSnackbarShort(string message);
        void ShowSnackbarLong(string message);
    }
}
