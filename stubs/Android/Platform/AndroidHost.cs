// Plain stand-in for the Android host: starts an app as Android does and runs work on its main loop.
// Used by the launcher and by tests, one app at a time:
//   AndroidHost.Start("DrariVia.Droid");   // creates the [Activity(MainLauncher = true)] activity, OnCreate(null) on the main loop
//   AndroidHost.Run(() => ...);            // runs an action, a func or an async func on the main loop and waits for it (60 s at most)
//   AndroidHost.Stop();                    // stops the main loop; WaitForExit() waits until it stops (rethrows what ended the app)
using Android.App;
using Android.OS;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Android
{
    public static class AndroidHost
    {
        static readonly TimeSpan StepTimeout = TimeSpan.FromSeconds(60);
        static MainLoop loop;

        public static Activity Start(string assemblyName)
        {
            Type type = Assembly.Load(assemblyName).GetTypes()
                .Single(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            loop = new MainLoop();
            return OnLoop(() =>
            {
                var activity = (Activity)Activator.CreateInstance(type);
                activity.Create(null);
                return Task.FromResult(activity);
            });
        }

        public static void Run(Action step) => OnLoop(() => { step(); return Task.FromResult(true); });

        public static T Run<T>(Func<T> step) => OnLoop(() => Task.FromResult(step()));

        public static void Run(Func<Task> step) => OnLoop(async () => { await step(); return true; });

        public static T Run<T>(Func<Task<T>> step) => OnLoop(step);

        static T OnLoop<T>(Func<Task<T>> step)
        {
            var done = new TaskCompletionSource<T>();
            loop.Post(async () =>
            {
                try
                {
                    done.SetResult(await step());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            Task<Task> first = Task.WhenAny(done.Task, loop.Exited);
            if (!first.Wait(StepTimeout))
                throw new TimeoutException("The step did not finish on the main loop within " + StepTimeout + ".");
            if (first.Result != done.Task)
                throw new InvalidOperationException("The app stopped before the step finished.", loop.Exited.Exception?.InnerException);
            return done.Task.GetAwaiter().GetResult();
        }

        public static void Stop() => loop.Stop();

        public static void WaitForExit() => loop.Exited.GetAwaiter().GetResult();
    }
}
