// The sleep diary job: its alarms and responses kept for the page, an alarm firing, the tap.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Host;
using Xunit;

namespace JalnoTec.Tests
{
    public class SleepDiaryTests : IDisposable
    {
        // The battery setting outlives a phone in the stand-in: back to the default for other tests.
        public void Dispose() => Device.IgnoringBatteryOptimizations = false;

        static string Day(DateTime d) => d.ToString("yyyy-MM-dd");

        // An alarm of diary 7 at the time of day of `at`, from startDays to endDays from today.
        static string Alarm(string responseId, DateTime at, int startDays = -3, int endDays = 10, string more = "") =>
            $"{{\"responseId\":\"{responseId}\",\"diaryId\":7,\"questionnaireName\":\"Sleep diary\",\"questionSetId\":3,\"title\":\"Morning {responseId}\","
            + $"\"startDate\":\"{Day(DateTime.Today.AddDays(startDays))}\",\"endDate\":\"{Day(DateTime.Today.AddDays(endDays))}\","
            + $"\"time\":\"{at.ToString("h:mmtt", CultureInfo.InvariantCulture)}\",\"sound\":1,\"state\":1{more}}}";

        static string AlarmSet(DateTime at, int id) => $"Alarm set: {at:yyyy-MM-dd HH:mm} service SleepDiaryAlarmService #{id}";

        // Two hours from now to the minute: its first future day is that of now + 2 h.
        static DateTime Soon()
        {
            var at = DateTime.Now.AddHours(2);
            return at.AddSeconds(-at.Second).AddMilliseconds(-at.Millisecond);
        }

        static Phone Ready()
        {
            var phone = new Phone();
            phone.Do(() => Device.Permit("POST_NOTIFICATIONS", true));
            phone.Action("WebViewReady");
            phone.Action("NotificationReady", "true");
            Device.IgnoringBatteryOptimizations = true;
            return phone;
        }

        static string Fire(Phone phone, DateTime at, out int notification)
        {
            var shown = phone.Do(() => Device.FireDueAlarms(at));
            notification = int.Parse(Regex.Match(shown, @"Notification (-?\d+): ").Groups[1].Value);
            return shown;
        }

        [Fact]
        public void Saved_alarm_fires_its_notification_and_the_tap_opens_the_diary()
        {
            using (var phone = Ready())
            {
                var at = Soon();
                var shown = phone.Action("saveSleepDiaryNotification", "[" + Alarm("R1", at) + "]");
                Assert.Contains(AlarmSet(at, 1), shown);
                Assert.Contains("\"callback\":\"saveSleepDiaryNotification\",\"data\":true", shown);

                shown = Fire(phone, at, out var notification);
                Assert.Contains(": Morning R1 | Sleep diary (sound ", shown);
                Assert.Contains(AlarmSet(DateTime.Today.AddDays(1) + at.TimeOfDay, 1), shown);

                shown = phone.Do(() => Device.TapNotification(notification));
                Assert.Contains("MainActivity {set_tab=SLEEPDIARY, response_id=R1, sleepDiaryAlarm={\"responseId\":\"R1\"", shown);
                Assert.Contains($"\"kind\":\"SleepDiary\",\"value\":{{\"messageId\":\"R1\",\"title\":\"Morning R1\",\"date\":\"{Day(DateTime.Today)}\"}}", shown);
            }
        }

        // New alarms get count + 1; a known responseId (any case) is replaced in place, keeping its id;
        // a deleted one is cancelled and the rest renumbered.
        [Fact]
        public void Alarms_are_kept_by_response_id()
        {
            using (var phone = Ready())
            {
                var at = Soon();
                phone.Action("saveSleepDiaryNotification", "[" + Alarm("R1", at) + "," + Alarm("R2", at.AddMinutes(1)) + "]");
                phone.Action("saveSleepDiaryNotification", "[" + Alarm("r1", at.AddMinutes(2), more: ",\"id\":1") + "," + Alarm("R3", at.AddMinutes(3)) + "]");
                var all = phone.Action("getAllSleepDiaryNotifications");
                Assert.Matches("\"responseId\":\"r1\".*\"id\":1}.*\"responseId\":\"R2\".*\"id\":2}.*\"responseId\":\"R3\".*\"id\":3}", all);
                Assert.Equal(new[] { AlarmSet(at.AddMinutes(1), 2), AlarmSet(at.AddMinutes(2), 1), AlarmSet(at.AddMinutes(3), 3) }
                    .Select(a => a.Substring(11)), Device.Alarms());
                phone.Action("saveSleepDiaryNotification", "[" + Alarm("R2", at.AddMinutes(4)) + "]");
                Assert.Contains(AlarmSet(at.AddMinutes(4), 2).Substring(11), Device.Alarms());

                var shown = phone.Action("deleteSleepDiaryNotification", "R1");
                Assert.Contains("Alarm cancelled: service SleepDiaryAlarmService #1", shown);
                Assert.Matches("\"responseId\":\"R2\".*\"id\":1}.*\"responseId\":\"R3\".*\"id\":2}]", phone.Action("getAllSleepDiaryNotifications"));
                Assert.Contains("\"callback\":\"getSleepDiaryNotificationByResponseId\",\"data\":{\"responseId\":\"R3\"", phone.Action("getSleepDiaryNotificationByResponseId", "r3"));

                phone.Action("SleepDiary_DefaultData");
                Assert.Empty(Device.Alarms());
                Assert.DoesNotContain("\"state\":1", phone.Action("getAllSleepDiaryNotifications"));
            }
        }

        // Not exempt from battery optimisation: the page gets true at once, the alarm is saved when the
        // prompt is accepted, and stored off when refused.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Saving_asks_for_the_battery_exemption(bool accept)
        {
            using (var phone = Ready())
            {
                Device.IgnoringBatteryOptimizations = false;
                var at = Soon();
                var shown = phone.Action("saveSleepDiaryNotification", "[" + Alarm("R1", at) + "]");
                Assert.Contains("REQUEST_IGNORE_BATTERY_OPTIMIZATIONS", shown);
                Assert.Contains("\"data\":true", shown);
                Assert.Empty(Device.Alarms());

                shown = phone.Do(() => Device.Result(JalnoTec.Core.Constants.Global.IGNORE_BATTERY_OPTIMIZATION_CODE, accept));
                Assert.Equal(accept ? 1 : 0, Device.Alarms().Count);
                Assert.Equal(!accept, shown.Contains("Toast: All alarms are disabled"));
                Assert.Contains(accept ? "\"state\":1" : "\"state\":0", phone.Action("getAllSleepDiaryNotifications"));
            }
        }

        // After firing, the alarm moves to tomorrow; from its end date on it is deleted, and the tap
        // still tells the page (from the alarm the notification carries), also when the tap starts the app.
        [Theory]
        [InlineData(10)]
        [InlineData(0)]
        public void Fired_alarm_moves_to_tomorrow_until_its_end_date(int endDays)
        {
            using (var phone = Ready())
            {
                var at = Soon();
                phone.Action("saveSleepDiaryNotification", "[" + Alarm("R1", at, endDays: endDays) + "]");
                Fire(phone, at, out var notification);
                var all = phone.Action("getAllSleepDiaryNotifications");
                if (endDays > 0)
                {
                    Assert.Contains($"\"startDate\":\"{Day(DateTime.Today.AddDays(1))}\"", all);
                    Assert.Single(Device.Alarms());
                }
                else
                {
                    Assert.Contains("\"data\":[]", all);
                    Assert.Empty(Device.Alarms());
                }

                phone.Action("UpdateScreen", "/home");
                phone.Do(Device.Back);
                phone.Do(() => Device.PressDialogButton("Yes"));
                var shown = phone.Do(() => Device.TapNotification(notification));
                Assert.Contains("\"kind\":\"SleepDiary\",\"value\":{\"messageId\":\"R1\",\"title\":\"Morning R1\"", shown);
                shown = phone.Action("TakeMyMeds_RetrieveData_And_CheckBatteryOptimization");
                Assert.Contains("\"callback\":\"TakeMyMeds_RetrieveData_And_CheckBatteryOptimization\",\"data\":\"{\\\"responseId\\\":\\\"R1\\\"", shown);
            }
        }

        // Responses are kept by diaryId (replaced in place); by responseId the page gets the response of
        // that alarm's diary.
        [Fact]
        public void Responses_are_kept_by_diary_id()
        {
            using (var phone = Ready())
            {
                phone.Action("saveSleepDiaryNotification", "[" + Alarm("R1", Soon()) + "]");
                phone.Action("saveSleepDiaryResponse", "{\"diaryId\":7,\"answers\":[1]}");
                phone.Action("saveSleepDiaryResponse", "{\"diaryId\":9,\"answers\":[2]}");
                phone.Action("saveSleepDiaryResponse", "{\"diaryId\":7,\"answers\":[3]}");
                Assert.Contains("\"data\":[{\"diaryId\":7,\"answers\":[3]},{\"diaryId\":9,\"answers\":[2]}]", phone.Action("getAllSleepDiaryResponses"));
                Assert.Contains("\"data\":{\"diaryId\":7,\"answers\":[3]}", phone.Action("getSleepDiaryResponseByResponseId", "R1"));
                Assert.Contains("\"data\":{}", phone.Action("getSleepDiaryResponseByResponseId", "R9"));

                phone.Action("deleteSleepDiaryResponse", "9");
                Assert.Contains("\"data\":[{\"diaryId\":7,\"answers\":[3]}]", phone.Action("getAllSleepDiaryResponses"));
            }
        }
    }
}
