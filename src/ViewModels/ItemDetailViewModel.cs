using CalmeTo.Models;

namespace CalmeTo.ViewModels
{
    /// <summary>
    /// The product that ItemDetailPage shows; its XAML binds Item.name, Item.price and so on.
    /// </summary>
    public class ItemDetailViewModel : BaseViewModel
    {
        public Products Item { get; set; }

        public ItemDetailViewModel(Products item)
        {
            Item = item;
        }
    }
}
