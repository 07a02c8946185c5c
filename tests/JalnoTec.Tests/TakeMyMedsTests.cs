// Medicine reminders: TakeMyMeds_* actions, alarms, battery and full-screen prompts, firing, tap, boot.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Host;
using Android.Media;
using Xunit;

namespace JalnoTec.Tests
{
    /// <summary>
    /// Start resets the static battery and ringer state before each phone. Reminder ids 5 and 6 are
    /// simply what these tests expect the first and second saved reminders to get.
    /// </summary>
    public class TakeMyMedsTests
    {
        [Fact]
        public void A_reminder_saved_after_the_battery_prompt_fires_a_notification_that_opens_it()
        {
            using (var phone = Start(exempt: false))
            {
                // Retrieving with option id "7" is expected to return the four default labels and
                // alert and privacy on. It must not raise the battery prompt, even though this
                // phone is not exempt.
                var shown = phone.Action("TakeMyMeds_RetrieveData", "", "7");
                Assert.All(new[] { "Breakfast", "Lunch", "Dinner", "Bed Time" }, l => Assert.Contains("\"label\":\"" + l + "\"", shown));
                Assert.Contains("\"data\":{\"alert\":1,\"isPrivacy\":1,", shown);
                Assert.Contains("\"option\":{\"id\":\"7\"}", shown);
                Assert.DoesNotContain("REQUEST_IGNORE_BATTERY_OPTIMIZATIONS", shown);

                var at = DateTime.Now.AddHours(1);
                shown = Save(phone, at, "", "8");
                // Saving while not exempt raises the exemption request with request code 2005. The
                // save callback and alarm #5 only appear once Device.Result answers that code with
                // acceptance.
                Assert.Contains("REQUEST_IGNORE_BATTERY_OPTIMIZATIONS package:com.jalnotec.droid (for result 2005)", shown);
                shown = phone.Do(() => Device.Result(2005, true));
                Assert.Contains("\"callback\":\"TakeMyMeds_SaveNotification\",\"data\":{\"id\":5,", shown);
                Assert.Contains("Alarm set: " + Minute(at) + " service TakeMyMedsService #5", shown);

                // Firing a minute after the reminder time shows notification 5 and reports alarm
                // #5 set again at the same minute string.
                shown = phone.Do(() => Device.FireDueAlarms(at.AddMinutes(1)));
                Assert.Contains("Notification 5: Morning | JalnoTec: Medication doses due (sound", shown);
                Assert.Contains("Alarm set: " + Minute(at) + " service TakeMyMedsService #5", shown);
                // A tap whose extras carry the TAKEMYMEDS tab and notification id 5 is expected to
                // reach the page as kind TakeMyMed with value 5.
                shown = phone.Do(() => Device.Tap(new Dictionary<string, string> { ["set_tab"] = "TAKEMYMEDS", ["notification_id"] = "5" }));
                Assert.Contains("\"kind\":\"TakeMyMed\",\"value\":{\"value\":5}", shown);

                // A device boot is expected to set alarm #5 again.
                Assert.Contains("Alarm set: " + Minute(at) + " service TakeMyMedsService #5", phone.Do(Device.Boot));
            }
        }

        // a: days from today, or the day (monthly, 0 today) or month (yearly); b: the day (yearly, 0
        // today) or n (every n days); the time is minutes from now.
        [Theory]
        [InlineData(0, 0, 0, -90)]
        [InlineData(1, 0, 0, -90)]
        [InlineData(1, 2, 0, 90)]
        [InlineData(2, 31, 0, 90)]
        [InlineData(2, 0, 0, -90)]
        [InlineData(3, 1, 30, 90)]
        [InlineData(3, 0, 0, -90)]
        [InlineData(4, -4, 3, 90)]
        [InlineData(4, 1, 3, -90)]
        [InlineData(5, 2, 0, -90)]
        public void Each_repeat_kind_is_set_for_its_next_time(int repeat, int a, int b, int minutes)
        {
            // today is today's date at the minute of now + minutes. Flooring drops the seconds so
            // the time matches the minute-only "h:mm" text that Save sends.
            var now = DateTime.Now;
            var today = DateTime.Today.AddMinutes(Math.Floor(now.AddMinutes(minutes).TimeOfDay.TotalMinutes));
            // Day clamps the day to the month's length, so day 31 in a 30-day month gives the
            // 30th.
            DateTime Day(int year, int month, int day) => new DateTime(year, month, Math.Min(day, DateTime.DaysInMonth(year, month))) + today.TimeOfDay;
            (a, b) = repeat == 2 && a == 0 ? (today.Day, b) : repeat == 3 && b == 0 ? (today.Month - 1, today.Day) : (a, b);
            // w is today moved by a days. It supplies the weekday (repeat 1), the start date
            // (repeat 4) and the second weekday (repeat 5).
            var w = today.AddDays(a);
            // next is the occurrence in the current period and after is the following one. For
            // repeat 4, with a = -4, b = 3 and +90 min, w is four days ago at now + 90 min. Then
            // (now - w) is about 3.94 days, 3.94 / 3 rounds up to 2, and next = w + 6 days, two
            // days from today. With a start date in the future, Max(0, …) keeps next at w. Repeat
            // 0 is daily: today, else tomorrow.
            var (more, next, after) = repeat switch
            {
                1 => ("\"weekday\":" + (int)w.DayOfWeek, today.AddDays(w.DayOfWeek - today.DayOfWeek), today.AddDays(w.DayOfWeek - today.DayOfWeek + 7)),
                2 => ("\"day\":" + a, Day(today.Year, today.Month, a), Day(today.AddMonths(1).Year, today.AddMonths(1).Month, a)),
                3 => ("\"month\":" + a + ",\"day\":" + b, Day(today.Year, a + 1, b), Day(today.Year, a + 1, b).AddYears(1)),
                4 => ("\"day\":" + b + ",\"nDaysStartDate\":\"" + w.ToString("yyyy-MM-dd") + "\"", w.AddDays(Math.Max(0, Math.Ceiling((now - w).TotalDays / b)) * b), now),
                5 => ("\"daysOfWeek\":\"" + (int)today.DayOfWeek + "," + (int)w.DayOfWeek + "\"", today, w),
                _ => ("\"day\":0", today, today.AddDays(1))
            };
            using (var phone = Start())
            {
                Save(phone, today, "," + more + ",\"repeat\":" + repeat);
                // The expected alarm is next unless that moment has already passed; for example,
                // with (0, 0, 0, -90) today's time was 90 minutes ago, so tomorrow is expected.
                Assert.Equal(Minute(next < now ? after : next) + " service TakeMyMedsService #5", Alarm(5));
            }
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void Reminders_on_without_the_exemption_prompt_and_a_refusal_disables_them(bool exempt, bool accept)
        {
            using (var phone = Start())
            {
                Save(phone, DateTime.Now.AddHours(1));
                // The exemption is changed only after saving, so the prompt, when it comes, comes
                // from RetrieveData. When exempt no prompt is raised, so no result is sent.
                Device.IgnoringBatteryOptimizations = exempt;
                var shown = phone.Action("TakeMyMeds_RetrieveData");
                Assert.Equal(!exempt, shown.Contains("REQUEST_IGNORE_BATTERY_OPTIMIZATIONS"));
                shown = exempt ? "" : phone.Do(() => Device.Result(2005, accept));
                Assert.Equal(exempt || accept, Alarm(5) != null);
                Assert.Equal(!exempt && !accept, shown.Contains("Toast: All alarms are disabled"));
            }
        }

        [Fact]
        public void A_save_refused_at_the_prompt_is_not_kept_and_disables_the_others()
        {
            using (var phone = Start())
            {
                Save(phone, DateTime.Now.AddHours(1));
                Device.IgnoringBatteryOptimizations = false;
                // The second save is made while not exempt. Refusing its prompt is expected to
                // drop that reminder (no id 6) and cancel the first one's alarm too.
                Save(phone, DateTime.Now.AddHours(2));
                var shown = phone.Do(() => Device.Result(2005, false));
                Assert.Contains("Toast: All alarms are disabled", shown);
                Assert.Empty(Device.Alarms());
                Assert.DoesNotContain("\"id\":6", phone.Action("TakeMyMeds_RetrieveData"));
            }
        }

        [Fact]
        public void A_deleted_reminder_loses_its_alarm()
        {
            using (var phone = Start())
            {
                Save(phone, DateTime.Now.AddHours(1));
                Save(phone, DateTime.Now.AddHours(2));
                // Deleting reminder 5 answers true and removes only alarm #5; #6 stays.
                Assert.Contains("\"callback\":\"TakeMyMeds_DeleteNotification\",\"data\":true", phone.Action("TakeMyMeds_DeleteNotification", "5"));
                Assert.Null(Alarm(5));
                Assert.NotNull(Alarm(6));
            }
        }

        // Every n days without a start date counts from now, and the reminders after it are set too.
        [Fact]
        public void Every_n_days_without_a_start_date_is_set()
        {
            using (var phone = Start())
            {
                Save(phone, DateTime.Now.AddHours(1), ",\"repeat\":4,\"day\":3");
                Save(phone, DateTime.Now.AddHours(2));
                Assert.NotNull(Alarm(5));
                Assert.NotNull(Alarm(6));
            }
        }

        // privacy off: the meds as lines; sound only with the setting on and the ringer normal.
        [Theory]
        [InlineData("false", "true", RingerMode.Normal, " | Your medication doses | Aspirin | Vitamin D (sound")]
        [InlineData("true", "true", RingerMode.Vibrate, " (vibrates)\n")]
        [InlineData("true", "false", RingerMode.Normal, "\n")]
        public void The_notification_follows_privacy_sound_and_ringer(string privacy, string sound, RingerMode ringer, string expected)
        {
            using (var phone = Start())
            {
                phone.Action("TakeMyMeds_SavePrivacyMode", privacy);
                phone.Action("TakeMyMeds_SaveAlertSound", sound);
                var at = HalfPast();
                Save(phone, at, ",\"medsWithLabels\":\"1:Aspirin###2:Vitamin D\"");
                // The ringer is changed after saving and before firing, so it is read when the
                // alarm fires. Only a normal ringer with the alert sound on gives "(sound".
                Device.RingerMode = ringer;
                Assert.Contains("Notification 5: Morning | JalnoTec: Medication doses due" + expected, phone.Do(() => Device.FireDueAlarms(at)));
            }
        }

        [Fact]
        public void A_full_screen_reminder_without_the_overlay_permission_can_become_a_notification()
        {
            // Start grants only POST_NOTIFICATIONS, so a full-screen reminder (alertType 1) is
            // expected to raise the dialog. "Use notification" is expected to store it as
            // alertType 0.
            using (var phone = Start())
            {
                var at = HalfPast();
                var shown = Save(phone, at, ",\"alertType\":1");
                Assert.Contains("Dialog: Full-screen alarm", shown);
                Assert.Contains("\"alertType\":0", phone.Do(() => Device.PressDialogButton("Use notification")));
                Assert.Contains("Notification 5: Morning", phone.Do(() => Device.FireDueAlarms(at)));
            }
        }

        [Fact]
        public void A_full_screen_reminder_opens_the_alarm_screen_whose_yes_opens_the_app_on_it()
        {
            using (var phone = Start())
            {
                phone.Do(() => Device.Permit("SYSTEM_ALERT_WINDOW", true));
                var at = HalfPast();
                Assert.DoesNotContain("Dialog:", Save(phone, at, ",\"alertType\":1"));
                var shown = phone.Do(() => Device.FireDueAlarms(at));
                // With the overlay permission granted, firing shows the alarm screen with Yes and
                // Cancel and a looping sound instead of a notification.
                Assert.Contains("Screen: Morning " + Time(at) + " | [Yes] | [Cancel]", shown);
                Assert.Contains("Sound plays: raw/drop (looping)", shown);
                shown = phone.Do(() => Click("btn_alarm_yes"));
                Assert.Contains("Activity starts: MainActivity {set_tab=TAKEMYMEDS, notification_id=5}", shown);
                phone.Do(() => Device.FireDueAlarms(at));
                Assert.Contains("Sound stops", phone.Do(() => Click("btn_alarm_cancel")));
                // After Cancel has stopped the sound, a second Cancel is expected to find nothing
                // to click.
                Assert.False(Click("btn_alarm_cancel"));
            }
        }

        /// <summary>
        /// IgnoringBatteryOptimizations and RingerMode are static and carry over between tests, so
        /// they are set before the phone starts. The phone then retrieves the reminder data once.
        /// </summary>
        static Phone Start(bool exempt = true)
        {
            Device.IgnoringBatteryOptimizations = exempt;
            Device.RingerMode = RingerMode.Normal;
            var phone = new Phone();
            phone.Do(() => Device.Permit("POST_NOTIFICATIONS", true));
            phone.Action("WebViewReady");
            phone.Action("TakeMyMeds_RetrieveData");
            return phone;
        }

        /// <summary>
        /// more is inserted just before the closing brace of the JSON, so it must start with a
        /// comma. The id argument is passed as the action's extra value and defaults to "1".
        /// </summary>
        static string Save(Phone phone, DateTime at, string more = "", string id = "1") =>
            phone.Action("TakeMyMeds_SaveNotification", "{\"label\":\"Morning\",\"time\":\"" + Time(at) + "\",\"state\":1" + more + "}", id);

        // An hour from now, 30 s into its minute: the alarm (seconds cleared, not milliseconds) is due by then.
        static DateTime HalfPast()
        {
            var at = DateTime.Now.AddHours(1);
            return at.AddSeconds(30 - at.Second);
        }

        /// <summary>
        /// The hour is written in 12-hour form with no leading zero and a fixed AM/PM suffix. For
        /// example, 00:05 gives "12:05AM" and 13:40 gives "1:40PM".
        /// </summary>
        static string Time(DateTime t) => (t.Hour % 12 == 0 ? 12 : t.Hour % 12) + t.ToString(":mm") + (t.Hour < 12 ? "AM" : "PM");

        static bool Click(string id) => Screen.Click(AppResources.IdOf(id));

        static string Minute(DateTime t) => t.ToString("yyyy-MM-dd HH:mm");

        /// <summary>
        /// Matching " #" + id, space included, keeps "#15" from counting as "#5". The result is
        /// null when no such alarm is set.
        /// </summary>
        static string Alarm(int id) => Device.Alarms().FirstOrDefault(a => a.EndsWith(" #" + id));
    }
}
