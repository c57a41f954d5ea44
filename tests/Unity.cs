using System.Reflection;
using Xunit;

// Native state is one per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

//! Plays the engine's part: creates a component and sends it its messages by name.
static class Unity
{
	public static T Create<T>() where T : new()
	{
		T component = new T();
		Send(component, "Awake");
		return component;
	}

	public static void Send(object component, string message)
	{
		component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(component, null);
	}
}
