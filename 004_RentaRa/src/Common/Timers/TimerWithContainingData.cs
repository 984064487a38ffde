/*
 * Extends System.Timers.Timer with one reference-type object attached at construction. Its dispose
 * path drops that object and records that disposal happened.
 */
using System;
using System.Timers;

namespace RentaRa.Common.Timers {
    public class TimerWithContainingData<T> : Timer where T : class {
        private bool _isDisposed;
        public T ContainingData { get; private set; }

        public TimerWithContainingData(double interval, T argObject) {
            this.Interval = interval;
            this.ContainingData = argObject;
        }

        ~TimerWithContainingData() {
            Dispose(false);
        }

        public new void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The attached data is cleared only on explicit disposal, not from the finalizer. The flag
        /// makes any repeated call a no-op.
        /// </summary>
        protected new virtual void Dispose(bool disposing) {
            if (!this._isDisposed) {
                if (disposing) {
                    this.ContainingData = default(T);
                    
                }
                base.Dispose(true);

                this._isDisposed = true;
            }
        }

        /// <summary>
        /// Reports whether this class's own Dispose(bool) has already run.
        /// </summary>
        public bool IsDisposed() {
            return this._isDisposed;
        }
    }
}
