// Plain stand-in for the Android host: the few Android types the head calls (resource ids, the state
// bundle, the activity attribute and the activity with the display metrics of one phone-sized display).
using Android.Content.Res;
using Android.OS;
using System;

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // Android rewrites library resource ids here; the head's ids are compiled in and the stand-in
        // reads no resources, so there is nothing to update.
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.OS
{
    // The saved state Android hands to OnCreate; the launcher starts fresh, so it passes null.
    public class Bundle
    {
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public int WidthPixels { get; set; }
        public float Density { get; set; }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics();
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity
    {
        // One phone-sized display: 1080 pixels wide at density 2.875 (375 units).
        public Resources Resources { get; } = new Resources { DisplayMetrics = { WidthPixels = 1080, Density = 2.875f } };

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        // What Android does when it starts the activity.
        internal void Create(Bundle savedInstanceState) => OnCreate(savedInstanceState);
    }
}
