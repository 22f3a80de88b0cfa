// Stand-in for RDS, the Random Distribution System (rds): tables that draw Count entries by weighted probability.
using System.Collections.Generic;
using System.Reflection;

namespace rds
{
    public interface IRDSObject
    {
        double Probability { get; set; }
        bool Unique { get; set; }
        bool Always { get; set; }
        bool Enabled { get; set; }
    }

    public interface IRDSTable : IRDSObject
    {
        IEnumerable<IRDSObject> Result { get; }
    }

    public class RDSTable : IRDSTable
    {
        readonly List<IRDSObject> mContents;

        public RDSTable(IEnumerable<IRDSObject> contents, int count, double probability, bool unique, bool always, bool enabled)
        {
            mContents = contents != null ? new List<IRDSObject>(contents) : new List<IRDSObject>();
            Count = count;
            Probability = probability;
            Unique = unique;
            Always = always;
            Enabled = enabled;
        }

        public double Probability { get; set; }
        public bool Unique { get; set; }
        public bool Always { get; set; }
        public bool Enabled { get; set; }
        public int Count { get; set; }

        // Always entries first (once each), then weighted draws up to Count; a Unique entry at most once.
        public IEnumerable<IRDSObject> Result
        {
            get
            {
                // The result is built without raising any of the library's pre-evaluation, hit or
                // post-evaluation events.
                List<IRDSObject> result = new List<IRDSObject>();
                List<IRDSObject> pool = new List<IRDSObject>();
                int drawn = 0;
                foreach (IRDSObject o in mContents)
                {
                    if (o == null || !o.Enabled)
                    {
                        continue;
                    }
                    if (o.Always)
                    {
                        Add(result, o);
                        drawn++;
                    }
                    else
                    {
                        pool.Add(o);
                    }
                }
                for (; drawn < Count && pool.Count > 0; drawn++)
                {
                    double total = 0;
                    foreach (IRDSObject o in pool)
                    {
                        total += o.Probability;
                    }
                    if (total <= 0)
                    {
                        break;
                    }
                    // Draws use UnityEngine.Random here; the library uses its own RDSRandom.
                    double r = UnityEngine.Random.Range(0f, 1f) * total;
                    int i = 0;
                    while (i < pool.Count - 1 && (r -= pool[i].Probability) >= 0)
                    {
                        i++;
                    }
                    IRDSObject hit = pool[i];
                    if (hit.Unique)
                    {
                        pool.RemoveAt(i);
                    }
                    Add(result, hit);
                }
                return result;
            }
        }

        static void Add(List<IRDSObject> result, IRDSObject o)
        {
            if (o is IRDSTable t)
            {
                result.AddRange(t.Result);
                return;
            }
            PropertyInfo value = o.GetType().GetProperty("Value", BindingFlags.Public | BindingFlags.Instance);
            if (value == null || value.GetValue(o) != null)
            {
                result.Add(o);
            }
        }
    }
}
