using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace CalmeTo.Services
{
    /// <summary>
    /// A source of catalogue items (MockDataStore); BaseViewModel gets it from the DependencyService.
    /// </summary>
    public interface IDataStore<T>
    {
        Task<ObservableCollection<T>> GetItemAsync();
        Task<ObservableCollection<T>> GetItemAsync(int pagesize);
        Task<ObservableCollection<T>> GetItemsAsync(bool forceRefresh = false);
    }
}
