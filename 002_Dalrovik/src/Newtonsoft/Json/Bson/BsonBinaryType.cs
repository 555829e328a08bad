using System;

namespace Newtonsoft.Json.Bson
{
	/// <summary>
	/// Stored as a byte; each value is the subtype byte written in BSON binary data. The codes have
	/// a gap after 0x03 and jump to 0x80.
	/// </summary>
	internal enum BsonBinaryType : byte
	{
		/// <summary>
		/// Binary.
		/// </summary>
		Binary = 0x00,
		/// <summary>
		/// Function.
		/// </summary>
		Function = 0x01,
		/// <summary>
		/// Binary (Old).
		/// </summary>
		[Obsolete("This type has been deprecated in the BSON specification. Use Binary instead.")]
		Data = 0x02,
		/// <summary>
		/// UUID.
		/// </summary>
		Uuid = 0x03,
		/// <summary>
		/// MD5.
		/// </summary>
		Md5 = 0x05,
		/// <summary>
		/// User defined.
		/// </summary>
		UserDefined = 0x80
	}
}
