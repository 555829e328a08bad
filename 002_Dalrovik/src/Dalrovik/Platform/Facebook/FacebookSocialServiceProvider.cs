using System;
using Dalrovik.Platform.Core;
using Dalrovik.Platform.Diagnostics;
using Dalrovik.Platform.Social;

namespace Dalrovik.Platform.Facebook
{
    /// <summary>
    /// Provides a Social Service Provider implementation for the Facebook service.
    /// </summary>
    internal class FacebookSocialServiceProvider : ISocialServiceProvider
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
                // The service is looked up on every read, so the value follows whatever is
                // registered at that moment. With none registered the result is null.
                var facebookService = ServiceRegistry.GetService<IFacebookService>();
                if (facebookService != null)
                {
                    id = facebookService.ServiceIdentifier;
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
                var facebookService = ServiceRegistry.GetService<IFacebookService>();
                if (facebookService != null)
                {
                    id = facebookService.ServiceIdentifierShort;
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
                var facebookService = ServiceRegistry.GetService<IFacebookService>();
                if (facebookService != null)
                {
                    // GetMe is asked again on every read rather than cached, so the ID follows the
                    // current player after a login change.
                    Person me = facebookService.GetMe();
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
                var facebookService = ServiceRegistry.GetService<IFacebookService>();
                if (facebookService != null)
                {
                    Person me = facebookService.GetMe();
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
                // With no service registered the provider reports logged out rather than throwing.
                bool authenticated = false;
                var facebookService = ServiceRegistry.GetService<IFacebookService>();
                if (facebookService != null)
                {
                    authenticated = facebookService.IsLoggedIn();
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
        /// Forwards a login state change to subscribers, passing this provider rather than the
        /// underlying service as the sender. Nothing is raised while no one has subscribed.
        /// </summary>
        public void OnAuthenticationStateChanged(SocialServiceState state)
        {
            // Copying the delegate to a local first means a handler removed after the null check
            // cannot leave a null delegate to be invoked.
            AuthenticationStateChangedHandler handler = this.AuthenticationStateChanged;
            if (handler != null)
            {
                handler(this, state);
            }
        }

        #endregion // Event Handlers.
    }
}
