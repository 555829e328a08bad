namespace Dalrovik.Platform.Social
{
    using UnityEngine;
    
    /// <summary>
    /// A photo data container holding information about the player or friend's photo/image.
    /// </summary>
    public class Photo
    {
        /// <summary>
        /// Internal so photos are only built by the service from bytes copied out of native memory.
        /// </summary>
        internal Photo(string personId, string providerId, byte[] data)
        {
            ProviderId = providerId;
            PersonId = personId;
            Data = data;
        }

        /// <summary>
        /// The provider ID representing the social provider the player or friend is associated with.
        /// </summary>
        public string ProviderId { get; internal set; }
        
        /// <summary>
        /// The player or friend's person id.
        /// If the photo corresponds to the signed in user, then this property would be PersonId.LocalPlayer.
        /// If you are fetching a photo of a friend with PersonId.SteamId of 012345, then this property would be 012345.
        /// </summary>
        public string PersonId { get; internal set; }
        
        /// <summary>
        /// The raw photo data which can be used to create an Image or Texture2D.
        /// </summary>
        public byte[] Data { get; internal set; }
        
        /// <summary>
        /// Convenience function for creating a texture out of the raw photo data stored within the Photo instance.
        /// </summary>
        public Texture2D ToTexture()
        {
            // The 16x16 size is a placeholder; LoadImage resizes the texture to the dimensions of
            // the decoded image data.
            var tex = new Texture2D(16, 16, TextureFormat.ARGB32, false);
            tex.LoadImage(Data);
            return tex;
        }
        
        /// <summary>
        /// Returns a user-readable string representing this Photo.
        /// </summary>
        public override string ToString()
        {
            // Data.Length assumes Data is set; the service only builds a Photo when at least one
            // byte was returned.
            return string.Format("Social.Photo - ProviderId: {0} | PersonId: {1} | Raw Data Length: {2}",
                                 ProviderId, PersonId, Data.Length);
        }
    }
}
