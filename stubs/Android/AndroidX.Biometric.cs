// Stand-in for the Android platform: androidx.biometric. The prompt is shown and the host answers it
// (Device.Biometric); whether biometrics can be used is Device.BiometricStatus.
using Android.Content;
using Android.Host;
using AndroidX.Fragment.App;
using Java.Util.Concurrent;

namespace AndroidX.Biometric
{
    public class BiometricManager : Java.Lang.Object
    {
        public const int BiometricSuccess = 0;

        public static class Authenticators
        {
            public const int BiometricStrong = 15;
            public const int BiometricWeak = 255;
        }

        public static BiometricManager From(Context context) => new BiometricManager();

        /// <summary>
        /// The authenticators argument is ignored, so the answer is Device.BiometricStatus whatever
        /// kinds are asked for, whereas Android checks the requested kinds.
        /// </summary>
        public int CanAuthenticate(int authenticators) => Device.BiometricStatus;
    }

    public class BiometricPrompt : Java.Lang.Object
    {
        public const int ErrorCanceled = 5;
        public const int ErrorLockout = 7;
        public const int ErrorUserCanceled = 10;
        public const int ErrorNoBiometrics = 11;
        public const int ErrorNegativeButton = 13;

        internal readonly AuthenticationCallback Callback;

        // The callback hears on the main thread (the app passes the main executor).
        public BiometricPrompt(FragmentActivity activity, IExecutor executor, AuthenticationCallback callback)
        {
            Callback = callback;
        }

        public void Authenticate(PromptInfo info) => Device.ShowBiometricPrompt(this, info);

        public abstract class AuthenticationCallback : Java.Lang.Object
        {
            public virtual void OnAuthenticationSucceeded(AuthenticationResult result)
            {
            }

            public virtual void OnAuthenticationFailed()
            {
            }

            public virtual void OnAuthenticationError(int errorCode, Java.Lang.ICharSequence errString)
            {
            }
        }

        public class AuthenticationResult : Java.Lang.Object
        {
        }

        // Shown as: title | subtitle | [negative button].
        public class PromptInfo : Java.Lang.Object
        {
            string title, subtitle, negative;

            public override string ToString() => title + " | " + subtitle + " | [" + negative + "]";

            public class Builder : Java.Lang.Object
            {
                readonly PromptInfo info = new PromptInfo();

                Builder Set(System.Action change)
                {
                    change();
                    return this;
                }

                public Builder SetTitle(string title) => Set(() => info.title = title);
                public Builder SetSubtitle(string subtitle) => Set(() => info.subtitle = subtitle);
                public Builder SetNegativeButtonText(string negativeButtonText) => Set(() => info.negative = negativeButtonText);

                /// <summary>
                /// Ignored here, whereas Android limits the prompt to the allowed kinds of
                /// authentication.
                /// </summary>
                public Builder SetAllowedAuthenticators(int allowedAuthenticators) => this;

                public PromptInfo Build() => info;
            }
        }
    }
}
