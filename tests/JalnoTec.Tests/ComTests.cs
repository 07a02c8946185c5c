// 001_Com: the binding library's members reach Java through the stand-in's JNI.
using System;
using Com.Nullwire.Trace;
using Java.Interop;
using Xunit;

namespace JalnoTec.Tests
{
    public class ComTests
    {
        class Handler : DefaultExceptionHandler
        {
            public Java.Lang.Throwable Caught;

            public Handler() : base(null)
            {
            }

            public override void UncaughtException(Java.Lang.Thread p0, Java.Lang.Throwable p1) => Caught = p1;
        }

        [Fact]
        public void Static_fields_and_calls_from_java_go_through_jni()
        {
            G.Url = "http://127.0.0.1/trace";
            Assert.Equal("http://127.0.0.1/trace", G.Url);

            var handler = new Handler();
            var error = new Java.Lang.Throwable();
            JavaVm.CallMethod(handler.Handle, "uncaughtException", "(Ljava/lang/Thread;Ljava/lang/Throwable;)V",
                IntPtr.Zero, JavaVm.NewRef(error));
            Assert.Same(error, handler.Caught);
        }
    }
}
