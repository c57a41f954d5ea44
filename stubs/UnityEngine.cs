// Stand-in for the Unity engine: only the types that src/ uses. The engine itself is not rebuilt.
using System;

namespace UnityEngine
{
	public class MonoBehaviour
	{
	}

	public class ScriptableObject
	{
	}
}

namespace AOT
{
	//! Marks a static method that native code calls back; it only matters to Mono's AOT compiler.
	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type)
		{
		}
	}
}
