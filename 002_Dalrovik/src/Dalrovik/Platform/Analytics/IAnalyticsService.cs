/*
 * Analytics contract. A session can be started, stopped and queried. User ids, user information (a
 * ParameterSet, or a list of keys to remove), events and errors are sent either without a provider
 * id or, through the ForProvider variants, to one provider named by a string id. GetProviders
 * lists the provider ids as strings.
 */
using Dalrovik.Platform.Core;
using System.Collections.Generic;

namespace Dalrovik.Platform.Analytics
{
    public interface IAnalyticsService
    {
        void StartSession();

        void StopSession();

        bool IsSessionActive();

        List<string> GetProviders();

        void AssociateUserId(string userId);

        void AssociateUserIdForProvider(string providerId, string userId);

        void AssociateUserInformation(ParameterSet userInformation);

        void AssociateUserInformationForProvider(string providerId, ParameterSet userInformation);

        void DisassociateUserInformation(List<string> keys);

        void DisassociateUserInformationForProvider(string providerId, List<string> keys);

        void SendEvent(string eventName);

        void SendEvent(AnalyticsEvent analyticsEvent);

        void SendEventForProvider(string providerId, AnalyticsEvent analyticsEvent);

        void SendError(string errorName, string message);

        void SendError(AnalyticsError error);

        void SendErrorForProvider(string providerId, AnalyticsError error);
    }
}
