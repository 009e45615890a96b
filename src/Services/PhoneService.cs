/*
 * Opens the phone dialer with the given number through Xamarin.Essentials PhoneDialer. If any
 * exception occurs, it shows a toast on the main page instead.
 */
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;

namespace Quavenor.Services
{

	public class PhoneService : IPhoneService
	{
		public void PlacePhoneCall(string number)
		{
			try
			{
				PhoneDialer.Open(number);
			}
			catch (ArgumentNullException)
			{
				PlacePhoneCallError();
			}
			catch (FeatureNotSupportedException)
			{
				PlacePhoneCallError();
			}
			catch (Exception)
			{
				PlacePhoneCallError();
			}
		}

		private static void PlacePhoneCallError()
		{
			// The toast task is not awaited, so the call returns right away.
			App.Current.MainPage.DisplayToastAsync("Could not open dialer");
		}
	}
}
