// The push job: the push token, notification and link taps, the notice queue before NotificationReady,
// AllowNotification and the POST_NOTIFICATIONS request.
using System;
using System.Collections.Generic;
using Android.Host;
using Android.OS;
using JalnoTec.Core.Constants;
using JalnoTec.Core.Settings;
using JalnoTec.Droid;
using Xunit;

namespace JalnoTec.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterwards, so the constructor's
    /// Dispose call resets the notice statics both before and after every test.
    /// </summary>
    public class PushTests : IDisposable
    {
        /// <summary>
        /// Fields are separated by "||||||": id, type, ticker, two lines, and then the value that
        /// reaches the page as the Message value "42".
        /// </summary>
        const string Payload = "ID1||||||NewInboxMessage||||||ticker||||||line1||||||line2||||||42";
        /// <summary>
        /// Tests append ",\"isQueue\":true" or false to say whether the notice came through the
        /// queue.
        /// </summary>
        const string MessageNotice = "\"kind\":\"Message\",\"value\":{\"value\":\"42\"}";

        // A new process each start: the notice queue is empty and the page not ready for notices.
        public PushTests() => Dispose();

        /// <summary>
        /// Both statics last for the whole test process, not per Phone, so they carry over between
        /// tests unless cleared.
        /// </summary>
        public void Dispose()
        {
            Global.APP_NOTIFICATION_READY = false;
            StateSettings.QueueNotification.Clear();
        }

        /// <summary>
        /// Builds the tapped notification's extras with a "payload" entry, or passes null extras
        /// when there is none, together with the optional link data. The result is a step for
        /// phone.Do.
        /// </summary>
        static Action Tap(string payload = null, string data = null) =>
            () => Device.Tap(payload == null ? null : new Dictionary<string, string> { ["payload"] = payload }, data);

        [Fact]
        public void Token_goes_to_the_page_and_a_tapped_message_once_per_id()
        {
            using (var phone = new Phone())
            {
                phone.Action("WebViewReady");
                var shown = phone.Action("RegisterForPushNotifications");
                // The token reply carries a device identifier and the token the host issued.
                Assert.Contains("\"kind\":\"UpdatePushServiceToken\",\"value\":{\"uniqueDeviceIdentifier\":\"", shown);
                Assert.Contains("\"token\":\"" + Device.PushToken + "\"", shown);
                // The key is read as the app spells it.
                Assert.True(Droid.Settings.Preferences.GetInstance(MainActivity.context).LoadBooleanPreference("HasRegistreredForPushNotifications"));
                // The request id "7" comes back in the reply's option.id.
                Assert.Contains("\"callback\":\"NotificationReady\",\"data\":true,\"option\":{\"id\":\"7\"}", phone.Action("NotificationReady", "true", "7"));

                Assert.Contains(MessageNotice + ",\"isQueue\":false", phone.Do(Tap(Payload)));
                // The same payload tapped again sends no Message, and neither does a second
                // payload with another id and type.
                Assert.DoesNotContain("\"Message\"", phone.Do(Tap(Payload)));
                Assert.DoesNotContain("\"Message\"", phone.Do(Tap("ID2||||||Inbox||||||t||||||l1||||||l2||||||43")));
            }
        }

        [Theory]
        [InlineData("{\"User\":\"u\",\"Password\":\"p\",\"AutoLogin\":true}", true)]
        [InlineData("{\"User\":\"u\",\"Password\":\"p\",\"AutoLogin\":false}", false)]
        public void Saving_credentials_registers_for_push_only_with_auto_login(string credentials, bool registers)
        {
            using (var phone = new Phone())
            {
                // Only the auto-login row pushes the token in its reply.
                Assert.Equal(registers, phone.Action("SaveLoginCredentials", credentials).Contains(Device.PushToken));
            }
        }

        /// <summary>
        /// Rows: a reset link's user and token query values become a ResetPassword notice; an
        /// escripts link's last path segment becomes an EScriptNotification; the site's root link
        /// yields no notice.
        /// </summary>
        [Theory]
        [InlineData("https://lewis.app/reset?user=bob&token=t0k", "\"kind\":\"ResetPassword\",\"value\":{\"user\":\"bob\",\"token\":\"t0k\"}")]
        [InlineData("https://app.example/escripts/abc123", "\"kind\":\"EScriptNotification\",\"value\":{\"value\":\"abc123\"}")]
        [InlineData("https://app.example/", null)]
        public void A_link_opens_the_reset_or_the_escript(string link, string notice)
        {
            using (var phone = new Phone())
            {
                phone.Action("WebViewReady");
                phone.Action("NotificationReady", "true");
                // A link tap with no payload extras.
                var shown = phone.Do(Tap(data: link));
                if (notice == null)
                {
                    Assert.DoesNotContain("Notification\",\"value\"", shown);
                }
                else
                {
                    Assert.Contains(notice, shown);
                }
            }
        }

        [Fact]
        public void A_tap_at_start_waits_for_notification_ready()
        {
            using (var phone = new Phone())
            {
                // After a boot, the tap starts the app, and the page loads before any notice can
                // go.
                phone.Do(Device.Boot);
                Assert.Contains("WebView loads", phone.Do(Tap(Payload)));
                Assert.DoesNotContain("\"Message\"", phone.Action("WebViewReady"));
                // The tapped Message is held through WebViewReady and goes out only at
                // NotificationReady, marked as queued.
                Assert.Contains(MessageNotice + ",\"isQueue\":true", phone.Action("NotificationReady", "true"));
            }
        }

        // Before NotificationReady true, the keep list's notices go once the app is ready and the
        // others wait: true sends them, false keeps them; the page has its answer either way.
        [Theory]
        [InlineData("true")]
        [InlineData("false")]
        public void Notices_wait_for_notification_ready_but_the_keep_list(string ready)
        {
            using (var phone = new Phone())
            {
                phone.Action("WebViewReady");
                // While the page is not ready for notices, the status answer to AllowNotification
                // "0" is held back.
                Assert.DoesNotContain("NotificationStatus", phone.Action("AllowNotification", "0"));
                // Message is on the keep list, so it goes out straight away but marked as queued.
                Assert.Contains(MessageNotice + ",\"isQueue\":true", phone.Do(Tap(Payload)));
                var shown = phone.Action("NotificationReady", ready);
                // Only NotificationReady "true" releases the held NotificationStatus, still marked
                // as queued.
                Assert.Equal(ready == "true", shown.Contains("\"kind\":\"NotificationStatus\",\"value\":{\"isNotificationEnable\":false},\"isQueue\":true"));
                Assert.Contains("\"callback\":\"NotificationReady\",\"data\":" + ready, shown);
                Assert.DoesNotContain("\"Message\"", shown);
            }
        }

        // Offline, the keep list's notices become page variables; with auto-login on, WebViewReady
        // releases the queue without NotificationReady.
        [Fact]
        public void Offline_auto_login_sends_the_queue_as_page_variables_at_web_view_ready()
        {
            using (var phone = new Phone())
            {
                // Saving credentials with AutoLogin true turns auto-login on before the network
                // drops.
                phone.Action("SaveLoginCredentials", "{\"User\":\"u\",\"Password\":\"p\",\"AutoLogin\":true}");
                phone.Do(() => Device.SetOnline(false));
                Assert.DoesNotContain("Message", phone.Do(Tap(Payload)));
                // Offline, the queued Message is written as a page variable when WebViewReady
                // arrives, not sent as a notice.
                Assert.Contains("WebView runs Message={\"value\":\"42\"};", phone.Action("WebViewReady"));
                Assert.True(Global.APP_NOTIFICATION_READY);
            }
        }

        [Fact]
        public void Allow_notification_opens_the_settings_and_reports_the_result()
        {
            using (var phone = new Phone())
            {
                // Shown includes the output from the app's start, where the permission is already
                // asked for.
                Assert.Contains("Permission request: allow POST_NOTIFICATIONS?", phone.Shown);
                phone.Action("WebViewReady");
                phone.Action("NotificationReady", "true");
                Assert.Contains("Activity starts: android.settings.APP_NOTIFICATION_SETTINGS", phone.Action("AllowNotification", "1"));
                // Reports the notification-settings screen closing with the result true, under the
                // app's own request code.
                var shown = phone.Do(() => Device.Result(Global.ACTIVITY_RESULT_TURN_ON_NOTIFICATION, true));
                Assert.Contains("\"kind\":\"NotificationStatus\",\"value\":{\"isNotificationEnable\":true}", shown);
                // Once notifications are on, AllowNotification answers with the status instead of
                // opening settings.
                Assert.Contains("{\"isNotificationEnable\":true}", phone.Action("AllowNotification", "1"));
                phone.Do(Device.Boot);
                // After a boot and resume, the permission is not asked for again.
                Assert.DoesNotContain("POST_NOTIFICATIONS", phone.Do(Device.Resume));
            }
        }

        // Below SDK 33 notifications are on unless the person turned them off.
        [Fact]
        public void Below_sdk_33_notifications_are_on_until_turned_off()
        {
            // SdkInt is static, so it is put back to 34 in finally even when an assert fails.
            Build.VERSION.SdkInt = (BuildVersionCodes)32;
            try
            {
                using (var phone = new Phone())
                {
                    phone.Action("WebViewReady");
                    phone.Action("NotificationReady", "true");
                    // With nothing refused yet, the status reads enabled without any settings
                    // screen.
                    Assert.Contains("{\"isNotificationEnable\":true}", phone.Action("AllowNotification", "1"));
                    // Marks the permission as refused; after that, AllowNotification opens the
                    // settings.
                    phone.Do(() => Device.Permit("POST_NOTIFICATIONS", false));
                    Assert.Contains("Activity starts: android.settings.APP_NOTIFICATION_SETTINGS", phone.Action("AllowNotification", "1"));
                }
            }
            finally
            {
                Build.VERSION.SdkInt = BuildVersionCodes.UpsideDownCake;
            }
        }
    }
}
