/*
 * Listener contract with events for deep-link data and for pause changes (a bool), plus a method
 * that adds several deep-link handlers at once.
 */
using System;
using System.Collections.Generic;

namespace Dalrovik.Platform.Core
{
    public interface IApplicationLifeCycleListener
    {
        event Action<DeepLinkData> DeepLinkDataHandler;
        event Action<bool> ApplicationPauseHandler;

        void addDeepLinkDataHandlers(List<Action<DeepLinkData>> actions);
    }
}
