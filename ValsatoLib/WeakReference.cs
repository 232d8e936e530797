/*
 * Typed view over System.WeakReference that casts Target to T. The target can still be collected,
 * so Target may become null once IsAlive turns false.
 */
using System;
using System.Diagnostics;

namespace ValsatoLib
{
	[Serializable]
	public class WeakReference<T>
	{
        private WeakReference _weakRef;
        
        [DebuggerStepThrough]
        public WeakReference(T target) { _weakRef = new WeakReference(target); }
	    
        [DebuggerStepThrough]
        public WeakReference(T target, bool trackResurrection)
	    { _weakRef = new WeakReference(target, trackResurrection); }

        public bool IsAlive { [DebuggerStepThrough] get { return _weakRef.IsAlive; } }

        /// <summary>
        /// For a reference type T, a collected target casts to null.
        /// </summary>
        public T Target { [DebuggerStepThrough] get { return (T) _weakRef.Target; } 
                          [DebuggerStepThrough] set { _weakRef.Target = value; } }

        public bool TrackResurrection { [DebuggerStepThrough] get { return _weakRef.TrackResurrection; } }
    }
}
