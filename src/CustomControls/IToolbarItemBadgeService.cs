using Xamarin.Forms;

namespace CalmeTo.CustomControls
{
    /// <summary>
    /// A badge on a toolbar item; the head project implements it. The second form finds the page
    /// that holds the view and takes its toolbar item at that index.
    /// </summary>
    public interface IToolbarItemBadgeService
    {
        void SetBadge(Page page, ToolbarItem item, string value, Color backgroundColor, Color textColor);
        void SetBadge(View view, int toolbarItemIndex, string value, Color backgroundColor, Color textColor);
    }
}
