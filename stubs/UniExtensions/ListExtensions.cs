// Stand-in for UniExtensions: the list extension method called.
using System.Collections.Generic;

namespace UniExtensions
{
    public static class ListExtensions
    {
        public static T GetRandom<T>(this IList<T> list)
        {
            return list.Count == 0 ? default(T) : list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
