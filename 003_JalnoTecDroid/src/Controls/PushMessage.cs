using System;
using static JalnoTec.Core.Enums;
using Android.Util;

namespace JalnoTec.Droid.Controls
{
	public class PushMessage
	{
		public PushMessageType type { get; set; }

		public string ID { get; set; }

		public string Ticker { get; set; }

		public string Line1 { get; set; }

		public string Line2 { get; set; }

		public string InboxMessageID { get; set; }

		/// <summary>
		/// The payload fields are separated by six pipe characters: ID, type name, ticker, line 1,
		/// line 2 and an optional inbox ID. Returns null for a null payload, a type name that
		/// PushMessageType does not define, or fewer than five fields.
		/// </summary>
		public static PushMessage GenerateFromPayload(string pPayload)
		{
            if (pPayload == null)
            {
                return null;
            }

            PushMessage msg = new PushMessage();
			
			string[] subStrings = System.Text.RegularExpressions.Regex.Split(pPayload, "\\|\\|\\|\\|\\|\\|");

            // The ID is taken before the try block because Regex.Split always returns at least one
            // element.
            msg.ID = subStrings[0];

            try
            {
                msg.type = (PushMessageType)Enum.Parse(typeof(PushMessageType), subStrings[1]);
                msg.Ticker = subStrings[2];
                msg.Line1 = subStrings[3];
                msg.Line2 = subStrings[4];
                // A payload with only five fields gets "-1" as its inbox ID.
                if(subStrings.Length > 5)
                    msg.InboxMessageID = subStrings[5];
                else
                    msg.InboxMessageID = "-1";
            } catch (Java.Lang.IllegalArgumentException e) {
                Log.Info("Exception", e.Message);
                return null;
            } catch (ArgumentException e) {
                Log.Info("Exception", e.Message);
                return null;
            } catch (IndexOutOfRangeException e) {
                Log.Info("Exception", e.Message);
                return null;
            }

			return msg;

        }
    }
}
