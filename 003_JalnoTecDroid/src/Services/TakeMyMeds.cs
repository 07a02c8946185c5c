/*
 * Keeps the medication reminders as one JSON array in a single shared-preference string, with
 * separate string flags for sound and privacy. Each enabled entry becomes an AlarmManager alarm
 * that starts TakeMyMedsService. The editing methods share one order of steps: cancel the alarms
 * for the stored list, change and save the list or a flag, then call
 * TakeMyMeds_UpdateAllNotifications to schedule every entry whose state is 1. Cancelling comes
 * first because alarms are found by the entry id used as the request code, so an entry removed
 * before cancelling would keep its alarm. Results go back to the page through
 * MainActivity.PostActionToWebView.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using AndroidX.Core.App;
using Android.Text;

using Android.OS;
using Android.Net;
using Android.Media;
using Android.Util;
using Java.Util;
using Java.Text;

using Android.Content.PM;
using JalnoTec.Droid.Settings;
using Org.Json;
using JalnoTec.Core.Models;
using JalnoTec.Core.Constants;
using JalnoTec.Droid.Utils;
using JalnoTec.Droid.Controls;
using Newtonsoft.Json;

namespace JalnoTec.Droid.Services
{
    public class TakeMyMeds
    {
        #region Constants

        public static String TAG = "TakeMyMeds";
        /// <summary>
        /// Preference keys for the list JSON, the sound flag and the privacy flag. Both flags are
        /// stored as strings and count as on only when they equal "true".
        /// </summary>
        public static readonly String SP_NOTIFICATION = "take_my_meds_notifications";
        public static readonly String SP_SOUND = "take_my_meds_notifications_sound";
        public static readonly String SP_PRIVACY_MODE = "take_my_meds_privacy_mode";

        /// <summary>
        /// These keys name the fields inside each stored JSON entry and also the extras on the
        /// alarm intent, which TakeMyMedsService reads back.
        /// </summary>
        public static readonly String ID = "id";
        public static readonly String LABEL = "label";
        public static readonly String TIME = "time";
        public static readonly String SOUND = "sound";
        public static readonly String STATE = "state";
        public static readonly String REPEAT = "repeat";
        public static readonly String WEEKDAY = "weekday";
        public static readonly String MONTH = "month";
        public static readonly String DAY = "day";
        public static readonly String ALERT_TYPE = "alertType";
        /// <summary>
        /// Comma-separated day list that is read only for repeat 5; DAY and N_DAYS_START_DATE are
        /// likewise read only by specific repeat modes.
        /// </summary>
        public static readonly String DAYS_OF_WEEK = "daysOfWeek";
        public static readonly String MEDS_LABELS = "medsWithLabels";
        public static readonly String PRIVACY = "privacy";
        public static readonly String N_DAYS_START_DATE = "nDaysStartDate";
        public static readonly String EDITABLE = "editable";

        /// <summary>
        /// Values of the alertType field: 0 posts a notification and 1 opens the full-screen alarm
        /// activity. A missing field is read here as -1.
        /// </summary>
        public static readonly int ALERT_TYPE_NOTIFICATION = 0;
        public static readonly int ALERT_TYPE_ALARM = 1;

        #endregion

        /// <summary>
        /// Save take-my-meds notification into shared preferences
        /// </summary>
        private static void SaveTakeMyMedsNotifications(Context context, JSONArray notifications)
        {
            // Overwrites the whole stored list; there is no per-entry write.
            Preferences.GetInstance(context).SaveStringPreference(SP_NOTIFICATION, notifications.ToString());
        }

        /// <summary>
        /// Load take-my-meds notification from shared preferences
        /// </summary>
        private static JSONArray LoadTakeMyMedsNotifications(Context context)
        {
            var notificationsString = Preferences.GetInstance(context).LoadStringPreference(SP_NOTIFICATION);
            // A null or empty preference, or text that fails to parse, yields an empty array, so
            // callers never receive null.
            if (notificationsString != null && notificationsString != "")
            {
                try
                {
                    return new JSONArray(notificationsString);
                }
                catch (JSONException e)
                {
                    e.PrintStackTrace();
                }
            }
            return new JSONArray();
        }

        /// <summary>
        /// Scans the list in order and returns the first entry with a matching id, or null if none
        /// matches. An entry with no id field reads as 0 through OptInt. The object comes from a
        /// fresh parse, so edits to it are not stored unless the caller saves it.
        /// </summary>
        public static JSONObject GetTakeMyMedsNotification(int id, MainActivity context)
        {
            var notifications = LoadTakeMyMedsNotifications(context);
            for (var i = 0; i < notifications.Length(); i++)
            {
                try
                {
                    var item = notifications.GetJSONObject(i);
                    if (id == item.OptInt(ID))
                    {
                        return item;
                    }
                }
                catch (JSONException e)
                {
                    e.PrintStackTrace();
                }
            }
            return null;
        }

        public static void PassTakeMyMedsNotifications(MainActivity context)
        {
            var notifications = new List<TakeMyMedItem>();

            try
            {
                var notificationsJsonArray = LoadTakeMyMedsNotifications(context);
                // An empty store is replaced with the defaults, which ResetToDefault also saves
                // together with both flags set to "true".
                if (notificationsJsonArray.Length() == 0)
                {
                    notificationsJsonArray = TakeMyMeds_ResetToDefault(context);
                }

                // The JSONArray is turned into text and deserialized into TakeMyMedItem objects.
                // On a JSONException the list stays empty, and it is still posted.
                notifications = JsonConvert.DeserializeObject<List<TakeMyMedItem>>(notificationsJsonArray.ToString());
            }
            catch (JSONException e)
            {
                e.PrintStackTrace();
            }

            int alert = TakeMyMeds_LoadAlert(context) ? 1 : 0;
            int isPrivacy = TakeMyMeds_LoadPrivacyMode(context) ? 1 : 0;

            // The page receives the two flags as 0 or 1, along with the full list.
            context.PostActionToWebView("TakeMyMeds_RetrieveData", new { alert, isPrivacy, notifications });
        }

        /// <summary>
        /// Alarms are cancelled while the old flag is still stored. They are then rebuilt from the
        /// list with the new flag.
        /// </summary>
        public static void TakeMyMeds_SavePrivacyMode(Context context, String status)
        {
            // cancel all take-my-meds alarm
            CancelAllAlarms(context, TakeMyMeds_LoadAlert(context), TakeMyMeds_LoadPrivacyMode(context));

            // save privacy mode
            Preferences.GetInstance(context).SaveStringPreference(SP_PRIVACY_MODE, status);

            // update & activate all take-my-meds alarms
            TakeMyMeds_UpdateAllNotifications(context);
        }

        /// <summary>
        /// Save new take-my-meds notification
        /// </summary>
        public static void TakeMyMeds_SaveNotification(MainActivity context, TakeMyMedItem currentNotification)
        {
            try
            {
                // cancel all take-my-meds alarm
                CancelAllAlarms(context, TakeMyMeds_LoadAlert(context), TakeMyMeds_LoadPrivacyMode(context));

                // Strips every "null" substring from the combined medication-labels string.
                currentNotification.medsWithLabels = currentNotification.medsWithLabels != null ? currentNotification.medsWithLabels.Replace("null", "") : null;

                if (currentNotification.medsWithLabels == "null")
                {
                    currentNotification.medsWithLabels = string.Empty;
                }

                // For repeat 2 and above, the page's day is copied into weekday.
                // UpdateAllNotifications reads weekday as the day of month for monthly and yearly
                // entries, and as the interval for every-n-days entries.
                if (currentNotification.repeat > 1 && currentNotification.day > 0)
                {
                    // Purpose Specific Days
                    currentNotification.weekday = currentNotification.day;
                }

                // save notification
                var notifications = JsonConvert.DeserializeObject<List<TakeMyMedItem>>(LoadTakeMyMedsNotifications(context).ToString());
                // Entries are matched by id; an item whose id is not in the list is treated as
                // new.
                var current = notifications.FirstOrDefault(x => x.id == currentNotification.id);

                // add new
                if (current == null)
                {
                    // A new id is one more than the highest id present, e.g. ids 1, 2 and 4 give
                    // 5. An empty list gives 1.
                    currentNotification.id = notifications.Count > 0 ? notifications.Max(x => x.id) + 1 : 1;
                    notifications.Add(currentNotification);
                }
                // update
                else
                {
                    // The stored entry keeps its id and takes every listed field from the incoming
                    // item.
                    current.label = currentNotification.label;
                    current.medsWithLabels = currentNotification.medsWithLabels;
                    current.day = currentNotification.day;
                    current.month = currentNotification.month;
                    current.nDaysStartDate = currentNotification.nDaysStartDate;
                    current.repeat = currentNotification.repeat;
                    current.state = currentNotification.state;
                    current.time = currentNotification.time;
                    current.weekday = currentNotification.weekday;
                    current.alertType = currentNotification.alertType;
                    current.daysOfWeek = currentNotification.daysOfWeek;
                }

                SaveTakeMyMedsNotifications(context, new JSONArray(JsonConvert.SerializeObject(notifications)));

                // When the full-screen permission has not been checked and the saved entry is an
                // enabled alarm-type entry, the reply to the page is left to
                // CheckFullScreenAlarmPermission instead of being posted here.
                if (!Global.AppStateSettings.CheckFullScreenAlarmPermission && currentNotification.state == 1 && currentNotification.alertType == ALERT_TYPE_ALARM)
                {
                    // create confirmation screen before open setting permission for full screen alarm from settings
                    context.batteryOptimizationService.CheckFullScreenAlarmPermission(currentNotification);
                }
                else
                {
                    context.PostActionToWebView("TakeMyMeds_SaveNotification", currentNotification);
                }
            }
            catch (JSONException e)
            {
                e.PrintStackTrace();
                // On a JSON failure the page receives an empty item.
                context.PostActionToWebView("TakeMyMeds_SaveNotification", new TakeMyMedItem());
            }

            // Runs on both the success and the failure path, so the alarms cancelled at the start
            // are always rebuilt.
            TakeMyMeds_UpdateAllNotifications(context);
        }

        /// <summary>
        /// Turns every alarm-type entry into a notification-type entry. Entries without an
        /// alertType read as -1 and are left unchanged.
        /// </summary>
        internal static void TakeMyMeds_ChangeFullScreenAlarmToNotification(MainActivity context)
        {
            try
            {
                // cancel all take-my-meds alarm
                CancelAllAlarms(context, TakeMyMeds_LoadAlert(context), TakeMyMeds_LoadPrivacyMode(context));

                var notifications = LoadTakeMyMedsNotifications(context);
                for (var i = 0; i < notifications.Length(); i++)
                {
                    var item = notifications.GetJSONObject(i);
                    if (item.OptInt(ALERT_TYPE, -1) == ALERT_TYPE_ALARM)
                    {
                        item.Put(ALERT_TYPE, ALERT_TYPE_NOTIFICATION);
                    }
                }
                SaveTakeMyMedsNotifications(context, notifications);

                // pass notifications to the web view
                PassTakeMyMedsNotifications(context);
            }
            catch (JSONException e)
            {
                e.PrintStackTrace();
            }

            TakeMyMeds_UpdateAllNotifications(context);
        }

        /// <summary>
        /// Delete a take-my-meds notification
        /// </summary>
        public static void TakeMyMeds_DeleteNotification(MainActivity context, int id)
        {
            try
            {
                // cancel all take-my-meds alarm
                CancelAllAlarms(context, TakeMyMeds_LoadAlert(context), TakeMyMeds_LoadPrivacyMode(context));
                // Cancelling happens before the removal so the deleted entry's alarm is still
                // found and cancelled.
                var notifications = LoadTakeMyMedsNotifications(context);
                var newNotifications = new JSONArray();
                
                for (var i = 0; i < notifications.Length(); i++)
                {
                    // An entry without an id makes GetInt throw. Nothing is saved in that case,
                    // and the page is told false.
                    if (notifications.GetJSONObject(i).GetInt(ID) != id)
                    {
                        newNotifications.Put(notifications.GetJSONObject(i));
                    }
                }

                SaveTakeMyMedsNotifications(context, newNotifications);

                context.PostActionToWebView("TakeMyMeds_DeleteNotification", true);
            }
            catch (JSONException e)
            {
                e.PrintStackTrace();
                context.PostActionToWebView("TakeMyMeds_DeleteNotification", false);
            }

            TakeMyMeds_UpdateAllNotifications(context);
        }

        /// <summary>
        /// Save the take-my-meds sound setting
        /// </summary>
        public static void TakeMyMeds_SaveAlert(Context context, String status)
        {
            // cancel all take-my-meds alarm
            CancelAllAlarms(context, TakeMyMeds_LoadAlert(context), TakeMyMeds_LoadPrivacyMode(context));

            // save notification
            Preferences.GetInstance(context).SaveStringPreference(SP_SOUND, status);

            // update & activate all take-my-meds alarms
            TakeMyMeds_UpdateAllNotifications(context);
        }

        /// <summary>
        /// Reset all take-my-meds notification to default
        /// </summary>
        public static JSONArray TakeMyMeds_ResetToDefault(MainActivity context)
        {
            // cancel all take-my-meds alarm
            CancelAllAlarms(context, TakeMyMeds_LoadAlert(context), TakeMyMeds_LoadPrivacyMode(context));

            // The four defaults are daily (repeat 0), disabled (state 0) and of notification type,
            // with fixed ids 1 to 4. No alarm is scheduled until the user enables one.
            var notifications = new JSONArray();

            try
            {
                // Breakfast
                var notification = new JSONObject();
                notification.Put(ID, 1);
                notification.Put(LABEL, "Breakfast");
                notification.Put(TIME, "7:00AM");
                notification.Put(REPEAT, 0);
                notification.Put(STATE, 0);
                notification.Put(WEEKDAY, 2);
                notification.Put(MONTH, 0);
                notification.Put(ALERT_TYPE, ALERT_TYPE_NOTIFICATION);
                notification.Put(EDITABLE, 0);
                notifications.Put(notification);

                // Lunch
                notification = new JSONObject();
                notification.Put(ID, 2);
                notification.Put(LABEL, "Lunch");
                notification.Put(TIME, "12:00PM");
                notification.Put(REPEAT, 0);
                notification.Put(STATE, 0);
                notification.Put(WEEKDAY, 2);
                notification.Put(MONTH, 0);
                notification.Put(ALERT_TYPE, ALERT_TYPE_NOTIFICATION);
                notification.Put(EDITABLE, 0);
                notifications.Put(notification);

                // Dinner
                notification = new JSONObject();
                notification.Put(ID, 3);
                notification.Put(LABEL, "Dinner");
                notification.Put(TIME, "7:00PM");
                notification.Put(REPEAT, 0);
                notification.Put(STATE, 0);
                notification.Put(WEEKDAY, 2);
                notification.Put(MONTH, 0);
                notification.Put(ALERT_TYPE, ALERT_TYPE_NOTIFICATION);
                notification.Put(EDITABLE, 0);
                notifications.Put(notification);

                // Bed Time
                notification = new JSONObject();
                notification.Put(ID, 4);
                notification.Put(LABEL, "Bed Time");
                notification.Put(TIME, "10:00PM");
                notification.Put(REPEAT, 0);
                notification.Put(STATE, 0);
                notification.Put(WEEKDAY, 2);
                notification.Put(MONTH, 0);
                notification.Put(ALERT_TYPE, ALERT_TYPE_NOTIFICATION);
                notification.Put(EDITABLE, 0);
                notifications.Put(notification);

                SaveTakeMyMedsNotifications(context, notifications);
                // Each of these calls cancels and reschedules all entries. Because every default
                // has state 0, nothing is scheduled.
                TakeMyMeds_SaveAlert(context, "true");
                TakeMyMeds_SavePrivacyMode(context, "true");
            }
            catch (JSONException e)
            {
                e.PrintStackTrace();
            }
            // If a put fails midway, whatever was built so far is returned; it has not been saved.
            return notifications;
        }

        /// <summary>
        /// Cancel all take-my-meds alarms
        /// </summary>
        private static void CancelAllAlarms(Context context, bool sound, bool privacy)
        {
            // The sound and privacy flags are passed through only because CreatePendingIntent
            // needs them to rebuild each pending intent.
            var notifications = LoadTakeMyMedsNotifications(context);
            for (var i = 0; i < notifications.Length(); i++)
            {
                try
                {
                    var notification = notifications.GetJSONObject(i);
                    CancelAlarm(context, notification, sound, privacy);
                }
                catch (JSONException e)
                {
                    e.PrintStackTrace();
                }
            }
        }

        /// <summary>
        /// Cancel the take-my-meds alarm
        /// </summary>
        private static void CancelAlarm(Context context, JSONObject alert, bool sound, bool privacy)
        {
            // Get alert info from JSON
            var id = alert.OptInt(ID);
            var label = alert.OptString(LABEL);
            var time = alert.OptString(TIME);
            var medsLabels = alert.OptString(MEDS_LABELS);
            var type = alert.OptInt(ALERT_TYPE, -1);

            // Cancel alarm
            var alarmPending = CreatePendingIntent(context, id, label, time, medsLabels, sound, type, privacy);
            // The cancel finds the alarm by the pending intent built from the same service class
            // and entry id.
            var alarm = (AlarmManager)context.GetSystemService(Context.AlarmService);
            alarm.Cancel(alarmPending);
        }

        public static void TakeMyMeds_UpdateAllNotifications(Context context)
        {
            // Rebuilds the alarm for every enabled entry from the stored list and the current
            // flags. After each firing, TakeMyMedsService calls this method again so the next
            // occurrence is set.
            Log.Info(TAG, "(Re)Initialising take-my-meds alarms and notifications");
            var alerts = LoadTakeMyMedsNotifications(context);

            var sound = TakeMyMeds_LoadAlert(context);
            var privacy = TakeMyMeds_LoadPrivacyMode(context);

            for (var i = 0; i < alerts.Length(); i++)
            {
                try
                {
                    var alert = alerts.GetJSONObject(i);

                    // Only entries with state 1 are scheduled. Others keep whatever cancellation
                    // happened before this call.
                    if (alert.OptInt(STATE) == 1)
                    {
                        int hour = 0;
                        int min = 0;

                        // Get alert info from JSON
                        var id = alert.OptInt(ID);
                        var label = alert.OptString(LABEL);
                        var time = alert.OptString(TIME);
                        var medsLabels = alert.OptString(MEDS_LABELS);
                        var type = alert.OptInt(ALERT_TYPE, -1);

                        var repeat = alert.OptInt(REPEAT);
                        var weekday = alert.OptInt(WEEKDAY);
                        // An entry with weekday 0 but a positive day falls back to day.
                        if(weekday == 0 && alert.OptInt(DAY) > 0)
						{
                            weekday = alert.OptInt(DAY);
						}
                        var month = alert.OptInt(MONTH);
                        // Splitting an empty string gives one empty entry.
                        string[] daysOfWeek = System.Text.RegularExpressions.Regex.Split(alert.OptString(DAYS_OF_WEEK), @",");

                        // do the setting up of the alarm
                        String[] timeParts = System.Text.RegularExpressions.Regex.Split(time, @":");

                        // Time is "h:mmAM" or "h:mmPM". For example, "7:00PM" splits into "7" and
                        // "00PM", giving hour 7, minute 0 and suffix "PM".
                        hour = int.Parse(timeParts[0]);
                        min = int.Parse(timeParts[1].Substring(0, 2));
                        String amPm = timeParts[1].Substring(2);
                        // Converts to 24-hour time: "7:00PM" becomes 19, "12:30AM" becomes 0, and
                        // "12:15PM" stays 12.
                        if (amPm.Equals("PM") && hour < 12) hour += 12;
                        else if (amPm.Equals("AM") && hour == 12) hour = 0;

                        // Create alarm
                        var alarmPending = CreatePendingIntent(context, id, label, time, medsLabels, sound, type, privacy);
                        // Starts from the current date and time, then replaces the hour, minute
                        // and second.
                        var calendar = Calendar.Instance;
                        calendar.Set(CalendarField.HourOfDay, hour);
                        calendar.Set(CalendarField.Minute, min);
                        calendar.Set(CalendarField.Second, 0);

                        // Weekly
                        if (repeat == 1)
                        {
                            // Stored weekdays are 0-based, while Calendar counts Sunday as 1. For
                            // example, a stored 2 becomes 3, which is Tuesday.
                            weekday++;
                            calendar.Set(CalendarField.DayOfWeek, weekday);
                        }

                        // Monthly
                        if (repeat == 2)
                        {
                            // Clamps the day to the month length, e.g. day 31 in a 30-day month
                            // becomes 30.
                            int daysInMonth = calendar.GetActualMaximum(CalendarField.DayOfMonth);
                            calendar.Set(CalendarField.DayOfMonth, weekday > daysInMonth ? daysInMonth : weekday);
                        }

                        // Yearly
                        if (repeat == 3)
                        {
                            calendar.Set(CalendarField.DayOfMonth, 1); // on the 31st, April would overflow into May
                            // Calendar months are 0-based, with January as 0.
                            calendar.Set(CalendarField.Month, month);
                            int daysInMonth = calendar.GetActualMaximum(CalendarField.DayOfMonth);
                            calendar.Set(CalendarField.DayOfMonth, weekday > daysInMonth ? daysInMonth : weekday);
                        }

                        // Every n days
                        if (repeat == 4)
                        {
                            // For this mode, weekday holds the interval n in days, counted from
                            // the stored start date.
                            Date date = null;

                            try
                            {
                                // The date goes through a "dd/MM/yyyy" string into a Java Date. A
                                // missing or unreadable date leaves it null.
                                var startDateText = Convert.ToDateTime(alert.OptString(N_DAYS_START_DATE)).ToString("dd/MM/yyyy");
                                DateFormat dateFormat = new SimpleDateFormat("dd/MM/yyyy");
                                date = dateFormat.Parse(startDateText);
                                
                            }
                            catch (Java.Text.ParseException e)
                            {
                                e.PrintStackTrace();
                            }
                            catch (FormatException e)
                            {
                                Log.Info(TAG, e.Message);
                            }

                            Calendar startCalendar = Calendar.Instance;
							// Without a readable start date, the start calendar stays at the
							// current moment.
							if (date!=null) {
                                startCalendar.Time = date;
                                startCalendar.Set(CalendarField.HourOfDay, hour);
                                startCalendar.Set(CalendarField.Minute, min);
                                startCalendar.Set(CalendarField.Second, 0);
                            }
            

                            // Elapsed time since start date in millis
                            var milliSeconds = Java.Lang.JavaSystem.CurrentTimeMillis() - startCalendar.TimeInMillis;

                            // Steps to the next multiple of n days after the start. For example,
                            // 10 elapsed days with n = 3 gives 10 / 3 = 3, so 12 days are added,
                            // which is 2 days from now. A start date in the future is used as it
                            // is.
                            if (milliSeconds >= 0)
                            {
                                // number of days between two dates
                                var daysBetween = Java.Util.Concurrent.TimeUnit.Milliseconds.ToDays(milliSeconds) / weekday;
                                startCalendar.Add(CalendarField.DayOfYear, (int)((daysBetween + 1) * weekday));
                            }

                            // This result is final; the past-time check below makes no change for
                            // repeat 4.
                            calendar = startCalendar;
                        }

                        if (repeat == 5)
                        {
                            var tempWeekDay = calendar.Get(CalendarField.DayOfWeek);
                            var currentWeekDay = Calendar.Instance.Get(CalendarField.DayOfWeek);
                            var currentHour = Calendar.Instance.Get(CalendarField.HourOfDay);
                            var currentMinute = Calendar.Instance.Get(CalendarField.Minute);

                            var isDateSet = false;

                            // First pass: picks the earliest selected day from today onward. Today
                            // counts only if the alarm time is still ahead, meaning a later hour,
                            // or the same hour with a later minute.
                            for (var j = 1; j <= 7; j++)
                            {
                                if (GetIsRepeatingDayOfWeek(daysOfWeek, j)
                                    && j >= currentWeekDay
                                    && (j != currentWeekDay || hour >= currentHour)
                                    && ((j != currentWeekDay || hour != currentHour) || min > currentMinute))
                                {
                                    calendar.Set(CalendarField.DayOfWeek, j);
                                    isDateSet = true;
                                    break;
                                }
                            }

                            // Second pass: if no later day matched, takes the earliest selected
                            // day up to today and moves it one week ahead.
                            if (!isDateSet)
                            {
                                for (var j = 1; j <= 7; j++)
                                {
                                    if (GetIsRepeatingDayOfWeek(daysOfWeek, j)
                                        && j <= currentWeekDay)
                                    {
                                        calendar.Set(CalendarField.DayOfWeek, j);
                                        calendar.Add(CalendarField.WeekOfYear, 1);
                                        isDateSet = true;
                                        break;
                                    }
                                }
                            }
                        }

                        // Add 1 occurrence if alarm datetime <  current datetime
                        Log.Info(TAG, $"{calendar.TimeInMillis} : {Calendar.Instance.TimeInMillis}");
                        // A time already past is rolled forward by one period of its repeat mode.
                        if (calendar.TimeInMillis < Calendar.Instance.TimeInMillis)
                        {
                            if (repeat == 0) calendar.Add(CalendarField.DayOfYear, 1);
                            else if (repeat == 1) calendar.Add(CalendarField.WeekOfYear, 1);
                            else if (repeat == 2)
                            {
                                // After the month is added, the day is clamped again. For example,
                                // a day-31 entry on February 28 moves to March 28 and is then set
                                // to March 31.
                                calendar.Add(CalendarField.Month, 1);
                                int daysInMonth = calendar.GetActualMaximum(CalendarField.DayOfMonth);
                                calendar.Set(CalendarField.DayOfMonth, weekday > daysInMonth ? daysInMonth : weekday);
                            }
                            else if (repeat == 3) calendar.Add(CalendarField.Year, 1);
                            else if (repeat == 4)
                            {
                                // Do nothing.
                                // Never add before because we already calculated day to fire
                            }
                            else if (repeat == 5)
                            {
                                calendar.Add(CalendarField.WeekOfYear, 1);
                            }
                        }

                        Log.Info("updateAlarm", label);
                        var alarm = (AlarmManager)context.GetSystemService(Context.AlarmService);
                        // A daily inexact repeating alarm is registered first. Then a one-shot
                        // exact alarm is set for the same pending intent, chosen by SDK level:
                        // allow-while-idle from API 23, exact from API 19, and a plain set below
                        // that.
                        alarm.SetInexactRepeating(AlarmType.RtcWakeup, calendar.TimeInMillis, AlarmManager.IntervalDay, alarmPending);

                        if ((int)Build.VERSION.SdkInt >= 23)
                        {
                            alarm.SetExactAndAllowWhileIdle(AlarmType.RtcWakeup, calendar.TimeInMillis, alarmPending);
                        }
                        else if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
                        {
                            alarm.SetExact(AlarmType.RtcWakeup, calendar.TimeInMillis, alarmPending);
                        }
                        else
                        {
                            alarm.Set(AlarmType.RtcWakeup, calendar.TimeInMillis, alarmPending);
                        }
                    }
                }
                catch (JSONException e)
                {
                    e.PrintStackTrace();
                }
            }
        }

        /// <summary>
        /// Return true when user choose any sound, else return false
        /// </summary>
        public static bool TakeMyMeds_LoadAlert(Context context)
        {
            var sound = Preferences.GetInstance(context).LoadStringPreference(SP_SOUND);
            // Returns true only when the stored text is exactly "true".
            return sound.Equals("true");
        }

        public static bool TakeMyMeds_LoadPrivacyMode(Context context)
        {
            var privacyMode = Preferences.GetInstance(context).LoadStringPreference(SP_PRIVACY_MODE);
            return privacyMode.Equals("true");
        }

        /// <summary>
        /// Create pending intent
        /// </summary>
        private static PendingIntent CreatePendingIntent(Context context, int id, string label, string time, string medsLabels, bool sound, int type, bool privacy)
        {
            // The entry id is the request code, so each entry owns one pending intent.
            // UpdateCurrent refreshes the extras when an existing one is rebuilt, and the flags
            // travel as 1 or 0.
            var alarmIntent = new Intent(context, typeof(TakeMyMedsService));
            alarmIntent.PutExtra(ID, id);
            alarmIntent.PutExtra(LABEL, label);
            alarmIntent.PutExtra(TIME, time);
            alarmIntent.PutExtra(MEDS_LABELS, medsLabels);
            alarmIntent.PutExtra(SOUND, sound ? 1 : 0);
            alarmIntent.PutExtra(PRIVACY, privacy ? 1 : 0);
            // A type of -1 means the entry had no alertType, so that extra is left off the intent.
            if (type >= 0)
            {
                alarmIntent.PutExtra(ALERT_TYPE, type);
            }
            return PendingIntent.GetService(context, id, alarmIntent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);
        }

        /// <summary>
        /// Reads the first character of each entry as a 0-based day and compares it with a Calendar
        /// day from 1 to 7. For example, entries "0" and "3" match 1 (Sunday) and 4 (Wednesday).
        /// </summary>
        private static bool GetIsRepeatingDayOfWeek(string[] daysOfWeek, int day)
        {
            foreach (var dayOfWeek in daysOfWeek)
            {
                if (int.Parse(dayOfWeek.Substring(0, 1)) + 1 == day)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Cancels every alarm, sets every enabled entry to state 0, saves the list and posts it to
        /// the page. No rescheduling follows, because nothing is left enabled.
        /// </summary>
        public static void TakeMyMeds_DisableAllNotifications(MainActivity context)
        {
            Log.Info(TAG, $"Disable all take-my-meds alarms and notifications");
            CancelAllAlarms(context, TakeMyMeds_LoadAlert(context), TakeMyMeds_LoadPrivacyMode(context));

            var alerts = LoadTakeMyMedsNotifications(context);

            for (var i = 0; i < alerts.Length(); i++)
            {
                try
                {
                    var alert = alerts.GetJSONObject(i);

                    if (alert.OptInt(STATE) == 1)
                    {
                        alert.Put(STATE, 0);
                    }
                }
                catch (JSONException e)
                {
                    e.PrintStackTrace();
                }
            }

            SaveTakeMyMedsNotifications(context, alerts);
            PassTakeMyMedsNotifications(context);
        }

        public static void TakeMyMeds_ReloadPage(MainActivity context)
        {
            // Only obtains the web view instance and discards it; TakeMyMeds_ReloadPageWithPopup
            // does the same.
            var _ = CustomWebView.GetInstance(context);
        }

        public static void TakeMyMeds_ReloadPageWithPopup(MainActivity context)
        {
            var _ = CustomWebView.GetInstance(context);
        }

        /// <summary>
        /// Returns true as soon as one entry has state 1. Unreadable entries are skipped.
        /// </summary>
        public static bool HasAlarmEnabled(MainActivity context)
        {
            var alerts = LoadTakeMyMedsNotifications(context);
            for (var i = 0; i < alerts.Length(); i++)
            {
                try
                {
                    if (alerts.GetJSONObject(i).OptInt(STATE) == 1)
                    {
                        return true;
                    }
                }
                catch (JSONException e)
                {
                    e.PrintStackTrace();
                }
            }
            return false;
        }

        public static void AddIdToTakeMyMedOfLegacyVersion5(MainActivity context)
        {
            var alerts = LoadTakeMyMedsNotifications(context);

            for (var i = 0; i < alerts.Length(); i++)
            {
                try
                {
                    // Assigns 1-based ids by list position, replacing any existing ids. The list
                    // is written back after each entry.
                    alerts.GetJSONObject(i).Put(ID, i + 1);
                }
                catch (JSONException e)
                {
                    e.PrintStackTrace();
                }
                SaveTakeMyMedsNotifications(context, alerts);
            }
        }
    }
}
