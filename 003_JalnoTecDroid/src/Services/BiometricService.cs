/*
 * Handles biometric and PIN unlock requests from the web view, and each reply goes back under the
 * action name that asked for it. HandleBiometricAction dispatches by name. The enable and request
 * paths open a system BiometricPrompt, whose callback waits for the app to be ready, records or
 * confirms the unlock, then removes the splash screen. State lives in the local database under the
 * Api group: "BiometricUnlock" holds "true" once enabled, and "PinUnlock" holds a salted PBKDF2
 * hash of the PIN. Biometric login counts as enabled only when the device supports it and the
 * keep-me-logged-in, biometric and PIN entries are all set.
 */
using System;
using Android.OS;
using AndroidX.Biometric;
using JalnoTec.Core.Supports;
using JalnoTec.Core.Models;
using JalnoTec.Core.Constants;
using static Android.Preferences.PreferenceActivity;
using Android.Content;
using BiometricManager = AndroidX.Biometric.BiometricManager;
using Color = Android.Graphics.Color;
using JalnoTec.Core.Settings;

namespace JalnoTec.Droid.Services
{
    public class BiometricService
    {
        private readonly MainActivity mainActivity;
        private BiometricPrompt biometricPrompt;

        public BiometricService(MainActivity mainActivity)
        {
            this.mainActivity = mainActivity;
        }

        /// <summary>
        /// An unknown action name matches no case and gets no reply; only the two PIN cases use
        /// actionParameter.
        /// </summary>
        public void HandleBiometricAction(string actionName, string actionParameter)
        {
            switch (actionName)
            {
                case "BiometricUnlockEnable":
                    BiometricUnlockEnable();
                    break;
                case "BiometricUnlockRequest":
                    BiometricUnlockRequest();
                    break;
                case "BiometricUnlockDisable":
                    BiometricUnlockDisable();
                    break;
                case "BiometricUnlockSupported":
                    BiometricUnlockSupported();
                    break;
                case "BiometricUnlockRedirectSetting":
                    BiometricUnlockRedirectSetting();
                    break;
                case "BiometricUnlockIsEnable":
                    BiometricUnlockIsEnable();
                    break;
                case "PinUnlockEnable":
                    PinUnlockEnable(actionParameter);
                    break;
                case "PinUnlockRequest":
                    PinUnlockRequest(actionParameter);
                    break;
                case "PinUnlockDisable":
                    PinUnlockDisable();
                    break;
            }
        }

        private void BiometricUnlockEnable()
        {
            // On a device without usable strong or weak biometrics the web view is told
            // "NoBiometrics" and no prompt is shown.
            if (IsBiometricSupported)
            {
                ShowBiometricPrompt("BiometricUnlockEnable");
            }
            else
            {
                mainActivity.PostActionToWebView("BiometricUnlockEnable", "NoBiometrics");
            }
        }

        private void BiometricUnlockRequest()
        {
            // When biometric login is not fully enabled nothing is posted, so the page gets no
            // reply to this request.
            if (IsEnableBiometricLogin)
            {
                ShowBiometricPrompt("BiometricUnlockRequest");
            }
        }

        private void BiometricUnlockDisable()
        {
            // Blocks on the async delete, and the web view is told "Success" whatever the delete
            // count was.
            bool result = new LocalDatabase().DeleteStoreByKeyAndGroupAsync("BiometricUnlock", AppConfiguration.OfflineMode.Group.Api).Result > 0;
            mainActivity.PostActionToWebView("BiometricUnlockDisable", "Success");
        }

        private void BiometricUnlockSupported()
        {
            mainActivity.PostActionToWebView("BiometricUnlockSupported", IsBiometricSupported);
        }

        private void BiometricUnlockRedirectSetting()
        {
            // Opens the general device settings screen; NewTask is added because the intent is
            // started from the application context rather than from an activity.
            var settingsIntent = new Intent(Android.Provider.Settings.ActionSettings);
            settingsIntent.AddFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(settingsIntent);
        }

        private void BiometricUnlockIsEnable()
        {
            mainActivity.PostActionToWebView("BiometricUnlockIsEnable", IsEnableBiometricLogin);
        }

        /// <summary>
        /// Only the hash of the PIN is stored, so PinUnlockRequest later compares hashes rather
        /// than raw PINs; the save blocks on the async write, and the reply is "Success" regardless
        /// of its count.
        /// </summary>
        private void PinUnlockEnable(string pin)
        {
            LocalStore pinLocalstore = new LocalStore
            {
                Group = AppConfiguration.OfflineMode.Group.Api,
                Key = "PinUnlock",
                Value = GetHashedPassword(pin),
                CreateDate = DateTime.UtcNow
            };
            bool result = new LocalDatabase().SaveStoreAsync(pinLocalstore).Result > 0;
            mainActivity.PostActionToWebView("PinUnlockEnable", "Success");
        }

        private void PinUnlockRequest(string pin)
        {
            // A null or empty PIN, a missing or empty stored hash, or a hash mismatch all fall
            // through to "Fail".
            if (!String.IsNullOrEmpty(pin))
            {
                LocalStore pinLocalstore = new LocalDatabase().GetStoreByKeyAndGroupAsync("PinUnlock", AppConfiguration.OfflineMode.Group.Api).Result;

                if (pinLocalstore != null && !String.IsNullOrEmpty(pinLocalstore.Value) && pinLocalstore.Value == GetHashedPassword(pin))
                {
                    mainActivity.PostActionToWebView("PinUnlockRequest", "Success");
                    return;
                }
            }
            mainActivity.PostActionToWebView("PinUnlockRequest", "Fail");
        }


        private void PinUnlockDisable()
        {
            // Removing the PIN also makes IsEnableBiometricLogin false, because that check
            // requires a stored PIN.
            var result = new LocalDatabase().DeleteStoreByKeyAndGroupAsync("PinUnlock", AppConfiguration.OfflineMode.Group.Api).Result;
            mainActivity.PostActionToWebView("PinUnlockDisable", "Success");
        }

        private void ShowBiometricPrompt(string action)
        {
            // Allows the same strong-or-weak authenticator set that IsBiometricSupported checks,
            // so a device that passes that check can show this prompt.
            BiometricPrompt.PromptInfo biometricPromptInfo = new BiometricPrompt.PromptInfo.Builder()
                .SetTitle("Verify Biometric")
                .SetSubtitle("Confirm biometric to continue").SetNegativeButtonText("Cancel")
                .SetAllowedAuthenticators(BiometricManager.Authenticators.BiometricStrong | BiometricManager.Authenticators.BiometricWeak)
                .Build();
            // The callback is bound to the action name, so the result is reported under the
            // request that opened the prompt.
            // The callback waits for the app to be ready, so it runs off the UI thread.
            biometricPrompt = new AndroidX.Biometric.BiometricPrompt(mainActivity, AsyncTask.ThreadPoolExecutor, GetAuthenticationCallback(action));
            // The prompt has to be shown from the UI thread, so Authenticate is posted there even
            // when this method is reached from another thread.
            mainActivity.RunOnUiThread(() =>
            {
                biometricPrompt.Authenticate(biometricPromptInfo);
            });
        }

        /// <summary>
        /// On success it waits for readiness. For "BiometricUnlockRequest" it just reports success.
        /// For "BiometricUnlockEnable" it first saves the "BiometricUnlock" flag as "true". Either
        /// way it then removes the splash screen; an action name matching neither case still
        /// removes the splash but posts nothing.
        /// </summary>
        private BiometricPrompt.AuthenticationCallback GetAuthenticationCallback(string action)
        {
            return new BiometricAuthenticationCallback()
            {
                Success = (result) =>
                {
                    WaitUntilAppReady();
                    LocalDatabase localDatabase = new LocalDatabase();
                    switch (action)
                    {
                        case "BiometricUnlockRequest":
                            mainActivity.PostActionToWebView("BiometricUnlockRequest", "Success");
                            break;
                        case "BiometricUnlockEnable":
                            bool isSaved = localDatabase.SaveStoreAsync(new LocalStore()
                            {
                                Group = AppConfiguration.OfflineMode.Group.Api,
                                Key = "BiometricUnlock",
                                Value = "true",
                                CreateDate = DateTime.UtcNow
                            }).Result > 0;
                            mainActivity.PostActionToWebView("BiometricUnlockEnable", "Success");
                            break;
                    }
                    mainActivity.splashScreenView.RemoveSplash();
                },
                AuthFailed = () =>
                {
                },
                AuthError = (errorCode, errString) =>
                {
                    WaitUntilAppReady();
                    // User, negative-button and system cancels all collapse into one "Cancel"
                    // reply. Only ErrorLockout maps to "BiometricLockout", so every other code,
                    // including a permanent lockout, reports "Fail".
                    if (errorCode == BiometricPrompt.ErrorNoBiometrics)
                    {
                        mainActivity.PostActionToWebView(action, "NoBiometrics");
                    }
                    else if (errorCode == BiometricPrompt.ErrorUserCanceled || errorCode == BiometricPrompt.ErrorNegativeButton
                                                                            || errorCode == BiometricPrompt.ErrorCanceled)
                    {
                        mainActivity.PostActionToWebView(action, "Cancel");
                    }
                    else if (errorCode == BiometricPrompt.ErrorLockout)
                    {
                        mainActivity.PostActionToWebView(action, "BiometricLockout");
                    }
                    else
                    {
                        mainActivity.PostActionToWebView(action, "Fail");
                    }
                    mainActivity.splashScreenView.RemoveSplash();
                }
            };
        }

        /// <summary>
        /// Adapts the Java callback to three delegate fields; each override calls the base first
        /// and then invokes its delegate, so all three fields must be assigned before the prompt
        /// can report anything.
        /// </summary>
        private class BiometricAuthenticationCallback : BiometricPrompt.AuthenticationCallback
        {
            public Action<BiometricPrompt.AuthenticationResult> Success;
            public Action AuthFailed;
            public Action<int, Java.Lang.ICharSequence> AuthError;

            public override void OnAuthenticationSucceeded(BiometricPrompt.AuthenticationResult result)
            {
                base.OnAuthenticationSucceeded(result);
                Success.Invoke(result);
            }

            public override void OnAuthenticationFailed()
            {
                base.OnAuthenticationFailed();
                AuthFailed.Invoke();
            }

            public override void OnAuthenticationError(int errorCode, Java.Lang.ICharSequence errString)
            {
                base.OnAuthenticationError(errorCode, errString);
                AuthError.Invoke(errorCode, errString);
            }
        }

        private class CancelDialogInterface : Java.Lang.Object, IDialogInterfaceOnClickListener
        {
            private MainActivity mainActivity;
            private string action;

            public CancelDialogInterface(MainActivity mainActivity, string action)
            {
                this.mainActivity = mainActivity;
                this.action = action;
            }

            public void OnClick(IDialogInterface dialog, int which)
            {
                mainActivity.PostActionToWebView(action, "Cancel");
            }
        }

        /// <summary>
        /// True only when BiometricManager returns BiometricSuccess for strong or weak biometrics;
        /// missing hardware, no enrolled biometrics or a required update all give false.
        /// </summary>
        private bool IsBiometricSupported
        {
            get
            {
                AndroidX.Biometric.BiometricManager biometricManager = AndroidX.Biometric.BiometricManager.From(mainActivity);
                var result = biometricManager.CanAuthenticate(BiometricManager.Authenticators.BiometricStrong | BiometricManager.Authenticators.BiometricWeak);

                return result == BiometricManager.BiometricSuccess;
            }
        }

        /// <summary>
        /// Reads three local-store entries in turn, each blocking on its async query, and stops at
        /// the first failing check. For example, keepMeLogin "true" and BiometricUnlock "true" with
        /// no PinUnlock row returns false.
        /// </summary>
        public bool IsEnableBiometricLogin
        {
            get
            {
                if (!IsBiometricSupported)
                {
                    return false;
                }
                else
                {
                    LocalDatabase localDatabase = new LocalDatabase();
                    LocalStore keepMeLoginLocalStore = localDatabase.GetStoreByKeyAndGroupAsync("keepMeLogin", AppConfiguration.OfflineMode.Group.Api).Result;

                    if (keepMeLoginLocalStore == null || keepMeLoginLocalStore.Value != "true")
                    {
                        return false;
                    }

                    LocalStore biometricLocalStore = localDatabase.GetStoreByKeyAndGroupAsync("BiometricUnlock", AppConfiguration.OfflineMode.Group.Api).Result;

                    if (biometricLocalStore == null || biometricLocalStore.Value != "true")
                    {
                        return false;
                    }

                    LocalStore pinLocalStore = localDatabase.GetStoreByKeyAndGroupAsync("PinUnlock", AppConfiguration.OfflineMode.Group.Api).Result;

                    if (pinLocalStore == null || String.IsNullOrEmpty(pinLocalStore.Value))
                    {
                        return false;
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// Uses PBKDF2 with SHA-256, 1000 iterations and a fixed UTF-8 salt to derive 32 bytes,
        /// encoded as a 44-character Base64 string. The same PIN always yields the same string,
        /// which lets PinUnlockRequest compare the stored hash with a fresh one.
        /// </summary>
        private string GetHashedPassword(string password)
        {
            String secretKey = "<PIN_HASH_SALT>";

            int derivedKeyLength = 32;
            var keyBytes = System.Text.Encoding.UTF8.GetBytes(secretKey);
            var encryptedPassword = new System.Security.Cryptography.Rfc2898DeriveBytes(password, keyBytes, 1000,
                System.Security.Cryptography.HashAlgorithmName.SHA256);
            var derivedKeyPassword = encryptedPassword.GetBytes(derivedKeyLength);

            return Convert.ToBase64String(derivedKeyPassword);
        }

        /// <summary>
        /// Polls the global ready flag every 100 ms and gives up after 5000 ms, that is at most 50
        /// waits, then returns whether or not the app became ready; it blocks its calling thread
        /// while waiting.
        /// </summary>
        private void WaitUntilAppReady()
        {
            int waitedMs = 0;
            while (!Core.Constants.Global.AppStateSettings.APP_IS_READY && waitedMs < 5000)
            {
                System.Threading.Tasks.Task.Delay(100).Wait();
                waitedMs += 100;
            }
        }
    }
}
