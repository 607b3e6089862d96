using System.Collections.Generic;
using System.Threading.Tasks;
using CalmeTo.Models;

namespace CalmeTo.Data
{
    public interface ISoapService
    {
        Task<List<Todo>> RefreshDataAsync();
        Task SaveTodoItemAsync(Todo item, bool isNewItem);
        Task DeleteTodoItemAsync(string id);
    }
}
