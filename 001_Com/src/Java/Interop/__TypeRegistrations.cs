using System;
using Android.Runtime;

namespace Java.Interop {
	/// <summary>Acts as a registry to create proper managed instances from native instances.</summary>
	internal class __TypeRegistrations {
		public static void RegisterPackages ()
		{
			// Both arrays are empty, so this call registers no package mappings.
			TypeManager.RegisterPackages(
					new string[] {  },
					new Converter<string, Type> [] {  }
			);
		}
		
		static Type Lookup (string[] mappings, string javaType)
		{
			string t = TypeManager.LookupTypeMapping (mappings, javaType);
			// An unknown Java type gives null instead of throwing. Type.GetType also returns null
			// for a name it cannot load.
			if (t == null)
				return null;

			return Type.GetType (t);
		}
		
	}
}
