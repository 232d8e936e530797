/*
 * Wraps the non-generic System.WeakReference so callers get and set a typed target without
 * casting, forwarding every member to the one wrapped instance.
 */
using System;
using System.Diagnostics;

namespace Valsato.TeamSystem
{
	[Serializable]
	public class WeakReference<T>
	{
		private readonly WeakReference _weakRef;

		[DebuggerStepThrough]
		public WeakReference(T target)
		{
			_weakRef = new WeakReference(target);
		}

		[DebuggerStepThrough]
		public WeakReference(T target, bool trackResurrection)
		{
			_weakRef = new WeakReference(target, trackResurrection);
		}

		public bool IsAlive 
		{
			[DebuggerStepThrough]
			get { return _weakRef.IsAlive; }
		}
		
		/// <summary>
		/// Once the target is collected this returns null for reference types, so read it once and
		/// test the result rather than relying on an earlier IsAlive.
		/// </summary>
		public T Target
		{
			[DebuggerStepThrough]
			get { return (T)_weakRef.Target; }
			[DebuggerStepThrough]
			set { _weakRef.Target = value; }
		}

		public bool TrackResurrection
		{
			[DebuggerStepThrough]
			get { return _weakRef.TrackResurrection; }
		}
	}
}
