using System;

namespace TelraVan.WebRecorder
{
    /// <summary>
    /// Two values returned together; read them as Item1 and Item2.
    /// </summary>
    public class Pair<T1, T2> : Tuple<T1, T2>
    {
        public Pair(T1 item1, T2 item2) : base(item1, item2)
        {
        }
    }
}
