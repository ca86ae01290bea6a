// Stand-in for xLua (XLua): hotfix/code-gen markers, and LuaEnv running Lua text through LuaCSharp.
using System;
using System.Linq;
using System.Threading.Tasks;
using Lua;
using Lua.Standard;

namespace XLua
{
    public enum HotfixFlag { Stateless = 0 }
    public enum GenFlag { No = 0, GCOptimize = 1 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
    public class HotfixAttribute : Attribute
    {
        public HotfixFlag Flag { get; }
        public HotfixAttribute(HotfixFlag e = HotfixFlag.Stateless) { Flag = e; }
    }

    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface | AttributeTargets.Delegate | AttributeTargets.Property | AttributeTargets.Field)]
    public class LuaCallCSharpAttribute : Attribute
    {
        public GenFlag Flag { get; }
        public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No) { Flag = flag; }
    }

    /// <summary>A Lua table handed to DoString as the chunk's environment (the scripts pass null).</summary>
    public class LuaTable { }

    public class LuaEnv : IDisposable
    {
        LuaState state = LuaState.Create();

        public LuaEnv()
        {
            state.OpenStandardLibraries();
            // Lua's print goes to the Unity console, as xLua's does.
            state.Environment["print"] = new LuaFunction("print", (context, ct) =>
            {
                UnityEngine.Debug.Log("LUA: " + string.Join("\t", Enumerable.Range(0, context.ArgumentCount).Select(i => context.GetArgument(i).ToString())));
                return new ValueTask<int>(0);
            });
        }

        /// <summary>Runs the chunk to its end, synchronously, and gives back what it returned.</summary>
        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            if (state == null) throw new InvalidOperationException("LuaEnv disposed");
            LuaValue[] results = state.DoStringAsync(chunk, chunkName).AsTask().GetAwaiter().GetResult();
            return results.Select(v => (object)v).ToArray();
        }

        public void Dispose() { state = null; }
    }
}
