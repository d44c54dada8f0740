/*
 * Static helpers and extension methods for Unity scenes: saving textures as PNG, adjusting alpha
 * and sorting order on child sprites, copying and randomizing vectors, formatting seconds as a
 * time, and listing the call stack. ThreadSafeRandom gives each thread its own lazily created
 * System.Random, which the in-place list shuffle draws from; the other random helpers use
 * UnityEngine.Random.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Util {
	public class Utility
	{
		public static void SaveAsFile(Texture2D _texture, String filePath)
		{
			var bytes = _texture.EncodeToPNG();
			System.IO.File.WriteAllBytes(filePath, bytes);
		}		
		/// <summary>
		/// Adds the offset to the alpha of each sprite on the object and its children, then clamps
		/// it: alpha 0.8 with offset 0.5 and range 0 to 1 becomes 1.
		/// </summary>
		public static void modifyU2DSpriteAlpha(
			GameObject _parent,
			float _alphaOffset,
			float _clampMin,
			float _clampMax
		)
		{
			SpriteRenderer[] components = _parent.GetComponentsInChildren<SpriteRenderer>();
			int len = components.GetLength(0);
			for (int i = 0; i < len; i++)
			{
				// Color is a struct, so the copy is changed and then written back.
				Color color = components[i].color;					
				color.a = Mathf.Clamp(color.a + _alphaOffset, _clampMin, _clampMax);
				components[i].color = color;
			}
		}
		
		public static void bringSpriteTo(GameObject _target, int _level = 999) {
			var renderer = _target.GetComponentsInChildren<SpriteRenderer>();
			var len = renderer.GetLength(0);
			for (int i = 0; i < len; i++)
			{
				renderer[i].sortingOrder = _level;
			}
		}
		
		public static Vector2 cloneVector(Vector2 _vec) {
			return new Vector2(_vec.x, _vec.y);
		}
		
		public static Vector3 cloneVector(Vector3 _vec) {
			return new Vector3(_vec.x, _vec.y, _vec.z);
		}
		/// <summary>
		/// _into arrives as a copy, so only the returned vector carries the values.
		/// </summary>
		public static Vector3 cloneVectorInto(Vector3 _vec, Vector3 _into) {
			_into.Set(_vec.x,_vec.y,_vec.z);
			return _into;
		}
		/// <summary>
		/// Splits the time into minutes, seconds and a two-digit fraction: 125.37 floors to 125,
		/// giving sec 5, min 2 and a remainder of 0.37; that formats as "0.37", and the characters
		/// from index 2 give "02:05:37".
		/// </summary>
		public static string formatMMSSMS(float _timeInSeconds, string _delimiter = ":") {
			int floored = (int)Mathf.Floor(_timeInSeconds);
			int sec = floored % 60;
			int min = (floored-sec)/60;
			float restInSeconds = _timeInSeconds - floored;
			string ms = (restInSeconds).ToString("F2").Substring(2,2);
			return min.ToString("D2") + _delimiter + sec.ToString("D2") + _delimiter + ms;
		}
		
		public static string getStackTrace() {
			string output = string.Empty;
			var st = new System.Diagnostics.StackTrace();
			var frames = st.GetFrames();
			foreach (var frame in frames) {
				output +=  frame.GetFileName() + ':' + frame.GetMethod() + "\t\r\n";
			}
			return output;
        }
		
		public static Vector2 randomRange(Vector2 _min, Vector2 _max) {
			Vector2 vec = new Vector2();
			vec.x = UnityEngine.Random.Range(_min.x, _max.x);
			vec.y = UnityEngine.Random.Range(_min.y, _max.y);
			return vec;
		}
		
		public static Vector3 randomRange(Vector3 _min, Vector3 _max) {
			Vector3 vec = new Vector3();
			vec.x = UnityEngine.Random.Range(_min.x, _max.x);
			vec.y = UnityEngine.Random.Range(_min.y, _max.y);
			vec.z = UnityEngine.Random.Range(_min.z, _max.z);
			return vec;
		}
	}

	// list shuffle
	public static class ThreadSafeRandom
	{
		[ThreadStatic]
		private static System.Random Local;
	
		public static System.Random ThisThreadsRandom
		{
			// Seeded from the tick count and the thread id so that threads started in the same
			// tick get different sequences; unchecked lets the product wrap instead of throwing.
			get { return Local ?? (Local = new System.Random(unchecked(Environment.TickCount * 31 + System.Threading.Thread.CurrentThread.ManagedThreadId))); }
		}
	}

	static class ClassExtensions
	{
		/// <summary>
		/// Shuffles in place: walking n down from the end, each slot swaps with a random index from
		/// 0 to n inclusive; lists of zero or one element are left unchanged.
		/// </summary>
		public static void Shuffle<T>(this IList<T> list)
		{
			int n = list.Count;
			while (n > 1)
			{
				n--;
				int k = ThreadSafeRandom.ThisThreadsRandom.Next(n + 1);
				T value = list[k];
				list[k] = list[n];
				list[n] = value;
			}
		}

		/// <summary>
		/// The angle is in radians; Vector2 is a value type, so both branches return a new value
		/// and the caller's vector is unchanged. Rotating (1,0) by π/2 gives about (0,1).
		/// </summary>
		public static Vector2 rotate(this Vector2 _vec, float _angle, bool _makeNew=false)
		{
			float sin = Mathf.Sin(_angle);
        	float cos = Mathf.Cos(_angle);
			float tx = _vec.x;
			float ty = _vec.y;
			float xn = (tx * cos) - (ty * sin);
			float yn = (tx * sin) + (ty * cos);
			if (_makeNew) {
				return new Vector2(xn, yn);
			} else {
				_vec.x = xn;
				_vec.y = yn;
				return _vec;
			}

		}

		public static Vector3 clone(this Vector3 _vec) {
			return new Vector3(_vec.x, _vec.y, _vec.z);
		}

		public static Vector3 randomPoint(this Bounds _b)
		{
			var vec = new Vector3();
			vec.x = UnityEngine.Random.Range(_b.min.x, _b.max.x);
			vec.y = UnityEngine.Random.Range(_b.min.y, _b.max.y);
			vec.z = UnityEngine.Random.Range(_b.min.z, _b.max.z);
			return vec;
		}

        public static void destroyAllChildren(this Transform _t)
        {
            var childCount = _t.childCount;
			// Counts down so each index stays valid for the children that remain.
			for (int i = childCount-1; i >= 0; i--) {
				GameObject.Destroy(_t.GetChild(i).gameObject);
			}
        }
	}
}
