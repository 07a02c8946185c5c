/*
 * Raises ConnectionStatusChanged with empty arguments on each broadcast it receives, leaving
 * subscribers to query the actual network state.
 */
using System;
using Android.App;
using Android.Content;
using Newtonsoft.Json.Linq;

namespace JalnoTec.Droid.Listeners
{
    [BroadcastReceiver]
	public class NetworkStatusBroadcastReceiver : BroadcastReceiver 
	{
		public event EventHandler ConnectionStatusChanged; 

		public override void OnReceive (Context context, Intent intent)
		{
			if (ConnectionStatusChanged != null) 
				ConnectionStatusChanged (this, EventArgs.Empty);
		}
	}
}
