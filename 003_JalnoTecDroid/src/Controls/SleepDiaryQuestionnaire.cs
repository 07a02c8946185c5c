using System;
using Android.Content;
using Org.Json;
using JalnoTec.Droid.Settings;
using AndroidX.AppCompat.App;

namespace JalnoTec.Droid.Controls
{
    /// <summary>
    /// Sleep diary responses are stored as one JSON array string in preferences, keyed by diaryId.
    /// </summary>
    public class SleepDiaryQuestionnaire
    {

        private static readonly string SLEEPDIARYQUESTIONNAIRES = "sleep_diary_questionnaires";

        public static readonly string DIARYID = "diaryId";

        public static readonly string ALARMLIST = "alarmList";

        public static readonly string ACTIVE = "active";

        public static void SaveSleepDiaryResponse(Context context, string responseJSON)
        {
            try
            {
                JSONArray savedQuestionnaires = LoadAllSleepDiaryQuestionnaires(context);

                JSONObject response = new JSONObject(responseJSON);
                // A response whose diaryId is already stored replaces that entry in place.
                // Otherwise it is appended.
                int index = GetSleepDiaryResponseIndex(context, response.OptString(DIARYID, ""));

                if (index == -1)
                {
                    savedQuestionnaires.Put(response);
                }
                else
                {
                    savedQuestionnaires.Put(index, response);
                }

                SaveAllSleepDiaryQuestionnaires(context, savedQuestionnaires);

            }
            catch (JSONException e)
            {
                e.PrintStackTrace();
            }
        }



        public static JSONArray getAllSleepDiaryResponses(Context context)
        {
            return LoadAllSleepDiaryQuestionnaires(context);
        }

        /// <summary>
        /// Finds the alarm by responseId, then returns the saved response with that alarm's
        /// diaryId. Returns an empty object if either is missing.
        /// </summary>
        public static JSONObject GetAllSleepDiaryResponsesByResponseId(Context context, string responseId)
        {

            // get diaryId of answered alarm based on Id
            String diaryId = "";
            JSONObject response = JalnoTec.Droid.Controls.SleepDiaryAlarm.GetSleepDiaryNotification(context, responseId);

            if (response != null)
            {
                diaryId = response.OptString(SleepDiaryQuestionnaire.DIARYID);

                JSONArray responses = LoadAllSleepDiaryQuestionnaires(context);
                for (int i = 0; i < responses.Length(); i++)
                {
                    try
                    {
                        JSONObject savedResponse = responses.GetJSONObject(i);
                        if (diaryId.Equals(savedResponse.OptString(SleepDiaryQuestionnaire.DIARYID), StringComparison.OrdinalIgnoreCase))
                        { // quiz found
                            return savedResponse;
                        }
                    }
                    catch (JSONException e)
                    {
                        e.PrintStackTrace();
                    }
                }

            }
            return new JSONObject();
        }

        /// <summary>
        /// The argument is compared with each entry's diaryId, ignoring case. Returns the first
        /// match or -1.
        /// </summary>
        public static int GetSleepDiaryResponseIndex(Context context, string responseId)
        {
            JSONArray savedAlarms = LoadAllSleepDiaryQuestionnaires(context);
            for (int i = 0; i < savedAlarms.Length(); i++)
            {
                try
                {
                    JSONObject savedAlarm = savedAlarms.GetJSONObject(i);
                    if (responseId.Equals(savedAlarm.OptString(DIARYID), StringComparison.OrdinalIgnoreCase))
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
        /// Drops every response with a matching diaryId. Responses carry no ID field, so nothing is
        /// renumbered.
        /// </summary>
        public static void DeleteSleepDiaryResponseByResponseId(Context context, string responseId)
        {
            try
            {
                JSONArray savedQuestionnaires = LoadAllSleepDiaryQuestionnaires(context);
                JSONArray newQuestionnaires = new JSONArray();

                for (int i = 0; i < savedQuestionnaires.Length(); i++)
                {
                    JSONObject alarm = savedQuestionnaires.GetJSONObject(i);
                    if (!responseId.Equals(alarm.OptString(DIARYID, ""), StringComparison.OrdinalIgnoreCase))
                    {
                        newQuestionnaires.Put(alarm);
                    }
                }

                SaveAllSleepDiaryQuestionnaires(context, newQuestionnaires);

            }
            catch (JSONException e)
            {
                e.PrintStackTrace();
            }
        }

        /// <summary>
        /// Sets active to false on every entry in each alarmList. An entry without alarmList throws
        /// and is skipped, and the rest are still saved.
        /// </summary>
        public static void DisableAllSleepDiaryQuestionnaires(Context context)
        {
            JSONArray savedQuestionnaires = LoadAllSleepDiaryQuestionnaires(context);
            for (int i = 0; i < savedQuestionnaires.Length(); i++)
            {
                try
                {
                    JSONArray alarmList = savedQuestionnaires.GetJSONObject(i).GetJSONArray(ALARMLIST);
                    for (int t = 0; t < alarmList.Length(); t++)
                    {
                        alarmList.GetJSONObject(t).Put(ACTIVE, false);
                    }
                }
                catch (JSONException e)
                {
                    e.PrintStackTrace();
                }
            }
            SaveAllSleepDiaryQuestionnaires(context, savedQuestionnaires);
        }



        private static void SaveAllSleepDiaryQuestionnaires(Context context, JSONArray o)
        {
            // The old value is deleted before the new one is saved.
            Preferences.GetInstance(context).DeleteStringPreference(SLEEPDIARYQUESTIONNAIRES);
            Preferences.GetInstance(context).SaveStringPreference(SLEEPDIARYQUESTIONNAIRES, o.ToString());
        }

        private static JSONArray LoadAllSleepDiaryQuestionnaires(Context context)
        {
            string alarmJson = Preferences.GetInstance(context).LoadStringPreference(SLEEPDIARYQUESTIONNAIRES);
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

    }
}
