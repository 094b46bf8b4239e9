// Small working replacement of Xamarin.FFImageLoading.Forms: where a CachedImage may keep a
// downloaded picture (All: the platform's cache; None: fetched again each time).
namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        All,
        None,
    }
}
