using System;
using System.Collections.Generic;

namespace PriraTor.Utils
{
    /// <summary>
    /// Represents a stack of scopes.
    /// </summary>
    /// <typeparam name="T">The type of item to be scoped.</typeparam>
    public partial class Scope<T> : Stack<T> where T : new()
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Scope{T}"/> class.
        /// </summary>
        public Scope()
        {
            // One default item is pushed at the start, so Current always has a value unless the
            // caller pops it.
            Push(new T());
        }

        /// <summary>
        /// Gets the current scope.
        /// </summary>
        public T Current => Peek();

        /// <summary>
        /// Creates the new scope.
        /// </summary>
        /// <returns></returns>
        public IDisposable CreateNewScope()
        {
            // StackScope is constructed with a single argument here, and that constructor is
            // declared in the other part of this partial class.
            return new StackScope(this);
        }

        /// <summary>
        /// Creates the new scope.
        /// </summary>
        public IDisposable CreateNewScope(T value)
        {
            return new StackScope(this, value);
        }

        /// <summary>
        /// Represents the scope of the Scope class. No public members.
        /// </summary>
        private sealed partial class StackScope : IDisposable
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="StackScope"/> class.
            /// </summary>
            /// <param name="owner">The owner.</param>
            public StackScope(Scope<T> owner, T value)
            {
                _owner = owner;
                // Push here and Pop on Dispose keep scopes nested only if they are disposed in
                // reverse order; disposing twice pops twice.
                _owner.Push(value);
            }

            /// <summary>
            /// Performs application-defined tasks associated with freeing, releasing, or resetting
            /// unmanaged resources.
            /// </summary>
            void IDisposable.Dispose()
            {
                _owner.Pop();
            }

            /// <summary>
            /// The owner.
            /// </summary>
            private readonly Scope<T> _owner;
        }
    }
}
