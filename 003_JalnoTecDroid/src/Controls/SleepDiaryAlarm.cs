/*
 * Keeps sleep diary reminders as a JSON array in one string preference and mirrors the active ones
 * into AlarmManager alarms that start SleepDiaryAlarmService. Each stored alarm's ID is used as
 * its PendingIntent request code. Every change therefore first cancels all scheduled alarms under
 * the stored IDs, then edits and saves the list, and finally UpdateAllSleepDiaryNotifications
 * schedules each alarm whose state is 1 again. Scheduling moves start dates forward, so the stored
 * start date follows the next firing day.
 */
using System;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.OS;
using JalnoTec.Droid.Services;
using JalnoTec.Droid.Settings;
using Org.Json;
using AndroidX.AppCompat.App;
using Java.Lang;
using Java.Text;
using Java.Util;

namespace JalnoTec.Droid.Controls
{
    public class SleepDiaryAlarm
    {

        private static string TAG = "SleepDiaryAlarm";

        /// <summary>
        /// Preference key under which the whole alarm list is stored as one JSON array string.
        /// </summary>
        private static readonly string SLEEPDIARYNOTIFICATIONS = "sleep_diary_notifications";

        /// <summary>
        /// These constants serve both as keys inside each stored alarm object and as extra names on
        /// the intent handed to SleepDiaryAlarmService.
        /// </summary>
        public static readonly string ID = "id";

        public static readonly string RESPONSEID = "responseId";

        public static readonly string DIARYID = "diaryId";

        public static readonly string DIARYNAME = "questionnaireName";

        public static readonly string QUESTIONSETID = "questionSetId";

        public static readonly string QUESTIONSETNAME = "title";

        /// <summary>
        /// Dates are stored as yyyy-MM-dd text and parsed as local midnight.
        /// </summary>
        public static readonly string ALARMSTARTDATE = "startDate";

        public static readonly string ALARMENDDATE = "endDate";

        /// <summary>
        /// Time text holds the hours, a colon, two minute digits and an AM or PM suffix, for
        /// example 7:30PM.
        /// </summary>
        public static readonly string TIME = "time";

        public static readonly string SOUND = "sound";

        /// <summary>
        /// A state of 1 means UpdateAllSleepDiaryNotifications schedules the alarm; 0 leaves it
        /// stored but idle.
        /// </summary>
        public static readonly string STATE = "state";

        public static readonly string SLEEPDIARYALARM = "sleepDiaryAlarm";

        public static void SaveSleepDiaryNotification(Context context, string alarmJson)
        {
            try
            {
                // Everything scheduled is cancelled first, so an alarm whose new state is 0 does
                // not keep firing; the closing update then schedules only those still at state 1.
                CancelAllAlarms(context);
                JSONArray savedAlarms = LoadAllSleepDiaryNotifications(context);
                JSONArray alarms = new JSONArray(alarmJson);
                for (int i = 0; i < alarms.Length(); i++)
                {
                    JSONObject alarm = alarms.GetJSONObject(i);
                    // Alarms are matched by responseId. A new alarm gets the ID count + 1, so with
                    // three saved alarms it gets 4. A known alarm is replaced at its position and
                    // keeps its ID.
                    int index = GetSleepDiaryNotificationIndex(context, alarm.OptString(RESPONSEID, ""));
                    if (index == -1)
                    {
                        alarm.Put(ID, savedAlarms.Length() + 1);
                        savedAlarms.Put(alarm);
                    }
                    else
                    {
                        alarm.Put(ID, savedAlarms.GetJSONObject(index).OptInt(ID));
                        savedAlarms.Put(index, alarm);
                    }
                }
                SaveAllSleepDiaryNotifications(context, savedAlarms);
            }
            catch (JSONException e)
            {
                e.PrintStackTrace();
            }
            // Runs even when parsing failed, so the alarms cancelled above are scheduled again
            // from the unchanged stored list.
            UpdateAllSleepDiaryNotifications(context);
        }

        public static void DeleteSleepDiaryNotificationByResponseId(Context context, string responseId)
        {
            try
            {
                // Cancels while the old IDs are still stored. After renumbering, the highest old
                // ID is left with no alarm to carry it. For example, with IDs 1, 2 and 3, deleting
                // ID 2 turns 3 into 2, and ID 3's PendingIntent could no longer be found from the
                // saved list.
                CancelAllAlarms(context);
                JSONArray savedAlarms = LoadAllSleepDiaryNotifications(context);
                JSONArray newAlarms = new JSONArray();
                for (int i = 0; i < savedAlarms.Length(); i++)
                {
                    JSONObject alarm = savedAlarms.GetJSONObject(i);
                    // Keeps every alarm whose responseId differs from the given value, ignoring case.
                    // Survivors are renumbered 1..n so each ID stays equal to position + 1.
                    if (!responseId.Equals(alarm.OptString(RESPONSEID, ""), StringComparison.OrdinalIgnoreCase))
                    {
                        alarm.Put(ID, newAlarms.Length() + 1);
                        newAlarms.Put(alarm);
                    }
                }
                SaveAllSleepDiaryNotifications(context, newAlarms);
            }
            catch (JSONException e)
            {
                e.PrintStackTrace();
            }
            // Also runs after a JSON failure, restoring the alarms cancelled above.
            UpdateAllSleepDiaryNotifications(context);
        }

        /// <summary>
        /// Given an alarm's responseId, deletes the alarm once its end date has begun, or moves its
        /// start date past now and reschedules it.
        /// </summary>
        public static void SetNextSleepDiaryNotification(Context context, string responseId)
        {
            try
            {
                int index = GetSleepDiaryNotificationIndex(context, responseId);
                if (index != -1)
                {
                    JSONArray savedAlarms = LoadAllSleepDiaryNotifications(context);
                    JSONObject alarm = savedAlarms.GetJSONObject(index);

                    SimpleDateFormat formatter = new SimpleDateFormat("yyyy-MM-dd");
                    Date endDate = formatter.Parse(alarm.OptString(ALARMENDDATE));
                    // The end date parses to local midnight, so the alarm is deleted from the
                    // first moment of its end day onward.
                    if (Calendar.Instance.Time.CompareTo(endDate) >= 0)
                    {
                        DeleteSleepDiaryNotificationByResponseId(context, alarm.OptString(RESPONSEID, ""));

                    }
                    else
                    {
                        Date startDate = formatter.Parse(alarm.OptString(ALARMSTARTDATE));
                        Calendar cal = Calendar.Instance;
                        cal.Time = startDate;
                        // Start dates are midnights, so a past start date advances to tomorrow:
                        // with a start three days ago, today's midnight is still before now, and
                        // the loop stops at tomorrow. This skips the rest of today, because the
                        // later update only advances a date whose alarm time has already passed. A
                        // future start date is kept as it is.
                        while (cal.TimeInMillis < Calendar.Instance.TimeInMillis)
                        {
                            cal.Add(CalendarField.DayOfMonth, 1);
                        }

                        alarm.Put(ALARMSTARTDATE, formatter.Format(cal.Time));
                        // No cancel is needed here: the ID is unchanged, and scheduling again with
                        // the same request code replaces the pending alarm.
                        SaveAllSleepDiaryNotifications(context, savedAlarms);
                        UpdateAllSleepDiaryNotifications(context);

                    }
                }
            }
            catch (JSONException e)
            {
                e.PrintStackTrace();
            }
            catch (ParseException e)
            {
                e.PrintStackTrace();
            }
        }


        /// <summary>
        /// Schedules one exact wake-up alarm for every stored alarm with state 1; alarms with other
        /// states are skipped but not cancelled here.
        /// </summary>
        public static void UpdateAllSleepDiaryNotifications(Context context)
        {

            Android.Util.Log.Info(TAG, "(Re)Initialising sleep diary alarms");
            
            JSONArray alarms = LoadAllSleepDiaryNotifications(context);
            for (int i = 0; i < alarms.Length(); i++)
            {
                try
                {
                    JSONObject alarm = alarms.GetJSONObject(i);
                    if (alarm.OptInt(STATE) == 1)
                    {
                        // Parses the 12-hour time: 7:30PM splits into 7 and 30PM, giving hour 7,
                        // minutes 30 and suffix PM, so the hour becomes 19. 12:15AM gives hour 0.
                        // Hours below 12 with AM, and 12 with PM, stay as they are.
                        string[] array = Regex.Split(alarm.OptString(TIME, ":"), ":");
                        int hour = Integer.ParseInt(array[0]);
                        int minutes = Integer.ParseInt(array[1].Substring(0, 2));
                        string ampm = array[1].Substring(2, 2);
                        if (ampm.Equals("PM", StringComparison.OrdinalIgnoreCase) && hour < 12)
                        {
                            hour += 12;
                        }
                        else if (ampm.Equals("AM", StringComparison.OrdinalIgnoreCase) && hour == 12)
                        {
                            hour = 0;
                        }
                        PendingIntent pendingIntent = CreatePendingIntent(context, alarm);
                        SimpleDateFormat formatter = new SimpleDateFormat("yyyy-MM-dd");
                        Date startDate = formatter.Parse(alarm.OptString(ALARMSTARTDATE));
                        Calendar cal = Calendar.Instance;
                        cal.Time = startDate;
                        // Combines the stored start date with the alarm time; seconds are zeroed,
                        // and the milliseconds are already zero from the parsed midnight.
                        cal.Set(CalendarField.HourOfDay, hour);
                        cal.Set(CalendarField.Minute, minutes);
                        cal.Set(CalendarField.Second, 0);

                        Android.Util.Log.Info(TAG, cal.TimeInMillis + " : " + Calendar.Instance.TimeInMillis);

                        // Moves forward one day at a time until the moment is no longer in the
                        // past, so a start date weeks old yields the next occurrence, today or
                        // tomorrow.
                        while (cal.TimeInMillis < Calendar.Instance.TimeInMillis)
                        {
                            cal.Add(CalendarField.DayOfMonth, 1);
                        }
                        // Writes the chosen day back at index i, in a freshly loaded list, so the
                        // stored start date names the day that was scheduled.
                        UpdateStartDate(context, i, formatter.Format(cal.Time));

                        Android.Util.Log.Info("updateAlarm", alarm.OptString(DIARYNAME, ""));

                        AlarmManager alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);
                        // API 23 and later use SetExactAndAllowWhileIdle so the alarm fires during
                        // Doze; API 19 to 22 need SetExact for exact timing; on older versions,
                        // Set is already exact.
                        if ((int)Build.VERSION.SdkInt >= 23)
                        {
                            alarmManager.SetExactAndAllowWhileIdle(AlarmType.RtcWakeup, cal.TimeInMillis, pendingIntent);
                        }
                        else if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat) {
                            alarmManager.SetExact(AlarmType.RtcWakeup, cal.TimeInMillis, pendingIntent);
                        }
                        else {
                            alarmManager.Set(AlarmType.RtcWakeup, cal.TimeInMillis, pendingIntent);
                        }
                    }
                }
                catch (JSONException e)
                {
                    e.PrintStackTrace();
                }
                catch (ParseException e)
                {
                    e.PrintStackTrace();
                }
            }
        }

        /// <summary>
        /// Returns the position of the first alarm whose responseId matches, ignoring case, or -1;
        /// alarms without the key compare as an empty string.
        /// </summary>
        public static int GetSleepDiaryNotificationIndex(Context context, string responseId)
        {
            JSONArray savedAlarms = LoadAllSleepDiaryNotifications(context);
            for (int i = 0; i < savedAlarms.Length(); i++)
            {
                try
                {
                    JSONObject savedAlarm = savedAlarms.GetJSONObject(i);
                    if (responseId.Equals(savedAlarm.OptString(RESPONSEID), StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                }
                catch (JSONException e)
                {
                    e.PrintStackTrace();
                }
            }
            return -1;
        }

        /// <summary>
        /// Uses the same search as GetSleepDiaryNotificationIndex but returns the alarm object, or
        /// null when none matches.
        /// </summary>
        public static JSONObject GetSleepDiaryNotification(Context context, string responseId)
        {
            JSONArray savedAlarms = LoadAllSleepDiaryNotifications(context);
            for (int i = 0; i < savedAlarms.Length(); i++)
            {
                try
                {
                    JSONObject savedAlarm = savedAlarms.GetJSONObject(i);
                    if (responseId.Equals(savedAlarm.OptString(RESPONSEID), StringComparison.OrdinalIgnoreCase))
                    {
                        return savedAlarm;
                    }
                }
                catch (JSONException e)
                {
                    e.PrintStackTrace();
                }
            }
            return null;
        }

        public static void DeleteAllSleepDiaryNotifications(Context context)
        {
            // Cancels before deleting, since cancelling needs the stored IDs.
            CancelAllAlarms(context);
            Preferences.GetInstance(context).DeleteStringPreference(SLEEPDIARYNOTIFICATIONS);
        }



        private static void SaveAllSleepDiaryNotifications(Context context, JSONArray alarms)
        {
            Preferences.GetInstance(context).SaveStringPreference(SLEEPDIARYNOTIFICATIONS, alarms.ToString());
        }

        /// <summary>
        /// Returns an empty array when the preference is missing, empty or not valid JSON, so
        /// callers never get null.
        /// </summary>
        public static JSONArray LoadAllSleepDiaryNotifications(Context context)
        {
            string alarmJson = Preferences.GetInstance(context).LoadStringPreference(SLEEPDIARYNOTIFICATIONS);
            if (alarmJson != null && !alarmJson.Equals(""))
            {
                try
                {
                    return new JSONArray(alarmJson);
                }
                catch (JSONException e)
                {
                    e.PrintStackTrace();
                }
            }
            return new JSONArray();
        }



        /// <summary>
        /// Cancels every scheduled alarm and sets state 0 on all stored alarms, keeping them in the
        /// list.
        /// </summary>
        public static void DisableAllSleepDiaryNotifications(MainActivity context)
        {
            Android.Util.Log.Info(TAG, "Disable all sleep diary notifications");
            CancelAllAlarms(context);

            JSONArray alarms = LoadAllSleepDiaryNotifications(context);

            for (int i = 0; i < alarms.Length(); i++)
            {
                try
                {
                    alarms.GetJSONObject(i).Put(STATE, 0);
                }
                catch (JSONException e)
                {
                    e.PrintStackTrace();
                }
            }
            SaveAllSleepDiaryNotifications(context, alarms);
        }

        /// <summary>
        /// Works on a freshly loaded list and saves it at once; any copy the caller loaded earlier
        /// is not updated.
        /// </summary>
        private static void UpdateStartDate(Context context, int index, string startDate)
        {
            try
            {
                JSONArray alarms = LoadAllSleepDiaryNotifications(context);
                alarms.GetJSONObject(index).Put(ALARMSTARTDATE, startDate);
                SaveAllSleepDiaryNotifications(context, alarms);
            }
            catch (JSONException e)
            {
                e.PrintStackTrace();
            }
        }



        /// <summary>
        /// Saving first schedules the active alarms, and the disable that follows cancels them
        /// again; the result is the merged list stored with every alarm at state 0.
        /// </summary>
        public static void DisableAllSleepDiaryNotificationsWithPageReload(MainActivity context, string alarmJson)
        {
            SaveSleepDiaryNotification(context, alarmJson);
            DisableAllSleepDiaryNotifications(context);
        }
        /// <summary>
        /// Returns true as soon as any stored alarm has state 1; an empty list gives false.
        /// </summary>
        public static bool HasAlarmEnabled(MainActivity context)
        {
            JSONArray alarms = LoadAllSleepDiaryNotifications(context);
            for (int i = 0; i < alarms.Length(); i++)
            {
                try
                {
                    if (alarms.GetJSONObject(i).OptInt(STATE) == 1)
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

           

        private static void CancelAllAlarms(Context context)
        {
            JSONArray alarms = LoadAllSleepDiaryNotifications(context);
            for (int i = 0; i < alarms.Length(); i++)
            {
                try
                {
                    JSONObject alert = alarms.GetJSONObject(i);
                    CancelAlarm(context, alert);
                }
                catch (JSONException e)
                {
                    e.PrintStackTrace();
                }
            }
        }
        /// <summary>
        /// Rebuilds the PendingIntent with the alarm's ID as request code. AlarmManager cancels the
        /// alarm set with a matching PendingIntent, and the extras do not affect that match.
        /// </summary>
        private static void CancelAlarm(Context context, JSONObject alert)
        {
            PendingIntent pendingIntent = CreatePendingIntent(context, alert);
            AlarmManager alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);
            alarmManager.Cancel(pendingIntent);
        }


        /// <summary>
        /// Builds the service intent carrying every alarm field, plus the whole alarm JSON under
        /// SLEEPDIARYALARM; missing fields fall back to 0 or an empty string.
        /// </summary>
        private static PendingIntent CreatePendingIntent(Context context, JSONObject alert)
        {
            int notificationId = alert.OptInt(ID, 0);
            Intent intent = new Intent(context, typeof(SleepDiaryAlarmService));
            intent.PutExtra(ID, notificationId);
            intent.PutExtra(RESPONSEID, alert.OptString(RESPONSEID, ""));
            intent.PutExtra(DIARYID, alert.OptInt(DIARYID, 0));
            intent.PutExtra(DIARYNAME, alert.OptString(DIARYNAME, ""));
            intent.PutExtra(QUESTIONSETID, alert.OptInt(QUESTIONSETID, 0));
            intent.PutExtra(QUESTIONSETNAME, alert.OptString(QUESTIONSETNAME, ""));
            intent.PutExtra(ALARMSTARTDATE, alert.OptString(ALARMSTARTDATE, ""));
            intent.PutExtra(ALARMENDDATE, alert.OptString(ALARMENDDATE, ""));
            intent.PutExtra(TIME, alert.OptString(TIME, ""));
            intent.PutExtra(SOUND, alert.OptInt(SOUND, 0));
            intent.PutExtra(STATE, alert.OptInt(STATE, 0));
            intent.PutExtra(SLEEPDIARYALARM, alert.ToString());

            // UpdateCurrent lets an existing PendingIntent for this request code take the new
            // extras; Immutable stops the receiver from changing them.
            PendingIntentFlags flags = PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable;

            // The ID doubles as the request code, so two alarms with the same ID share one
            // PendingIntent, and the later one replaces the earlier; a missing ID gives 0.
            return PendingIntent.GetService(context, notificationId, intent, flags);
        }

    }
}
