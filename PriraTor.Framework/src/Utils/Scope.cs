/*
 * A stack whose top entry is the current value, always starting with a default-constructed bottom
 * entry. CreateNewScope pushes a fresh or given value and returns a handle whose Dispose pops the
 * top, so nested using blocks restore the previous Current on exit. Handles must be disposed in
 * reverse order of creation, because Dispose removes whatever is on top.
 */
using System;
using System.Collections.Generic;

namespace PriraTor.Utils
{
    public class Scope<T> : Stack<T> where T : new()
    {
        public Scope()
        {
            // Gives Current a value before any scope is opened; without it Peek would throw on the
            // empty stack.
            Push(new T());            
        }

        public T Current => Peek();

        public IDisposable CreateNewScope() => new ScopeHandle<T>(this);

        public IDisposable CreateNewScope(T value) => new ScopeHandle<T>(this, value);

        private sealed class ScopeHandle<T1> : IDisposable where T1 : new()
        {
            private readonly Scope<T1> scope;

            public ScopeHandle(Scope<T1> scope)
            {
                this.scope = scope;
                scope.Push(new T1());
            }

            public ScopeHandle(Scope<T1> scope, T1 value)
            {
                this.scope = scope;
                scope.Push(value);
            }

            void IDisposable.Dispose()
            {
                var value = scope.Pop();
            }
        }
    }
}
