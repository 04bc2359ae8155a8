using System;
using System.Reflection;

namespace VH.Tests
{
	// Reads the program's private fields by name: an object's, or a type's static ones.
	public static class TestUtil
	{
		public static T Get<T>(object target, string field)
		{
			var t = target as Type ?? target.GetType();
			FieldInfo f = null;
			for (; f == null && t != null; t = t.BaseType)
				f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			return (T)f.GetValue(target is Type ? null : target);
		}

		// The program's component of that type, also on a hidden page.
		public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindAnyObjectByType<T>(UnityEngine.FindObjectsInactive.Include);
	}
}
