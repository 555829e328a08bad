using System;

namespace Dalrovik.Platform.Social
{
		/// <summary>
		/// Delegate that will be called when the authentication state of the social service provider changes.
		/// </summary>
		public delegate void AuthenticationStateChangedHandler(System.Object sender, SocialServiceState state);

		/// <summary>
		/// A provider of social services.
		/// </summary>
	public interface ISocialServiceProvider
	{
		/// <summary>
		/// Occurs when authentication state of the social service provider changes.
		/// </summary>
		event AuthenticationStateChangedHandler AuthenticationStateChanged;

		/// <summary>
		/// Gets the associated service identifier.
		/// </summary>
		/// <value>The associated service identifier.</value>
		string AssociatedServiceId { get; }

		/// <summary>
		/// Gets the associated service identifier in a shorter format.
		/// </summary>
		/// <value>The associated service identifier short.</value>
		string AssociatedServiceIdShort { get; }

		/// <summary>
		/// Gets the user Id.
		/// </summary>
		/// <value>The user identifier.</value>
		string UserId { get; }

		/// <summary>
		/// Gets the user alias.
		/// </summary>
		/// <value>The user alias.</value>
		string UserAlias { get; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="Dalrovik.Platform.Social.ISocialServiceProvider"/> is authenticated.
		/// </summary>
		bool IsAuthenticated { get; }

	}
}
