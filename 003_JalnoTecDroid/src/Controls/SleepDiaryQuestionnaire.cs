/*
 * Stores sleep diary questionnaire responses as a JSON array in one string preference, one object
 * per diaryId. Each writer loads the whole array, changes it and writes all of it back, so each
 * call works on the latest stored copy. Responses are linked to alarms through diaryId:
 * GetSleepDiaryResponseByResponseId finds an alarm in SleepDiaryAlarm's store, then the
 * questionnaire with that alarm's diaryId.
 */
using System;
using Android.Content;
using Org.Json;
using JalnoTec.Droid.Settings;
using AndroidX.AppCompat.App;

namespace JalnoTec.Droid.Controls
{
    public class SleepDiaryQuestionnaire
    {

        /// <summary>
        /// Preference key for the whole questionnaire array.
        /// </summary>
        private static readonly string SLEEPDIARYQUESTIONNAIRES = "sleep_diary_questionnaires";

        public static readonly string DIARYID = "diaryId";

        public static readonly string ALARMLIST = "alarmList";

        public static readonly string ACTIVE = "active";

        /// <summary>
        /// Replaces the stored response with the same diaryId, matched ignoring case, at its
        /// position, or appends it when none matches. A response without a diaryId is matched as an
        /// empty string.
        /// </summary>
        public static void SaveSleepDiaryResponse(Context context, string responseJSON)
        {
            try
            {
                JSONArray savedQuestionnaires = LoadAllSleepDiaryQuestionnaires(context);

                JSONObject response = new JSONObject(responseJSON);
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



        /// <summary>
        /// Changes made to the returned array are not written back.
        /// </summary>
        public static JSONArray GetAllSleepDiaryResponses(Context context)
        {
            return LoadAllSleepDiaryQuestionnaires(context);
        }

        /// <summary>
        /// Looks up in two steps: the alarm found by responseId supplies the diaryId, and the first
        /// questionnaire with that diaryId is returned.
        /// </summary>
        public static JSONObject GetSleepDiaryResponseByResponseId(Context context, string responseId)
        {

            // get diaryId of answered alarm based on Id
            String diaryId = "";
            JSONObject alarm = SleepDiaryAlarm.GetSleepDiaryNotification(context, responseId);

            if (alarm != null)
            {
                // OptString turns a numeric diaryId into text, so numeric and text ids are both
                // compared as text.
                diaryId = alarm.OptString(DIARYID);

                JSONArray responses = LoadAllSleepDiaryQuestionnaires(context);
                for (int i = 0; i < responses.Length(); i++)
                {
                    try
                    {
                        JSONObject savedResponse = responses.GetJSONObject(i);
                        if (diaryId.Equals(savedResponse.OptString(DIARYID), StringComparison.OrdinalIgnoreCase))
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
            // Returns an empty object rather than null when either lookup fails.
            return new JSONObject();
        }

        /// <summary>
        /// Returns the position of the first questionnaire whose diaryId matches, ignoring case, or
        /// -1.
        /// </summary>
        public static int GetSleepDiaryResponseIndex(Context context, string diaryId)
        {
            JSONArray savedQuestionnaires = LoadAllSleepDiaryQuestionnaires(context);
            for (int i = 0; i < savedQuestionnaires.Length(); i++)
            {
                try
                {
                    JSONObject savedQuestionnaire = savedQuestionnaires.GetJSONObject(i);
                    if (diaryId.Equals(savedQuestionnaire.OptString(DIARYID), StringComparison.OrdinalIgnoreCase))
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
        /// Rebuilds the array without any questionnaire whose diaryId matches, ignoring case; a
        /// JSON error while copying leaves the stored list unchanged.
        /// </summary>
        public static void DeleteSleepDiaryResponseByDiaryId(Context context, string diaryId)
        {
            try
            {
                JSONArray savedQuestionnaires = LoadAllSleepDiaryQuestionnaires(context);
                JSONArray newQuestionnaires = new JSONArray();

                for (int i = 0; i < savedQuestionnaires.Length(); i++)
                {
                    JSONObject questionnaire = savedQuestionnaires.GetJSONObject(i);
                    if (!diaryId.Equals(questionnaire.OptString(DIARYID, ""), StringComparison.OrdinalIgnoreCase))
                    {
                        newQuestionnaires.Put(questionnaire);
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
        /// Sets active to false on every alarm entry of every questionnaire. A questionnaire
        /// without an alarmList throws inside its own try, so the rest are still processed and the
        /// whole array is saved.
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



        private static void SaveAllSleepDiaryQuestionnaires(Context context, JSONArray questionnaires)
        {
            Preferences.GetInstance(context).DeleteStringPreference(SLEEPDIARYQUESTIONNAIRES);
            Preferences.GetInstance(context).SaveStringPreference(SLEEPDIARYQUESTIONNAIRES, questionnaires.ToString());
        }

        /// <summary>
        /// Returns an empty array when the preference is missing, empty or not valid JSON.
        /// </summary>
        private static JSONArray LoadAllSleepDiaryQuestionnaires(Context context)
        {
            string questionnairesJson = Preferences.GetInstance(context).LoadStringPreference(SLEEPDIARYQUESTIONNAIRES);
            if (questionnairesJson != null && !questionnairesJson.Equals(""))
            {
                try
                {
                    return new JSONArray(questionnairesJson);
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
