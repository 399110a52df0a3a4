/*
 * Asynchronous generic store contract for items of type T, keyed by string id, supporting add,
 * update, delete and lookup.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALSALIA.Services
{
    public interface IDataStore<T>
    {
        Task<bool> AddItemAsync(T item);
        Task<bool> UpdateItemAsync(T item);
        Task<bool> DeleteItemAsync(string id);
        Task<T> GetItemAsync(string id);
        /// <summary>
        /// The forceRefresh flag defaults to false when omitted.
        /// </summary>
        Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
    }
}
