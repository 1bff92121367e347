/*
 * A stack that always starts with a default value at the bottom. CreateNewScope pushes a value,
 * and disposing the returned handle pops it, so Current holds that value for the length of a using
 * block.
 */
using System;
using System.Collections.Generic;

namespace MT4_Connector
{
    public class Scope<T> : Stack<T> where T : new()
    {
        public Scope()
        {
            this.Push(new T());
        }

        public T Current => this.Peek();

        public IDisposable CreateNewScope()
        {
            return new ScopeActuator<T>(this);
        }
        public IDisposable CreateNewScope(T value)
        {
            return new ScopeActuator<T>(this, value);
        }

        class ScopeActuator<T2> : IDisposable where T2 : new()
        {
            private readonly Scope<T2> _Scope;
            /// <summary>
            /// Pops whatever is on top, so handles must be disposed in the reverse order of their
            /// creation.
            /// </summary>
            void IDisposable.Dispose()
            {
                this._Scope.Pop();
            }

            public ScopeActuator(Scope<T2> scope) : this(scope, new T2())
            {              
            }

            public ScopeActuator(Scope<T2> scope, T2 value)
            {
                this._Scope = scope;
                this._Scope.Push(value);
            }
        }
    }
}
