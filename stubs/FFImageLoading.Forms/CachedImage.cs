// Small working replacement of Xamarin.FFImageLoading.Forms: CachedImage, an Image whose CacheType
// decides whether a picture loaded from an address is kept in the cache.
using FFImageLoading.Cache;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty CacheTypeProperty =
            BindableProperty.Create(nameof(CacheType), typeof(CacheType), typeof(CachedImage), CacheType.All,
                propertyChanged: (b, o, n) => ((CachedImage)b).ApplyCacheType());

        public CacheType CacheType
        {
            get { return (CacheType)GetValue(CacheTypeProperty); }
            set { SetValue(CacheTypeProperty, value); }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == SourceProperty.PropertyName)
                ApplyCacheType();
        }

        private void ApplyCacheType()
        {
            if (Source is UriImageSource uriSource)
                uriSource.CachingEnabled = CacheType != CacheType.None;
        }
    }
}
