/*
 * Contract for a cache of reference-type objects keyed by string: save a value, read it back by
 * the same key, or clear one key.
 */
namespace ZalveTo.Recruitment.Core.Service
{
    public interface IPropertiesCache
    {
        T GetFromCache<T>(string key) where T : class;

        void SaveInCache<T>(string key, T value) where T : class;

        void ClearCache(string key);
    }
}
