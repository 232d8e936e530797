/*
 * Wraps System.WeakReference with a typed Target, cast to T.
 */
using System;
using System.Diagnostics;

namespace Valsato.Core
{
    public class WeakReference<T> where T : class
    {
        private System.WeakReference _weakRef;

        [DebuggerStepThrough]
        public WeakReference(T target)
        {
            _weakRef = new System.WeakReference(target);
        }

        [DebuggerStepThrough]
        public WeakReference(T target, bool trackResurrection)
        {
            _weakRef = new System.WeakReference(target, trackResurrection);
        }

        public bool IsAlive
        {
            [DebuggerStepThrough]
            get { return _weakRef.IsAlive; }
        }

        public T Target
        {
            // Yields null once the target is collected. IsAlive can turn false right after it is
            // checked, so callers should read Target once and test it for null.
            [DebuggerStepThrough]
            get { return (T) _weakRef.Target; }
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
