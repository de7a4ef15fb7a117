/*
 * Static helpers for memory diagnostics: a used-memory figure from an Android Java plugin, the
 * byte length of an object graph after binary serialization, and a low-memory hook.
 */
using System;
using UnityEngine;

using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace SystemLibrary
{
	public class MemoryCheck
	{
		public static double ShowUsedMemory()
		{
			double memory = 0;
			using (var plugin = new AndroidJavaClass("com.solvarel.memorychecker.Main"))
			{
				memory = plugin.CallStatic<long>("getUsedMemorySize");
				memory *= 1024;  // return value is KB.
			}

			return memory;
		}

		public static long GetSerializedSize(object objGraph)
		{
			long retVal = 0;
			object graph = objGraph;
			using (Stream memory = new MemoryStream())
			{
				var formatter = new BinaryFormatter();
				// Throws, uncaught here, if any object in the graph isn't marked serializable.
				formatter.Serialize(memory, graph);
				retVal = memory.Length;
			}
			return retVal;
		}

		/// <summary>メモリ不足時の対応をする※Androidのみ</summary>
		public static void CallBackWhenLowMemory(Action action)
		{
			// Each call adds another handler; the lambda isn't stored, so it can't be removed
			// later.
			Application.lowMemory += () =>
			{
				if (action != null)
					action();
			};
		}
	}
}
