/*
 * Forwards deep-link and pause notifications from the native "game" library to C# subscribers. One
 * lazily created instance keeps a multicast delegate per event in a dictionary keyed by handler
 * name. Subscribing through either event or addDeepLinkDataHandlers combines into that entry, then
 * registers both static callbacks with native code once. On a callback, the static method goes
 * through Instance to find the stored delegate, after deserializing deep-link JSON with Json.NET
 * or turning the pause int into a bool.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using AOT;

namespace Dalrovik.Platform.Core
{
    public class ApplicationLifeCycleListener : IApplicationLifeCycleListener
    {
        private static ApplicationLifeCycleListener s_instance;
        private bool m_registeredToNative;
        private delegate void OnDeepLinkReceivedDelegate(string deepLinkDataJson);
        private delegate void OnApplicationPausedDelegate(int pause);
        /// <summary>
        /// Kept in static fields so the delegates handed to native code stay referenced and are not
        /// garbage collected while native code can still call them.
        /// </summary>
        private static OnDeepLinkReceivedDelegate s_onDeepLinkReceived = OnDeepLinkReceivedCallback;
        private static OnApplicationPausedDelegate s_onApplicationPaused = OnApplicationPausedCallback;

        [DllImport("game")]
        private static extern void BFCoreRegisterForDeepLinkReceivedCallback(OnDeepLinkReceivedDelegate callback);

        [DllImport("game")]
        private static extern void BFCoreRegisterForApplicationPauseCallback(OnApplicationPausedDelegate callback);

        private static string DEEP_LINK_HANDLER = "DeepLinkHandler";
        private static string APPLICATION_PAUSE_HANDLER = "GamePauseHandler";

        /// <summary>
        /// Each key maps to a multicast delegate, or null when nothing is subscribed; accessors
        /// cast the entry back to its Action type before combining or removing.
        /// </summary>
        private Dictionary<string, Delegate> m_DelegateHandlers = new Dictionary<string, Delegate>();

        public event Action<DeepLinkData> DeepLinkDataHandler
        {
            add
            {
                m_DelegateHandlers[DEEP_LINK_HANDLER] = Delegate.Combine((Action<DeepLinkData>)m_DelegateHandlers[DEEP_LINK_HANDLER], value);
                RegisterToNative();
            }
            remove
            {
                // Removing the last handler leaves null here; native registration stays, so later
                // callbacks find no listener.
                m_DelegateHandlers[DEEP_LINK_HANDLER] = Delegate.Remove((Action<DeepLinkData>)m_DelegateHandlers[DEEP_LINK_HANDLER], value);
            }
        }

        public event Action<bool> ApplicationPauseHandler
        {
            add
            {
                m_DelegateHandlers[APPLICATION_PAUSE_HANDLER] = Delegate.Combine((Action<bool>)m_DelegateHandlers[APPLICATION_PAUSE_HANDLER], value);
                RegisterToNative();
            }        
            remove
            {
                m_DelegateHandlers[APPLICATION_PAUSE_HANDLER] = Delegate.Remove((Action<bool>)m_DelegateHandlers[APPLICATION_PAUSE_HANDLER], value);
            }
        }

        private ApplicationLifeCycleListener()
        {
            // Seeding both keys with null lets the accessors read the indexer without a
            // missing-key error, and Delegate.Combine(null, handler) just returns handler.
            m_DelegateHandlers.Add(DEEP_LINK_HANDLER, null);
            m_DelegateHandlers.Add(APPLICATION_PAUSE_HANDLER, null);
        }

        public static ApplicationLifeCycleListener Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new ApplicationLifeCycleListener();
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Combines every action into the deep-link entry, then registers with native once; an
        /// empty list still triggers registration.
        /// </summary>
        public void addDeepLinkDataHandlers(List<Action<DeepLinkData>> actions)
        {
            foreach(Action<DeepLinkData> action in actions)
            {
                m_DelegateHandlers[DEEP_LINK_HANDLER] = Delegate.Combine((Action<DeepLinkData>)m_DelegateHandlers[DEEP_LINK_HANDLER], action);
            }

            RegisterToNative();
        }

        [MonoPInvokeCallback(typeof(OnDeepLinkReceivedDelegate))]
        private static void OnDeepLinkReceivedCallback(string deepLinkDataJson)
        {
            // An empty string is ignored and no handlers run.
            if (deepLinkDataJson.Length > 0)
            {
                DeepLinkData deepLinkData = JsonConvert.DeserializeObject<DeepLinkData>(deepLinkDataJson);

                if (Instance.m_DelegateHandlers[DEEP_LINK_HANDLER] is Action<DeepLinkData> listener)
                {
                    listener(deepLinkData);
                }
            }
        }

        [MonoPInvokeCallback(typeof(OnApplicationPausedDelegate))]
        private static void OnApplicationPausedCallback(int pause)
        {
            if (Instance.m_DelegateHandlers[APPLICATION_PAUSE_HANDLER] is Action<bool> listener)
            {
                // Convert.ToBoolean maps any nonzero value to true, so 1 gives true and 0 gives
                // false.
                listener(Convert.ToBoolean(pause));
            }
        }

        private void RegisterToNative()
        {
            // Registration happens at most once per instance, and both callbacks are registered
            // together even if only one event has subscribers.
            if (!m_registeredToNative)
            {
                BFCoreRegisterForDeepLinkReceivedCallback(s_onDeepLinkReceived);
                BFCoreRegisterForApplicationPauseCallback(s_onApplicationPaused);
                m_registeredToNative = true;
            }
        }
    }
}
