/*
 * Contract for sending usage events and caught exceptions to App Center analytics and crash
 * reporting, optionally with string-keyed properties and, for errors, attached logs.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;

namespace Quavenor.Services
{
    public interface IAppCenterService
    {
        void TrackEvent(string eventName);

        void TrackEvent(string eventName, Dictionary<string, string> properties);

        void TrackError(Exception exception);

        void TrackError(Exception exception, Dictionary<string, string> properties);

        void TrackError(Exception exception,
            Dictionary<string, string> properties,
            ErrorAttachmentLog[] attachments);
    }
}
