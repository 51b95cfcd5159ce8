using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Small helpers used across the game.
public static class Extensions
{
	// Turns the vector about the Y axis by an angle in radians (positive = clockwise seen from above, as Unity turns).
	public static Vector3 RotateY(this Vector3 v, float angle)
	{
		float sin = Mathf.Sin(angle);
		float cos = Mathf.Cos(angle);
		return new Vector3(v.x * cos + v.z * sin, v.y, -v.x * sin + v.z * cos);
	}

	public static void SetLocalY(this Transform transform, float y)
	{
		Vector3 position = transform.localPosition;
		position.y = y;
		transform.localPosition = position;
	}

	public static void Shuffle<T>(this List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}

	// count distinct random ints from range.x (inclusive) to range.y (exclusive); fewer if the range is smaller.
	public static List<int> GetRandomInts(Vector2 range, int count)
	{
		List<int> pool = new List<int>();
		for (int i = (int)range.x; i < (int)range.y; i++)
			pool.Add(i);
		pool.Shuffle();
		if (count < pool.Count)
			pool.RemoveRange(count, pool.Count - count);
		return pool;
	}

	// Waits in real time, so it also runs out while the game is paused (Time.timeScale 0).
	// Called as Extensions.WaitForSeconds(1f) or 1f.WaitForSeconds(), inside StartCoroutine.
	public static IEnumerator WaitForSeconds(this float seconds)
	{
		float end = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < end)
			yield return null;
	}
}
