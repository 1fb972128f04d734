// Stand-in for the game engine (UnityEngine): MonoBehaviour, coroutines, Invoke and yield instructions.
// A plain stand-in: coroutines and invokes run on the player loop in PlayerLoop.cs over its
// simulated clock.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{

		public Coroutine StartCoroutine (IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException ("routine is null");
			if (!gameObject.activeInHierarchy) {
				Debug.LogError ("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return PlayerLoop.StartRoutine (this, routine, null);
		}
		public Coroutine StartCoroutine (string methodName) { return StartCoroutine (methodName, null); }
		public Coroutine StartCoroutine (string methodName, object value)
		{
			var routine = (IEnumerator)PlayerLoop.Call (this, methodName, value);
			// An inactive object makes this return null with no logged error, unlike the
			// IEnumerator overload above and unlike Unity, which logs that the coroutine couldn't
			// be started.
			if (routine == null || !gameObject.activeInHierarchy)
				return null;
			return PlayerLoop.StartRoutine (this, routine, methodName);
		}
		public void StopCoroutine (IEnumerator routine) { PlayerLoop.StopRoutines (this, c => c.routine == routine); }
		public void StopCoroutine (Coroutine routine) { PlayerLoop.StopRoutines (this, c => c == routine); }
		public void StopCoroutine (string methodName) { PlayerLoop.StopRoutines (this, c => c.methodName == methodName); }
		public void StopAllCoroutines () { PlayerLoop.StopRoutines (this, c => true); }

		public void Invoke (string methodName, float time) { PlayerLoop.AddInvoke (this, methodName, time, -1f); }
		public void CancelInvoke () { PlayerLoop.CancelInvokes (this, null); }
		public void CancelInvoke (string methodName) { PlayerLoop.CancelInvokes (this, methodName); }
		public bool IsInvoking () { return PlayerLoop.IsInvoking (this, null); }
		public bool IsInvoking (string methodName) { return PlayerLoop.IsInvoking (this, methodName); }

		public static void print (object message) { Debug.Log (message); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal string methodName;
		internal bool done;
		internal object waitFor;
		internal float resumeAt;
		internal bool endOfFrame;
		internal int stepFrame;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
