namespace Dalrovik.Platform.Facebook
{
	/// <summary>
	/// Published Open Graph object to be shared on Facebook.
	/// </summary>
	public class FacebookShareLinkContent
	{
		/// <summary>
		/// The title for the object to be shared.
		/// </summary>
		public string m_title;

		/// <summary>
		/// The description for the object to be shared.
		/// </summary>
		public string m_description;

		/// <summary>
		/// The text to be displayed after the link.
		/// </summary>
		public string m_quote;

		/// <summary>
		/// URL for an object to be published..
		/// </summary>
		public string m_contentUrl;

		/// <summary>
		/// URL for the primary image for object to be shared.
		/// </summary>
		public string m_imageUrl;
	}
}
