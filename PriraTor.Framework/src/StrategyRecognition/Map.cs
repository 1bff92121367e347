/*
 * A one-to-one map read in both directions: StrategyAssigner keeps strategy names by spread type in it.
 */
using System.Collections.Generic;

namespace PriraTor.StrategyRecognition
{
    public class Map<T1, T2>
    {
        public Dictionary<T1, T2> Forward { get; } = new Dictionary<T1, T2>();
        public Dictionary<T2, T1> Reverse { get; } = new Dictionary<T2, T1>();

        public void Add(T1 t1, T2 t2)
        {
            Forward.Add(t1, t2);
            Reverse.Add(t2, t1);
        }
    }
}
