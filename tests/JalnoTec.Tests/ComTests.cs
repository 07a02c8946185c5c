// 001_Com: the binding library's members reach Java through the stand-in's JNI.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Android.Host;
using Com.Nullwire.Trace;
using Java.Interop;
using Xunit;

namespace JalnoTec.Tests
{
    public class ComTests
    {
        /// <summary>
        /// Records the throwable passed to UncaughtException instead of acting on it, so the test
        /// can check that a call made from the Java side reached this managed override.
        /// </summary>
        class Handler : DefaultExceptionHandler
        {
            public Java.Lang.Throwable Caught;

            public Handler() : base(null)
            {
            }

            public override void UncaughtException(Java.Lang.Thread thread, Java.Lang.Throwable ex) => Caught = ex;
        }

        [Fact]
        public void Static_fields_and_calls_from_java_go_through_jni()
        {
            G.Url = "http://127.0.0.1/trace";
            Assert.Equal("http://127.0.0.1/trace", G.Url);

            var handler = new Handler();
            var error = new Java.Lang.Throwable();
            // Calls uncaughtException by its JNI name and signature on the handler's Java handle,
            // as Java code would. The thread argument is a null reference (IntPtr.Zero) and the
            // throwable goes as a new reference, so Assert.Same passes only if the call maps it
            // back to the same managed object.
            JavaVm.CallMethod(handler.Handle, "uncaughtException", "(Ljava/lang/Thread;Ljava/lang/Throwable;)V",
                IntPtr.Zero, JavaVm.NewRef(error));
            Assert.Same(error, handler.Caught);
        }

        // A crash on the phone is saved; the next register finds it, posts it to G.URL and removes it.
        [Fact]
        public void An_uncaught_exception_is_saved_and_the_next_register_sends_it()
        {
            using var phone = new Phone();
            var context = Android.App.Application.Context;
            // Binding port 0 lets the OS pick a free port. Its number is read and the listener
            // stopped so that HttpListener can take the port for the crash report.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/trace/";
            port.Stop();
            using var server = new HttpListener { Prefixes = { url } };
            server.Start();
            string sent = null;
            // Serves one request in the background. The body is URL-decoded so that the form
            // fields can be matched as plain text below.
            Task.Run(() =>
            {
                var request = server.GetContext();
                sent = WebUtility.UrlDecode(new StreamReader(request.Request.InputStream).ReadToEnd());
                request.Response.Close();
            });
            try
            {
                // Register returns false when no saved crash exists yet.
                Assert.False(ExceptionHandler.Register(context));
                // The exception is thrown from work posted to the phone's queue, so it escapes
                // there as uncaught instead of inside this test.
                phone.Do(() => Os.Post(() => throw new Java.Lang.RuntimeException("Pill box crash")));

                // This call finds the saved crash and posts it to url; the background task stores
                // the decoded body in sent.
                ExceptionHandler.Register(context, url);
                Assert.Contains("package_name=com.jalnotec.droid", sent);
                Assert.Contains("stacktrace=Java.Lang.RuntimeException: Pill box crash", sent);
                // False again, because the crash was removed once it was sent.
                Assert.False(ExceptionHandler.Register(context));
            }
            finally
            {
                // The default handler is process-wide, so it is reset to keep later tests from
                // inheriting it.
                Java.Lang.Thread.DefaultUncaughtExceptionHandler = null;
            }
        }
    }
}
