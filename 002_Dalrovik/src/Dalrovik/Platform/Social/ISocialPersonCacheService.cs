using System.Collections.Generic;
using Dalrovik.Platform.Core;

namespace Dalrovik.Platform.Social
{
	/// <summary>
	/// Service that maintains a local cache of Person objects.
	///
	/// Each Person stored in this cache is associated with an Owner and associated
	/// with a Person in a social service provider.
	///
	/// When a Person is refreshed we attempt to attribute it to the active account in
	/// the respective social service provider. If the Person being refreshed matches
	/// to the Owner id, that Person will be attributed as the Owner in the refresh.
	///
	/// Once an Owner is defined any Person's retreived in subsequent refreshes will be
	/// associated with the Owner making rich social queries easy to execute.
	///
	/// Owners may be created in many social service providers, if we are refreshing all
	/// providers that match the Owner id will never clash.
	///
	/// Social service providers may be activated and deactivated to control
	/// if which if any pertain refresh behaviors should proceed.
	///
	/// Typically providers are not activated until they are fully authenticated
	/// and a call to refresh or query data for that provider is made only you ensure
	/// to active the respective provider.
	///
	/// Queries allow you to retreive friends using native predicate statements
	/// or helper methods defined in this service after performing a refresh.
	/// </summary>
	public interface ISocialPersonCacheService
	{
		/// <summary>
		/// Clear all providers clears the data associated with all providers and all pertain
		/// owner scope data (e.g. A host of the data model is cleared for every provider).
	    /// </summary>
		void ClearAllOwnerCaches();

		/// <summary>
		/// Clears all data associated with the specified provider and all pertain
		/// owner scope data (e.g. If "Facebook" is passed in all data associated with Facebook will be cleared
		/// and any data associated with a Facebook owner).
		/// </summary>
		/// <param name="providerId">A provider that exists in the cache e.g. "Facebook", "GooglePlus", etc.</param>
		void ClearAllOwnerCaches(string providerId);

		/// <summary>
		/// Clear all providers clears the data associated with all providers, EXCEPT for pertain
		/// owner scope data. Which will even for Facebook prevent you from calling the Friends query
		/// with "Me" Owner (However if you call GetPerson("MY FACEBOOK ID") you will find your data intact
		/// in the global space).
		/// </summary>
		void Clear();

		/// <summary>
		/// Clears all data associated with the specified provider, EXCEPT for any information attached to the
		/// owner (Along with its association to all other entities). So in the case of Facebook if you call Clear("Facebook")
		/// you will not find your friends anymore, but if you call GetPerson(MY FACEBOOK ID) after refreshing "Facebook"
		/// you will get your Facebook record.
		/// </summary>
		/// <param name="providerId">A provider that exists in the cache e.g. "Facebook", "GooglePlus", etc.</param>
		void Clear(string providerId);

		/// <summary>
		/// Activates the records pertaining to the provider named.
		/// When a provider is activated you will be informed of changes in the cache
		/// via delegate and certain additional functions are available. (E.g. GetActiveProviders,
		/// Refresh() [no parameters], Query methods with an Active* prefix).
		/// </summary>
		/// <param name="providerId">Name of provider.</param>
		void ActivateProvider(string providerId);

		/// <summary>
		/// Deactivates the records pertaining to the provider named.
		/// When a provider is deactivated you will not be informed about changes occurring for that provider.
		/// At some point you may want to Refresh({your provider id}) and at that time this provider will be
		/// activated again if it was not already active.
		/// </summary>
		/// <param name="providerId">Name of provider.</param>
		void DeactivateProvider(string providerId);

		/// <summary>
		/// Gets the active providers.
		/// Active providers revieve updates to the cache contents.
		/// </summary>
		/// <returns>The active providers.</returns>
		List<string> GetActiveProviders();

		/// <summary>
		/// Gets the providers that are instantiated in this service.
		/// </summary>
		/// <returns>The providers.</returns>
		List<string> GetProviders();

		/// <summary>
		/// Refreshes the all providers for the owner attributed to where the social
		/// person id matches the owner id.
		///
		/// Uses native social service initial data sets.
		/// </summary>
		ServiceResponse<SocialPersonCacheResponseCode, List<Person>> Refresh();

		/// <summary>
		/// Refreshes the specified provider for the owner attributed to where the social
		/// person id matches the owner id.
		/// 
		/// Uses native social service initial data sets.
		/// </summary>
		/// <param name="providerId">Provider identifier.</param>
		ServiceResponse<SocialPersonCacheResponseCode, List<Person>> Refresh(string providerId);
		
		/// <summary>
		/// Queries all currently cached Person friends.
		/// </summary>
		/// <returns>A list of Person models currently cached.</returns>
		/// <param name="sortOptions">Query sorting options.</param>
		List<Person> QueryAll(SocialPersonCacheQuerySortOptions sortOptions = SocialPersonCacheQuerySortOptions.None);

		/// <summary>
		/// Queries all the of cached Person friends associated with the specified Owner id.
		/// </summary>
		/// <returns>A list of Person models currently cached.</returns>
		/// <param name="ownerId">The owner id.</param>
		/// <param name="sortOptions">Query sorting options.</param>
		List<Person> QueryAll(string ownerId, SocialPersonCacheQuerySortOptions sortOptions = SocialPersonCacheQuerySortOptions.None);

		/// <summary>
		/// Queries by social person id.
		/// </summary>
		/// <returns>List of persons that match the passed in id hopefully just 1).</returns>
		/// <param name="personId">Social id of a person.</param>
		/// <param name="sortOptions">Query sort options.</param>
		List<Person> QueryById(string personId, SocialPersonCacheQuerySortOptions sortOptions = SocialPersonCacheQuerySortOptions.None);

		/// <summary>
		/// Queries all the Person models that match Owner id and Social person id cached.
		/// </summary>
		/// <returns>The by identifier.</returns>
		/// <param name="ownerId">Owner id.</param>
		/// <param name="personId">Person id.</param>
		/// <param name="sortOptions">Sort options.</param>
		List<Person> QueryById(string ownerId, string personId, SocialPersonCacheQuerySortOptions sortOptions = SocialPersonCacheQuerySortOptions.None);

		/// <summary>
		/// Queries the persons by id and provider.
		/// </summary>
		/// <returns>List of people matching the query</returns>
		/// <param name="personId">Person identifier.</param>
		/// <param name="providerId">Provider identifier.</param>
		/// <param name="sortOptions">Sort options.</param>
		List<Person> QueryByIdAndProvider(string personId, string providerId, SocialPersonCacheQuerySortOptions sortOptions = SocialPersonCacheQuerySortOptions.None);

		/// <summary>
		/// Queries the persons by id and provider.
		/// </summary>
		/// <returns>List of people matching the query</returns>
		/// <param name="ownerId">Owner identifier.</param>
		/// <param name="personId">Person identifier.</param>
		/// <param name="providerId">Provider identifier.</param>
		/// <param name="sortOptions">Sort options.</param>
		List<Person> QueryByIdAndProvider(string ownerId, string personId, string providerId, SocialPersonCacheQuerySortOptions sortOptions = SocialPersonCacheQuerySortOptions.None);

		/// <summary>
		/// Queries the all the cached Person models for a given social provider. E.g. Facebook and Game Center
		/// are defacto social providers.
		///
		/// For all friends of all owners use QueryAll().
		///
		/// To refine by provider and owner call QueryAllForProvider(string ownerId, string providerId) or
		/// To just refine by Owner to get only friends of you own provider call QueryAll(string ownerId).
		/// </summary>
		/// <returns>A list of Person models currently cached.</returns>
		/// <param name="providerId">The provider id.</param>
		/// <param name="sortOptions">Query sorting options.</param>
		List<Person> QueryAllForProvider(string providerId, SocialPersonCacheQuerySortOptions sortOptions = SocialPersonCacheQuerySortOptions.None);

		/// <summary>
		/// Queries the all cached Person models belonging to the specified owner, within the specified provider.
		/// </summary>
		/// <returns>A list of Person models matching the filter passed in.</returns>
		/// <param name="ownerId">Owner id.</param>
		/// <param name="providerId">Provider id.</param>
		/// <param name="sortOptions">Query sorting options.</param>
		List<Person> QueryAllForProvider(string ownerId, string providerId, SocialPersonCacheQuerySortOptions sortOptions = SocialPersonCacheQuerySortOptions.None);

		/// <summary>
		/// Queries all the owners (all friends that have shared thier person ids for the exist cached
		/// in the database).
		/// </summary>
		/// <returns>A list of Person models currently cached (will be owners).</returns>
		/// <param name="sortOptions">Query sorting options.</param>
		List<Person> QueryOwners(SocialPersonCacheQuerySortOptions sortOptions = SocialPersonCacheQuerySortOptions.None);

		/// <summary>
		/// Queries all the owners for a given provider.
		/// </summary>
		/// <returns>A list of owner Person models.</returns>
		/// <param name="providerId">Provider identifier.</param>
		/// <param name="sortOptions">Query sorting options.</param>
		List<Person> QueryOwnersForProvider(string providerId, SocialPersonCacheQuerySortOptions sortOptions = SocialPersonCacheQuerySortOptions.None);

		/// <summary>
		/// Gets the provider refresh token for the specified provider id.
		///
		/// This is the integer that gets increased or descreased when an update to a provider has occurred. E.g. new friends data.
		/// </summary>
		/// <returns>The provider refresh token.</returns>
		/// <param name="providerId">Provider id.</param>
		int GetProviderRefreshToken(string providerId);

		/// <summary>
		/// Gets a count of the number of stored person entities owned by the specified owner for the specified
		/// provider.
		/// </summary>
		/// <returns>The number cached persons for owner and provider.</returns>
		/// <param name="ownerId">Owner identifier.</param>
		/// <param name="providerId">Provider id.</param>
		long GetNumberCachedPersonsForOwnerAndProvider(string ownerId, string providerId);

		/// <summary>
		/// Gets a count of the number of persons cached by provider.
		/// </summary>
		/// <returns>The number cached persons for owner and provider.</returns>
		/// <param name="providerId">Provider id.</param>
		long GetNumberCachedPersonsForProvider(string providerId);

		/// <summary>
		/// Gets a count of the number of persons owned by the specified owner across all prodivers.
		/// </summary>
		/// <returns>The number cached persons for owner and provider.</returns>
		/// <param name="ownerId">Owner identifier.</param>
		long GetNumberCachedPersonsForOwner(string ownerId);

		/// <summary>
		/// Gets a count of the number of cached persons in the database across all providers.
		/// </summary>
		/// <returns>The number cached persons for owner and provider.</returns>
		long GetNumberCachedPersons();
	}
}
