// Stand-in for UniLua (Lua 5.2 in C#): its ILuaState stack API, run over the MoonSharp interpreter.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using MoonSharp.Interpreter.Loaders;

namespace UniLua
{
	public delegate int CSharpFunctionDelegate(ILuaState state);

	public enum LuaType
	{
		LUA_TNONE = -1, LUA_TNIL = 0, LUA_TBOOLEAN, LUA_TLIGHTUSERDATA, LUA_TNUMBER, LUA_TSTRING,
		LUA_TTABLE, LUA_TFUNCTION, LUA_TUSERDATA, LUA_TTHREAD,
	}

	public enum ThreadStatus
	{
		LUA_OK = 0, LUA_ERRRUN, LUA_ERRSYNTAX, LUA_ERRERR, LUA_ERRFILE,
	}

	public struct NameFuncPair
	{
		public string Name;
		public CSharpFunctionDelegate Func;

		public NameFuncPair(string name, CSharpFunctionDelegate func)
		{
			Name = name;
			Func = func;
		}
	}

	/// <summary>A script's text, read from any stream (UniLua's took only a FileStream).</summary>
	public class FileLoadInfo
	{
		public readonly string Text;

		public FileLoadInfo(Stream stream)
		{
			using (var reader = new StreamReader(stream, Encoding.UTF8, true))
				Text = reader.ReadToEnd();
		}
	}

	public interface ILuaState
	{
		int GetTop();
		void Pop(int n);

		LuaType Type(int index);
		bool IsString(int index);
		string ToString(int index);
		double ToNumber(int index);
		double ToNumberX(int index, out bool isnum);
		int ToInteger(int index);
		bool ToBoolean(int index);
		object ToUserData(int index);

		void PushNil();
		void PushNumber(double n);
		void PushInteger(int n);
		void PushString(string s);
		void PushBoolean(bool b);
		void PushLightUserData(object o);
		void PushCSharpFunction(CSharpFunctionDelegate f);

		void NewTable();
		void SetTable(int index);
		void GetField(int index, string key);
		bool Next(int index);
		void GetGlobal(string name);
		ThreadStatus PCall(int nargs, int nresults, int errfunc);

		void L_OpenLibs();
		void L_RequireF(string modname, CSharpFunctionDelegate openf, bool glb);
		void L_NewLib(NameFuncPair[] funcs);
		ThreadStatus L_DoString(string s);
		ThreadStatus L_DoFile(string filename);
		int L_Error(string fmt, params object[] args);
		void L_CheckType(int index, LuaType t);
		string L_CheckString(int index);
		double L_CheckNumber(int index);
	}

	public static class LuaAPI
	{
		public static ILuaState NewState()
		{
			return new LuaState();
		}
	}

	/// <summary>
	/// The Lua stack is a list of MoonSharp values; a C# function runs on a frame that starts at
	/// the first of its arguments (index 1) and returns its top n values.
	/// </summary>
	internal class LuaState : ILuaState
	{
		static readonly string[] TypeNames = { "no value", "nil", "boolean", "userdata", "number", "string", "table", "function", "userdata", "thread" };

		readonly Script script;
		readonly List<DynValue> stack = new List<DynValue>();
		int frameBase;          // stack position of index 1
		string funcName;        // name of the running library function, for argument errors

		static LuaState()
		{
			// MoonSharp takes the UnityEngine stand-in for Unity and prints an error when its unused
			// Unity script loader finds no Resources.LoadAll; keep that out of the output.
			TextWriter output = Console.Out;
			Console.SetOut(TextWriter.Null);
			try {
				Script.DefaultOptions.ToString();
			}
			finally {
				Console.SetOut(output);
			}
		}

		public LuaState()
		{
			script = new Script(CoreModules.None);
			script.Options.ScriptLoader = new Loader();
			script.Options.DebugPrint = s => UnityEngine.Debug.Log(s);
			script.Options.UseLuaErrorLocations = true;
			script.Options.ColonOperatorClrCallbackBehaviour = ColonOperatorBehaviour.TreatAsColon;
		}

		// ---- stack ----

		int Abs(int index)
		{
			return index > 0 ? frameBase + index - 1 : stack.Count + index;
		}

		DynValue Get(int index)
		{
			int i = Abs(index);
			return i >= frameBase && i < stack.Count ? stack[i] : null;
		}

		DynValue At(int index)
		{
			DynValue v = Get(index);
			if (v == null)
				throw new ScriptRuntimeException("invalid stack index " + index);
			return v;
		}

		void Push(DynValue v)
		{
			stack.Add(Norm(v));
		}

		DynValue PopValue()
		{
			DynValue v = stack[stack.Count - 1];
			stack.RemoveAt(stack.Count - 1);
			return v;
		}

		static DynValue Norm(DynValue v)
		{
			if (v == null || v.Type == DataType.Void)
				return DynValue.Nil;
			if (v.Type == DataType.Tuple)
				return v.Tuple.Length > 0 ? Norm(v.Tuple[0]) : DynValue.Nil;
			return v;
		}

		static void Flatten(DynValue v, List<DynValue> into)
		{
			if (v == null || v.Type == DataType.Void)
				return;
			if (v.Type == DataType.Tuple) {
				for (int i = 0; i < v.Tuple.Length; i++) {
					if (i == v.Tuple.Length - 1)
						Flatten(v.Tuple[i], into);
					else
						into.Add(Norm(v.Tuple[i]));
				}
			}
			else {
				into.Add(v);
			}
		}

		public int GetTop()
		{
			return stack.Count - frameBase;
		}

		public void Pop(int n)
		{
			stack.RemoveRange(stack.Count - n, n);
		}

		// ---- access ----

		public LuaType Type(int index)
		{
			DynValue v = Get(index);
			if (v == null)
				return LuaType.LUA_TNONE;
			switch (v.Type) {
			case DataType.Boolean: return LuaType.LUA_TBOOLEAN;
			case DataType.Number: return LuaType.LUA_TNUMBER;
			case DataType.String: return LuaType.LUA_TSTRING;
			case DataType.Table: return LuaType.LUA_TTABLE;
			case DataType.Function:
			case DataType.ClrFunction: return LuaType.LUA_TFUNCTION;
			case DataType.Thread: return LuaType.LUA_TTHREAD;
			case DataType.UserData:
				return v.UserData.Descriptor == LightUserData.Descriptor ? LuaType.LUA_TLIGHTUSERDATA : LuaType.LUA_TUSERDATA;
			default: return LuaType.LUA_TNIL;
			}
		}

		static string TypeName(LuaType t)
		{
			return TypeNames[(int)t + 1];
		}

		public bool IsString(int index)
		{
			LuaType t = Type(index);
			return t == LuaType.LUA_TSTRING || t == LuaType.LUA_TNUMBER;
		}

		/// <summary>As lua_tolstring: a number is converted to a string in place; other non-strings give null.</summary>
		public string ToString(int index)
		{
			DynValue v = Get(index);
			if (v == null)
				return null;
			if (v.Type == DataType.String)
				return v.String;
			if (v.Type != DataType.Number)
				return null;
			string s = v.CastToString();
			stack[Abs(index)] = DynValue.NewString(s);
			return s;
		}

		public double ToNumber(int index)
		{
			bool isnum;
			return ToNumberX(index, out isnum);
		}

		public double ToNumberX(int index, out bool isnum)
		{
			DynValue v = Get(index);
			double? n = v == null ? null : v.CastToNumber();
			isnum = n.HasValue;
			return n ?? 0;
		}

		public int ToInteger(int index)
		{
			return (int)ToNumber(index);
		}

		public bool ToBoolean(int index)
		{
			DynValue v = Get(index);
			return v != null && v.CastToBool();
		}

		public object ToUserData(int index)
		{
			DynValue v = Get(index);
			return v != null && v.Type == DataType.UserData ? v.UserData.Object : null;
		}

		// ---- push ----

		public void PushNil()
		{
			stack.Add(DynValue.Nil);
		}

		public void PushNumber(double n)
		{
			stack.Add(DynValue.NewNumber(n));
		}

		public void PushInteger(int n)
		{
			stack.Add(DynValue.NewNumber(n));
		}

		public void PushString(string s)
		{
			stack.Add(s == null ? DynValue.Nil : DynValue.NewString(s));
		}

		public void PushBoolean(bool b)
		{
			stack.Add(DynValue.NewBoolean(b));
		}

		public void PushLightUserData(object o)
		{
			stack.Add(LightUserData.Create(o));
		}

		public void PushCSharpFunction(CSharpFunctionDelegate f)
		{
			// Functions pushed this way carry no name, so their argument errors leave out the "to
			// 'name'" part that Lua would fill in from the call.
			stack.Add(Callback(f, null));
		}

		// ---- tables ----

		public void NewTable()
		{
			stack.Add(DynValue.NewTable(script));
		}

		/// <summary>t[k] with the __index chain of tables (plain get on userdata gives an error).</summary>
		DynValue Index(DynValue t, DynValue key)
		{
			for (int loop = 0; loop < 100; loop++) {
				Table table = TableAt(t);
				DynValue v = table.RawGet(key);
				if (v != null && !v.IsNil())
					return v;
				Table mt = table.MetaTable;
				DynValue h = mt == null ? null : mt.RawGet("__index");
				if (h == null || h.IsNil())
					return DynValue.Nil;
				if (h.Type == DataType.Function || h.Type == DataType.ClrFunction)
					return Norm(script.Call(h, t, key));
				t = h;
			}
			throw new ScriptRuntimeException("loop in gettable");
		}

		static Table TableAt(DynValue t)
		{
			if (t.Type != DataType.Table)
				throw new ScriptRuntimeException("attempt to index a " + t.Type.ToString().ToLowerInvariant() + " value");
			return t.Table;
		}

		static void RawSet(Table t, DynValue key, DynValue value)
		{
			if (key.IsNil())
				throw new ScriptRuntimeException("table index is nil");
			t.Set(key, value);
		}

		public void SetTable(int index)
		{
			Table t = TableAt(At(index));
			DynValue value = PopValue();
			DynValue key = PopValue();
			// The store is raw: unlike lua_settable, a __newindex metamethod on the table is never
			// called, and only tables can be assigned into.
			RawSet(t, key, value);
		}

		public void GetField(int index, string key)
		{
			Push(Index(At(index), DynValue.NewString(key)));
		}

		/// <summary>Pops a key, pushes the next key and its value; false (nothing pushed) at the end.</summary>
		public bool Next(int index)
		{
			Table t = TableAt(At(index));
			TablePair? p = t.NextKey(PopValue());
			if (p == null)
				throw new ScriptRuntimeException("invalid key to 'next'");
			if (p.Value.Key == null || p.Value.Key.IsNil())
				return false;
			Push(p.Value.Key);
			Push(p.Value.Value);
			return true;
		}

		public void GetGlobal(string name)
		{
			// Reads the globals table raw, so unlike lua_getglobal, an __index metamethod set on
			// _G is not consulted.
			Push(script.Globals.Get(name));
		}

		// ---- calls ----

		DynValue Callback(CSharpFunctionDelegate f, string name)
		{
			return DynValue.NewCallback((ctx, args) => Invoke(f, name, args.GetArray()), name);
		}

		/// <summary>Runs f on a fresh frame holding args; returns its top results as a tuple.</summary>
		DynValue Invoke(CSharpFunctionDelegate f, string name, IList<DynValue> args)
		{
			int savedBase = frameBase, start = stack.Count;
			string savedName = funcName;
			foreach (DynValue a in args)
				stack.Add(Norm(a));
			frameBase = start;
			funcName = name;
			try {
				int n = Math.Min(f(this), stack.Count - start);
				if (n <= 0)
					return DynValue.Void;
				if (n == 1)
					return stack[stack.Count - 1];
				return DynValue.NewTuple(stack.GetRange(stack.Count - n, n).ToArray());
			}
			catch (InterpreterException) {
				throw;
			}
			catch (Exception e) {
				throw new ScriptRuntimeException(e.GetType().Name + ": " + e.Message);
			}
			finally {
				stack.RemoveRange(start, stack.Count - start);
				frameBase = savedBase;
				funcName = savedName;
			}
		}

		public ThreadStatus PCall(int nargs, int nresults, int errfunc)
		{
			int funcIndex = stack.Count - nargs - 1;
			DynValue fn = stack[funcIndex];
			DynValue[] args = stack.GetRange(funcIndex + 1, nargs).ToArray();
			DynValue handler = errfunc != 0 ? At(errfunc) : null;
			stack.RemoveRange(funcIndex, nargs + 1);
			int savedBase = frameBase;
			string savedName = funcName;
			var results = new List<DynValue>();
			try {
				Flatten(script.Call(fn, args), results);
			}
			catch (Exception e) {
				frameBase = savedBase;
				funcName = savedName;
				if (stack.Count > funcIndex)
					stack.RemoveRange(funcIndex, stack.Count - funcIndex);
				var ie = e as InterpreterException;
				DynValue msg = DynValue.NewString(ie != null && ie.DecoratedMessage != null ? ie.DecoratedMessage : e.Message);
				if (handler == null) {
					stack.Add(msg);
					return ThreadStatus.LUA_ERRRUN;
				}
				// The message handler runs only after the failed call has unwound, whereas Lua
				// calls it at the point of the error, so a traceback taken inside it no longer
				// shows the failing frames.
				try {
					stack.Add(Norm(script.Call(handler, msg)));
					return ThreadStatus.LUA_ERRRUN;
				}
				catch (Exception) {
					// When the handler itself fails, the original message is pushed, not Lua's own
					// "error in error handling" text.
					stack.Add(msg);
					return ThreadStatus.LUA_ERRERR;
				}
			}
			if (nresults >= 0) {
				while (results.Count < nresults)
					results.Add(DynValue.Nil);
				if (results.Count > nresults)
					results.RemoveRange(nresults, results.Count - nresults);
			}
			stack.AddRange(results);
			return ThreadStatus.LUA_OK;
		}

		// ---- auxiliary library ----

		Table Loaded()
		{
			DynValue package = script.Globals.Get("package");
			if (package.Type != DataType.Table) {
				package = DynValue.NewTable(script);
				script.Globals.Set("package", package);
			}
			DynValue loaded = package.Table.Get("loaded");
			if (loaded.Type != DataType.Table) {
				loaded = DynValue.NewTable(script);
				package.Table.Set("loaded", loaded);
			}
			return loaded.Table;
		}

		public void L_OpenLibs()
		{
			// Opens MoonSharp's complete module set rather than UniLua's libraries, so the
			// functions available to scripts and their behaviour follow MoonSharp.
			script.Globals.RegisterCoreModules(CoreModules.Preset_Complete);
			Loaded().Set("_G", DynValue.NewTable(script.Globals));
		}

		/// <summary>Calls openf(modname), stores its result in package.loaded (and the global when glb), leaves it on the stack.</summary>
		public void L_RequireF(string modname, CSharpFunctionDelegate openf, bool glb)
		{
			DynValue lib = Norm(Invoke(openf, modname, new[] { DynValue.NewString(modname) }));
			Loaded().Set(modname, lib);
			if (glb)
				script.Globals.Set(modname, lib);
			Push(lib);
		}

		public void L_NewLib(NameFuncPair[] funcs)
		{
			var t = new Table(script);
			foreach (NameFuncPair p in funcs)
				t.Set(p.Name, Callback(p.Func, p.Name));
			stack.Add(DynValue.NewTable(t));
		}

		ThreadStatus Load(string code, string chunkname)
		{
			try {
				stack.Add(script.LoadString(code, null, chunkname));
				return ThreadStatus.LUA_OK;
			}
			catch (InterpreterException e) {
				stack.Add(DynValue.NewString(e.DecoratedMessage ?? e.Message));
				return ThreadStatus.LUA_ERRSYNTAX;
			}
		}

		/// <summary>Reads the script through the game's LuaFile (a name like "a/b.lua").</summary>
		ThreadStatus L_LoadFile(string filename)
		{
			string text;
			try {
				text = LuaFile.OpenFile(filename).Text;
			}
			catch (Exception e) {
				stack.Add(DynValue.NewString("cannot open " + filename + ": " + e.Message));
				return ThreadStatus.LUA_ERRFILE;
			}
			return Load(text, filename);
		}

		public ThreadStatus L_DoString(string s)
		{
			// Unlike luaL_dostring, which names the chunk by the whole string, the chunk name is
			// cut to 40 characters followed by "...".
			ThreadStatus status = Load(s, s.Length > 40 ? s.Substring(0, 40) + "..." : s);
			return status != ThreadStatus.LUA_OK ? status : PCall(0, -1, 0);
		}

		public ThreadStatus L_DoFile(string filename)
		{
			ThreadStatus status = L_LoadFile(filename);
			return status != ThreadStatus.LUA_OK ? status : PCall(0, -1, 0);
		}

		/// <summary>Raises a Lua error (it never returns).</summary>
		public int L_Error(string fmt, params object[] args)
		{
			throw new ScriptRuntimeException(args == null || args.Length == 0 ? fmt : string.Format(fmt, args));
		}

		int TypeError(int narg, string expected)
		{
			return L_Error("bad argument #" + narg + (funcName != null ? " to '" + funcName + "'" : "") + " (" + expected + " expected, got " + TypeName(Type(narg)) + ")");
		}

		public void L_CheckType(int index, LuaType t)
		{
			if (Type(index) != t)
				TypeError(index, TypeName(t));
		}

		public string L_CheckString(int index)
		{
			string s = ToString(index);
			if (s == null)
				TypeError(index, "string");
			return s;
		}

		public double L_CheckNumber(int index)
		{
			bool isnum;
			double n = ToNumberX(index, out isnum);
			if (!isnum)
				TypeError(index, "number");
			return n;
		}

		/// <summary>require "x.y" reads "x/y.lua" through the game's LuaFile.</summary>
		class Loader : IScriptLoader
		{
			public string ResolveFileName(string filename, Table globalContext)
			{
				return filename;
			}

			public string ResolveModuleName(string modname, Table globalContext)
			{
				// package.path is not consulted: a module name maps only to this one file.
				string file = modname.Replace('.', '/') + ".lua";
				try {
					return LuaFile.Readable(file) ? file : null;
				}
				catch (Exception e) {
					throw new ScriptRuntimeException("module '" + modname + "': " + e.Message);
				}
			}

			public object LoadFile(string file, Table globalContext)
			{
				try {
					return LuaFile.OpenFile(file).Text;
				}
				catch (Exception e) {
					throw new ScriptRuntimeException("cannot read '" + file + "': " + e.Message);
				}
			}
		}
	}

	/// <summary>Light userdata: any C# object (or null) as a Lua value; the same object gives equal values.</summary>
	internal class LightUserData : IUserDataDescriptor
	{
		public static readonly LightUserData Descriptor = new LightUserData();

		public static DynValue Create(object o)
		{
			return UserData.Create(o, Descriptor);
		}

		public string Name { get { return "userdata"; } }
		public Type Type { get { return typeof(object); } }

		public DynValue Index(Script script, object obj, DynValue index, bool isDirectIndexing)
		{
			return null;
		}

		public bool SetIndex(Script script, object obj, DynValue index, DynValue value, bool isDirectIndexing)
		{
			return false;
		}

		public string AsString(object obj)
		{
			return "userdata: " + (obj == null ? "null" : obj.GetType().Name);
		}

		public DynValue MetaIndex(Script script, object obj, string metaname)
		{
			return null;
		}

		public bool IsTypeCompatible(Type type, object obj)
		{
			return obj != null && type.IsInstanceOfType(obj);
		}
	}
}
