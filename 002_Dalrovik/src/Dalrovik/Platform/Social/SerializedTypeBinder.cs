using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Dalrovik.Platform.Social
{
	/// <summary>
	/// A SerializationBinder which strictly enforces a list of Type objects being used for serializers.
	///
	/// This has 2 primary functions:
	/// 1 - Converting Types to strings - During class serialization this will convert a Type into string name.
	/// 2 - Converting strings to Types - During class deserialization this will convert the Type string name back into a Type object.
	///
	/// This is useful when serializing a class that has member object bindings.
	/// For example - Say you have a class member object of type Happy. When serializing, you will also lose the object member type.
	/// When using the SerializedTypeBinder the class member object type will be preserved and when deserializing, it will respect the
	/// original object type.
	///
	/// Without any SerializationBinders - when attempting to deserialize - Newtonsoft.Json won't be able to decipher what type the member classes are.
	/// In that particular scenario it will just make Util.JObject objects. This can be ok, but if you are expecting to receive the objects as their original type, this will fail.
	///
	/// Enforcement:
	/// You should register all types being serialized and deserialized. This class will strictly only allow types to be used if they are registered.
	/// For example - If you are attempting to deserialize into a class called "Happy" and the class is *not* present in the BoundTypes, it will assert and fail.
	/// This is to allow the user / client to always have complete control over their code even if the server sends unexpected types.
	/// </summary>
	public class SerializedTypeBinder : SerializationBinder
	{
		/// <summary>
		/// All binder instances share the static BoundTypes map, so registration is global and not
		/// per serializer.
		/// </summary>
		public SerializedTypeBinder() { }
		
		/// <summary>
		/// Registers a C# type.
		/// </summary>
		/// <param name="t">T</param>
		public static void RegisterType (Type t)
		{
			// Types are keyed by their short Name, not by namespace or assembly. Two types with
			// the same Name overwrite each other, and the last one registered wins.
			RegisterType (t.Name, t);
		}
		
		/// <summary>
		/// Registers a C# type with its class name as a string and its C# Type.
		/// </summary>
		public static void RegisterType (string name, Type t)
		{
			// The indexer replaces any earlier entry with this name instead of throwing on
			// duplicates.
			BoundTypes[name] = t;
		}
		
		public static JsonSerializerSettings MakeJsonSerializerSettings ()
		{
			SerializedTypeBinder binder = new SerializedTypeBinder ();
			JsonSerializerSettings settings = new JsonSerializerSettings
			{
				TypeNameHandling = TypeNameHandling.Auto,
				Binder = binder,
			};
			return settings;
		}
		
		/// <summary>
		/// assemblyName is ignored, and only typeName is looked up. An unregistered name makes the
		/// dictionary indexer throw KeyNotFoundException, which aborts deserialization.
		/// </summary>
		public override Type BindToType (string assemblyName, string typeName)
		{
			return BoundTypes[typeName];
		}

		/// <summary>
		/// Writes a registered type under the name it was registered with, which BindToType looks up.
		/// </summary>
		public override void BindToName (Type serializedType, out string assemblyName, out string typeName)
		{
			assemblyName = null;
			typeName = null;
			foreach (KeyValuePair<string, Type> bound in BoundTypes)
			{
				if (bound.Value == serializedType)
				{
					typeName = bound.Key;
				}
			}
		}
	
		private static Dictionary<string, Type> BoundTypes = new Dictionary<string, Type> ();
	}
}
