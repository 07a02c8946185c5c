#:project ../../001_Com/Com.csproj
// Example: a caller of 001_Com's trace library (README). With the back-end replacement up, each run
// sends the trace that the run before saved, then crashes and saves its own:
//   dotnet run stubs/NullwireTrace/Example.cs
using Android.App;
using Com.Nullwire.Trace;

Android.Host.Device.Start(typeof(CrashingActivity).Assembly, "/tmp/trace-example");

[Activity(MainLauncher = true)]
class CrashingActivity : Activity
{
    protected override void OnCreate(Android.OS.Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        ExceptionHandler.Register(this, "http://127.0.0.1:5080/trace");
        throw new Java.Lang.RuntimeException("Example crash");
    }
}
