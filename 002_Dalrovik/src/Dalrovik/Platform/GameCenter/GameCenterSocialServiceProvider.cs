using System;
using Dalrovik.Platform.Social;
using Dalrovik.Platform.Core;
using Dalrovik.Platform.Diagnostics;

namespace Dalrovik.Platform.GameCenter
{
    /// <summary>
    /// Provides a Social Service Provider implementation for the GameCenter service.
    /// </summary>
    internal class GameCenterSocialServiceProvider : ISocialServiceProvider
    {
        #region ISocialServiceProvider Properties

        /// <summary>
        /// The ID for the service associated with this control.
        /// </summary>
        public string AssociatedServiceId
        {
            get
            {
                String id = null;
                // Each read fetches the service from the registry afresh, so the value tracks what
                // is registered now. If none is registered, null is returned.
                var gameCenterService = ServiceRegistry.GetService<IGameCenterService>();
                if (gameCenterService != null)
                {
                    id = gameCenterService.ServiceIdentifier;
                }

                return id;
            }
        }

        /// <summary>
        /// The short ID for the service associated with this control.
        /// </summary>
        public string AssociatedServiceIdShort
        {
            get
            {
                String id = null;
                var gameCenterService = ServiceRegistry.GetService<IGameCenterService>();
                if (gameCenterService != null)
                {
                    id = gameCenterService.ServiceIdentifierShort;
                }

                return id;
            }
        }

        /// <summary>
        /// The current User ID (if logged in).
        /// </summary>
        public string UserId
        {
            get
            {
                String id = null;
                var gameCenterService = ServiceRegistry.GetService<IGameCenterService>();
                if (gameCenterService != null)
                {
                    // The player is fetched again on each read instead of being cached, so the ID
                    // follows the current login.
                    Person me = gameCenterService.GetMe();
                    id = me.PersonId;
                }

                return id;
            }
        }

        /// <summary>
        /// The current User alias (if logged in).
        /// </summary>
        public string UserAlias
        {
            get
            {
                String alias = null;
                var gameCenterService = ServiceRegistry.GetService<IGameCenterService>();
                if (gameCenterService != null)
                {
                    Person me = gameCenterService.GetMe();
                    alias = me.Alias;
                }

                return alias;
            }
        }

        /// <summary>
        /// Checks if the service is authenticated.
        /// </summary>
        public bool IsAuthenticated
        {
            get
            {
                // If no service is registered, the provider reads as logged out instead of
                // throwing.
                bool authenticated = false;
                var gameCenterService = ServiceRegistry.GetService<IGameCenterService>();
                if (gameCenterService != null)
                {
                    authenticated = gameCenterService.IsLoggedIn();
                }

                return authenticated;
            }
        }

        #endregion // ISocialServiceProvider Properties.

        #region ISocialServiceProvider Events

        /// <summary>
        /// Raised whenever the authentication state changes.
        /// </summary>
        public event AuthenticationStateChangedHandler AuthenticationStateChanged;

        #endregion // ISocialServiceProvider Events.


        #region Event Handlers

        /// <summary>
        /// Forwards a login state change to subscribers, with this provider rather than the
        /// underlying service as the sender. Nothing is raised while no one has subscribed.
        /// </summary>
        public void OnAuthenticationStateChanged(SocialServiceState state)
        {
            // The delegate is copied to a local before the null check, so a handler removed in
            // between cannot leave a null delegate to be invoked.
            AuthenticationStateChangedHandler handler = this.AuthenticationStateChanged;
            if (handler != null)
            {
                handler(this, state);
            }
        }

        #endregion // Event Handlers.
    }
}
