using System;

namespace Assets.BrateVex.Scripts.Infra
{
    /// <summary>
    /// A result that arrives later: coroutines poll IsFinished, or HasException when the work failed.
    /// </summary>
    public class Future
    {
        private Exception _exception;

        public bool IsFinished { get; private set; }

        public bool HasException { get { return _exception != null; } }

        public Exception Exception
        {
            get { return _exception; }
            set { _exception = value; }
        }

        public void SetAsFinished()
        {
            IsFinished = true;
        }

        public virtual void Reset()
        {
            IsFinished = false;
            _exception = null;
        }
    }

    public class Future<T> : Future
    {
        private T _value;

        /// <summary>
        /// Setting the value finishes the future.
        /// </summary>
        public T Value
        {
            get { return _value; }
            set
            {
                _value = value;
                SetAsFinished();
            }
        }

        public override void Reset()
        {
            base.Reset();
            _value = default(T);
        }
    }
}
