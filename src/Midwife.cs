/*
 * Creates a new GameObject with the given name, optionally parents its transform, then adds a
 * component of type T and returns that component.
 */
using UnityEngine;

namespace VH
{
	public class Midwife
	{
		public static T BirthObject<T>(string name) where T : Component
		{
			GameObject job = new GameObject(name);

			var midwife = job.AddComponent<T>();

			return midwife;
		}


		public static T BirthObject<T>(string name, Transform parent) where T : Component
		{
			GameObject job = new GameObject(name);

			job.transform.SetParent(parent);

			var midwife = job.AddComponent<T>();

			return midwife;
		}
	}
}
