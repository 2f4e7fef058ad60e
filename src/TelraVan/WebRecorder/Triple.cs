using System;

namespace TelraVan.WebRecorder
{
    /// <summary>
    /// Three values returned or queued together; read them as Item1, Item2 and Item3.
    /// </summary>
    public class Triple<T1, T2, T3> : Tuple<T1, T2, T3>
    {
        public Triple(T1 item1, T2 item2, T3 item3) : base(item1, item2, item3)
        {
        }
    }
}
