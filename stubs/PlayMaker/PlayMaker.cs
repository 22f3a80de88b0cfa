// Stand-in for PlayMaker (HutongGames.PlayMaker): named global variables, kept once created.
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
    public class FsmBool
    {
        public bool Value { get; set; }
    }

    public class FsmVariables
    {
        readonly Dictionary<string, FsmBool> mBools = new Dictionary<string, FsmBool>();

        public static FsmVariables GlobalVariables { get; } = new FsmVariables();

        /// <summary>
        /// Unknown names get a new stored FsmBool here; PlayMaker returns null.
        /// </summary>
        public FsmBool FindFsmBool(string name)
        {
            FsmBool b;
            if (!mBools.TryGetValue(name, out b))
            {
                mBools[name] = b = new FsmBool();
            }
            return b;
        }
    }
}

namespace HutongGames.PlayMaker.Actions
{
    internal class ActionsPlaceholder { }
}
