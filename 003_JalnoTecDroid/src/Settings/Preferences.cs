/*
 * Wraps one private SharedPreferences file, named by NAME, with typed save and load calls plus a
 * string pair that passes through SimpleCrypto with Global.SEED. Callers get the object from
 * GetInstance, which builds it on the first call and returns that same object afterwards, so the
 * Context passed first is the one every later call uses. Each save method opens a fresh editor and
 * commits at once. Each load method reads the file again and gives 0, "" or false when the key is
 * absent.
 */
using Android.Content;
using JalnoTec.Core.Constants;
using JalnoTec.Droid.Services;
using System;

namespace JalnoTec.Droid.Settings
{
    public class Preferences
    {
        /// <summary>
        /// Process-wide shared instance; once set, GetInstance ignores the context argument of
        /// every later call.
        /// </summary>
        private static Preferences prefs = null;
        private static string NAME = "JalnoTecPreferences";

        private Context context;

        /// <summary>
        /// Stores no context; the load and save methods all read context, and only the private
        /// constructor sets it.
        /// </summary>
        public Preferences()
        {

        }
        public static Preferences GetInstance(Context context)
        {
            if (prefs == null)
            {
                prefs = new Preferences(context);
            }
            return prefs;
        }
        private Preferences(Context context)
        {
            this.context = context;
        }

        public void SaveLongPreference(string key, long value)
        {
            ISharedPreferencesEditor editor = context.GetSharedPreferences(NAME, FileCreationMode.Private).Edit();
            editor.PutLong(key, value);
            // Commit writes synchronously and returns only after the value is stored.
            editor.Commit();
        }
        public void SaveIntPreference(string key, int value)
        {
            ISharedPreferencesEditor editor = context.GetSharedPreferences(NAME, FileCreationMode.Private).Edit();
            editor.PutInt(key, value);
            editor.Commit();
        }
        public void SaveStringPreference(string key, string value)
        {
            ISharedPreferencesEditor editor = context.GetSharedPreferences(NAME, FileCreationMode.Private).Edit();
            editor.PutString(key, value);
            editor.Commit();
        }
        public void SaveBooleanPreference(string key, bool value)
        {
            ISharedPreferencesEditor editor = context.GetSharedPreferences(NAME, FileCreationMode.Private).Edit();
            editor.PutBoolean(key, value);
            editor.Commit();
        }

        public long LoadLongPreference(string key)
        {
            ISharedPreferences settings = context.GetSharedPreferences(NAME, FileCreationMode.Private);
            // A stored 0 and a missing key both return 0, so callers cannot tell them apart.
            return settings.GetLong(key, 0);
        }
        public int LoadIntPreference(string key)
        {
            ISharedPreferences settings = context.GetSharedPreferences(NAME, FileCreationMode.Private);
            return settings.GetInt(key, 0);
        }
        public string LoadStringPreference(string key)
        {
            ISharedPreferences settings = context.GetSharedPreferences(NAME, FileCreationMode.Private);
            // An absent key returns the empty string, not null.
            return settings.GetString(key, "");
        }
        public bool LoadBooleanPreference(string key)
        {
            ISharedPreferences settings = context.GetSharedPreferences(NAME, FileCreationMode.Private);
            return settings.GetBoolean(key, false);
        }
        public void SaveStringPreferenceWithEncryption(string key, string value)
        {
            // The editor is opened before the try, so Commit runs even when encryption fails.
            ISharedPreferencesEditor editor = context.GetSharedPreferences(NAME, FileCreationMode.Private).Edit();
            try
            {
                // If Encrypt throws, the exception is only logged and nothing is put, so the key
                // keeps whatever value it already had.
                editor.PutString(key, SimpleCrypto.Encrypt(Global.SEED, value));
            }
            catch (Exception ex)
            {
                Android.Util.Log.Info("Exception", ex.Message);
            }
            editor.Commit();
        }
        public string LoadStringPreferenceWithDecryption(string key)
        {
            string valueResult = "";
            ISharedPreferences settings = context.GetSharedPreferences(NAME, FileCreationMode.Private);
            try
            {
                // A missing key passes "" to Decrypt; any exception from Decrypt is logged and the
                // method returns "". Values saved with the plain SaveStringPreference also go
                // through Decrypt here.
                valueResult = SimpleCrypto.Decrypt(Global.SEED, settings.GetString(key, ""));
            }
            catch (Exception ex)
            {
                Android.Util.Log.Info("Exception", ex.Message);
            }
            return valueResult;
        }
        public void DeleteStringPreference(string key)
        {
            ISharedPreferencesEditor editor = context.GetSharedPreferences(NAME, FileCreationMode.Private).Edit();
            // Remove works on the key whatever type of value it holds, not only strings.
            editor.Remove(key);
            editor.Commit();
        }
    }
}
