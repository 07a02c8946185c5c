// The binding's marshal delegate for Java methods (env, this/class, object, object) returning void;
// its name spells that shape: P P = two pointers, L L = two object references, V = void.
[global::System.Runtime.InteropServices.UnmanagedFunctionPointer (global::System.Runtime.InteropServices.CallingConvention.Winapi)]
delegate void _JniMarshal_PPLL_V (global::System.IntPtr jnienv, global::System.IntPtr klass, global::System.IntPtr p0, global::System.IntPtr p1);
