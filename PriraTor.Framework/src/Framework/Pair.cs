/*
 * An immutable pair of values that compares by both components, with a debugger view and a string
 * form that show them as op and equity.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PriraTor.Framework.ModelExtension;
using PriraTor.ObjectModel;

namespace PriraTor.Framework
{
    [DebuggerDisplay("{{ op = {_o}, equity = {_eq} }}")]
    internal sealed class Pair<O, EQ>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly O _o;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly EQ _eq;

        [DebuggerHidden]
        public Pair(O op, EQ equity)
        {
            _o = op;
            _eq = equity;
        }

        public O Op()
        {
            return this._o;
        }

        public EQ Eq()
        {
            return this._eq;
        }

        [DebuggerHidden]
        public override bool Equals(object obj)
        {
            // The as-cast yields null for null or for any other type, including a Pair with
            // different type arguments, so those compare unequal.
            var other = (obj as Pair<O, EQ>);
            if (other is null)
            {
                return false;
            }
            
            return EqualityComparer<O>.Default.Equals(_o, other._o) && EqualityComparer<EQ>.Default.Equals(this._eq, other._eq);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Mixes the first component's hash with a multiplier before adding the second, so
            // swapping the values usually changes the result. A null component hashes as zero
            // through the default comparer.
            int hashCode = -1816401962;
            hashCode = (hashCode + EqualityComparer<O>.Default.GetHashCode(this._o)) * -1521134295;
            hashCode += EqualityComparer<EQ>.Default.GetHashCode(this._eq);

            return hashCode;
        }

        [DebuggerHidden]
        public override string ToString()
        {
            return $"{{ op = {_o}, equity = {_eq} }}";
        }
    }
}
