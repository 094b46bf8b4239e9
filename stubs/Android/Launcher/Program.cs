// Plain stand-in for the Android host: plays Android's part. It starts the activity of DrariVia.Droid
// marked MainLauncher (OnCreate on the main loop) and runs the main loop until Ctrl+C.
using Android;

System.Console.OutputEncoding = System.Text.Encoding.UTF8;
System.Console.CancelKeyPress += (sender, e) =>
{
    e.Cancel = true;
    AndroidHost.Stop();
};
AndroidHost.Start("DrariVia.Droid");
AndroidHost.WaitForExit();
