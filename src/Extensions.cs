/*
 * Small helpers that the scripts call as extension methods on arrays, vectors and transforms.
 */
using System;
using UnityEngine;

public static class Extensions
{
	/// <summary>
	/// Runs the action on every item, in order.
	/// </summary>
	public static void Map<T>(this T[] items, Action<T> action)
	{
		for (int i = 0; i < items.Length; i++)
		{
			action(items[i]);
		}
	}

	/// <summary>
	/// Shuffles the array in place.
	/// </summary>
	public static void Shuffle<T>(this T[] items)
	{
		for (int i = items.Length - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T tmp = items[i];
			items[i] = items[j];
			items[j] = tmp;
		}
	}

	public static T Last<T>(this T[] items)
	{
		return items[items.Length - 1];
	}

	/// <summary>
	/// Multiplies component by component.
	/// </summary>
	public static Vector2 Multiply(this Vector2 v, float x, float y)
	{
		return new Vector2(v.x * x, v.y * y);
	}

	public static void setLocalPositionZ(this Transform t, float z)
	{
		var p = t.localPosition;
		p.z = z;
		t.localPosition = p;
	}
}
