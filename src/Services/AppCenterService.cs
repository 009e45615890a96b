/*
 * Sends analytics events and handled errors to App Center, adding the current user name, tenant,
 * client and selected facility from App to each one. The overloads without a dictionary create an
 * empty one and pass it to the matching overload that takes properties. The properties dictionary
 * is written to in place, so the caller's own dictionary gains the four context keys.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Quavenor.Services
{
    public class AppCenterService : IAppCenterService
    {
        public void TrackEvent(string eventName)
        {
            TrackEvent(eventName, new Dictionary<string, string>());
        }

        public void TrackEvent(string eventName, Dictionary<string, string> properties)
        {
            // Add throws ArgumentException if the caller's dictionary already holds any of these
            // four keys. A null dictionary fails here before anything is sent.
            properties.Add("Username", App.Username);
            properties.Add("TenantId", App.TenantId);
            properties.Add("Client", App.ClientCode);
            properties.Add("SelectedFacility", App.SelectedFacility);
            Analytics.TrackEvent(eventName, properties);
        }

        public void TrackError(Exception exception)
        {
            TrackError(exception, new Dictionary<string, string>());
        }

        public void TrackError(Exception exception, Dictionary<string, string> properties)
        {
            properties.Add("Username", App.Username);
            properties.Add("TenantId", App.TenantId);
            properties.Add("Client", App.ClientCode);
            properties.Add("SelectedFacility", App.SelectedFacility);
            // The error is only recorded as a handled error with these properties. The app keeps
            // running.
            Crashes.TrackError(exception, properties);
        }

        public void TrackError(
            Exception exception,
            Dictionary<string, string> properties,
            ErrorAttachmentLog[] attachments)
        {
            properties.Add("Username", App.Username);
            properties.Add("TenantId", App.TenantId);
            properties.Add("Client", App.ClientCode);
            properties.Add("SelectedFacility", App.SelectedFacility);
            Crashes.TrackError(exception, properties, attachments);
        }
    }
}
