using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The live MonoBehaviourSingleton instances, found in the scene.
/// </summary>
public static class MonoBehaviourSingletons
{
	/// <summary>
	/// Destroys every live singleton except the exceptions: its GameObject when destroyGameObjects, else the component.
	/// </summary>
	public static void DestroyAllInstances(bool destroyGameObjects, List<MonoBehaviour> exceptions)
	{
		foreach(MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			if(!IsSingleton(behaviour.GetType()) || exceptions.Contains(behaviour))
			{
				continue;
			}
			if(destroyGameObjects)
			{
				// a GameObject that also carries an exception stays; only this component goes
				bool keepsException = exceptions.Exists(exception => exception.gameObject == behaviour.gameObject);
				UnityEngine.Object.Destroy(keepsException ? (UnityEngine.Object)behaviour : behaviour.gameObject);
			}
			else
			{
				UnityEngine.Object.Destroy(behaviour);
			}
		}
	}

	public static bool IsSingleton(Type type)
	{
		for(Type t = type; t != null; t = t.BaseType)
		{
			if(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(MonoBehaviourSingleton<>))
			{
				return true;
			}
		}
		return false;
	}
}
