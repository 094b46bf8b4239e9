// Plain stand-in for Xamarin.Forms' Android platform: Forms.Init and the platform services it installs
// (the main loop, timers, the animation ticker, named font sizes, system resources).
using Android.App;
using Android.OS;
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        // Called on the main thread: Xamarin.Forms then posts to, times and animates on that thread's loop.
        public static void Init(Activity activity, Bundle bundle)
        {
            MainLoop loop = MainLoop.Current;
            Device.PlatformServices = new AndroidPlatformServices(loop);
            // Always Phone here; Xamarin.Forms on Android picks Tablet when the smallest screen
            // width is at least 600 dp.
            Device.SetIdiom(TargetIdiom.Phone);
            Ticker.SetDefault(new LoopTicker(loop));
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }

        sealed class AndroidPlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();
            readonly MainLoop loop;

            public AndroidPlatformServices(MainLoop loop) => this.loop = loop;

            public bool IsInvokeRequired => !loop.IsMainThread;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// Always Light; Xamarin.Forms on Android answers Dark when the device is in night
            /// mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => loop.Post(action);

            public void StartTimer(TimeSpan interval, Func<bool> callback) =>
                loop.PostDelayed(interval, () => { if (callback()) StartTimer(interval, callback); });

            public Ticker CreateTicker() => new LoopTicker(loop);

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            // Text sizes in scaled pixels, as Android's material text sizes.
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 12;
                    case NamedSize.Medium: return 16;
                    case NamedSize.Large: return 20;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Title: return 24;
                    case NamedSize.Header: return 48;
                    default: return 14;
                }
            }

            /// <summary>
            /// Every name gives Color.Default here; Xamarin.Forms on Android maps its named
            /// platform colors to Android colors.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (MD5 md5 = MD5.Create())
                    return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "").ToLowerInvariant();
            }

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                HttpResponseMessage response = await http.GetAsync(uri, cancellationToken);
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStreamAsync();
            }

            public IIsolatedStorageFile GetUserStoreForApplication() => new ApplicationStore();

            /// <summary>
            /// Throws, where Xamarin.Forms on Android opens the address with a view intent.
            /// </summary>
            public void OpenUriAction(Uri uri) =>
                throw new NotSupportedException("The Android stand-in has no browser to open " + uri);

            /// <summary>
            /// Throws, where Xamarin.Forms on Android measures the view's native renderer.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                throw new NotSupportedException("The Android stand-in draws no views.");

            public void QuitApplication() => loop.Stop();
        }

        // Runs animations in steps of about 16 ms on the main loop while any animation is running.
        sealed class LoopTicker : Ticker
        {
            readonly MainLoop loop;
            int run;

            public LoopTicker(MainLoop loop) => this.loop = loop;

            protected override void EnableTimer()
            {
                int mine = ++run;
                loop.PostDelayed(TimeSpan.FromMilliseconds(16), () => Tick(mine));
            }

            protected override void DisableTimer() => run++;

            void Tick(int mine)
            {
                if (mine != run)
                    return;
                SendSignals();
                if (mine == run)
                    loop.PostDelayed(TimeSpan.FromMilliseconds(16), () => Tick(mine));
            }
        }

        // The app's own storage (Xamarin.Forms keeps its image cache there): a folder under the temp folder.
        sealed class ApplicationStore : IIsolatedStorageFile
        {
            static readonly string root = Path.Combine(Path.GetTempPath(), "DrariVia.Droid.files");

            static string Full(string path) => Path.Combine(root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        // The host's own styles; the app brings all of its styles itself.
        sealed class SystemResourcesProvider : ISystemResourcesProvider
        {
            /// <summary>
            /// Empty here, so Device.Styles keys find nothing; Xamarin.Forms on Android fills them
            /// from Android text appearances.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}
