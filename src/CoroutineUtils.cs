using System;
using System.Collections;

/// <summary>
/// steps for the scenes' long chains of waits and actions
/// </summary>
public static class CoroutineUtils
{
	/// <summary>
	/// runs the steps one after another, each to its end
	/// </summary>
	public static IEnumerator Chain(params IEnumerator[] steps)
	{
		foreach (IEnumerator step in steps)
		{
			yield return step;
		}
	}

	public static IEnumerator WaitForSeconds(float time)
	{
		yield return new UnityEngine.WaitForSeconds(time);
	}

	public static IEnumerator Do(Action action)
	{
		action();
		yield break;
	}
}
