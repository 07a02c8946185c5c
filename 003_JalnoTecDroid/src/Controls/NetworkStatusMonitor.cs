/*
 * Reports the device's current connection kind, read from the active network of
 * ConnectivityManager.
 */
using System;
using Android.Content;
using Android.Net;
using static JalnoTec.Core.Enums;
using AndroidX.AppCompat.App;

namespace JalnoTec.Droid.Controls
{
	public class NetworkStatusMonitor
	{
		private NetworkState _state;

		public NetworkStatusMonitor()
		{
		}

		public NetworkState State
		{
			get
			{
				// Each read queries the system again, so State never returns a cached value.
				UpdateNetworkStatus();
				return _state;
			}
		}


		public void UpdateNetworkStatus()
		{
			_state = NetworkState.Unknown;
			ConnectivityManager cm = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService);
			NetworkInfo activeNetwork = cm.ActiveNetworkInfo;
			if(activeNetwork != null && activeNetwork.IsConnectedOrConnecting){
				// Wi-Fi maps to ConnectedWifi; any other connected or connecting type, such as
				// mobile, maps to ConnectedData.
				if (activeNetwork.Type == ConnectivityType.Wifi)
				{
					_state = NetworkState.ConnectedWifi;
				}
				else
				{
					_state = NetworkState.ConnectedData;
				}
			}else{
				_state = NetworkState.Disconnected;
			}

		}

	}
}
