using System.Collections.Generic;
using System.Threading.Tasks;
using CalmeTo.Models;

namespace CalmeTo.Data
{
    /// <summary>
    /// Forwards each call to the ISoapService given in the constructor, with nothing cached or
    /// checked.
    /// </summary>
    public class TodoItemManager
    {
        private ISoapService soapService;

        public TodoItemManager(ISoapService service)
        {
            soapService = service;
        }

        public Task<List<Todo>> GetTodoItemsAsync()
        {
            return soapService.RefreshDataAsync();
        }
        
        public Task SaveTodoItemAsync(Todo item, bool isNewItem = false)
        {
            return soapService.SaveTodoItemAsync(item, isNewItem);
        }

        public Task DeleteTodoItemAsync(Todo item)
        {
            return soapService.DeleteTodoItemAsync(item.TodoId);
        }
    }
}
