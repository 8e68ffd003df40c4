using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;

namespace Host
{
    /// <summary>
    /// Gives the game the static state of a freshly started process (each test, and the host's restart):
    /// the game keeps much of its state in statics, and all runs share one process. A second copy of the
    /// game's assemblies, loaded apart, shows the initial values; the live statics are set back to them.
    /// </summary>
    public static class FreshStatics
    {
        static readonly string[] assemblies = { "Game", "Stubs" };
        static List<(FieldInfo live, object initial)> initial;

        /// <param name="again">Reads the initial values anew: some come from PlayerPrefs, which a restart on this or another device has changed.</param>
        public static void Restore(bool again = false)
        {
            if (again || initial == null) initial = Capture();
            foreach (var (field, value) in initial)
            {
                if (value == Keep) continue;
                object fresh = value is StaticMethod m ? Delegate.CreateDelegate(field.FieldType, field.DeclaringType.Assembly.GetType(m.type), m.name) : Fresh(field.FieldType, value);
                if (!field.IsInitOnly) field.SetValue(null, fresh);
                else if (field.GetValue(null) is IList list && !(list is Array)) list.Clear();
                else if (field.GetValue(null) is IDictionary dict) dict.Clear();
            }
            UnityEngine.Application.OpenedUrls.Clear();
        }

        static List<(FieldInfo, object)> Capture()
        {
            string dir = Path.GetDirectoryName(typeof(FreshStatics).Assembly.Location);
            var context = new AssemblyLoadContext("pristine", true);
            context.Resolving += (c, name) => File.Exists(Path.Combine(dir, name.Name + ".dll")) ? c.LoadFromAssemblyPath(Path.Combine(dir, name.Name + ".dll")) : null;
            var found = new List<(FieldInfo, object)>();
            foreach (string name in assemblies)
            {
                Assembly pristine = context.LoadFromAssemblyPath(Path.Combine(dir, name + ".dll"));
                Assembly live = Assembly.Load(new AssemblyName(name));
                foreach (Type type in pristine.GetTypes().Where(t => !t.IsGenericTypeDefinition))
                {
                    Type liveType = live.GetType(type.FullName);
                    if (liveType == null) continue;
                    try { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle); }
                    catch (TypeInitializationException) { continue; }
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsLiteral) continue;
                        FieldInfo lf = liveType.GetField(f.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                        if (lf != null) found.Add((lf, Snapshot(f.GetValue(null))));
                    }
                }
            }
            context.Unload();
            return found;
        }

        // What can be carried across: plain values as they are; an engine object or a filled table stays
        // as the live one holds it; a delegate of a static method as that method of the live type; anything
        // else as its kind, made anew.
        static readonly object Keep = new object();
        static object Snapshot(object v) => v == null || v is string || v.GetType().IsPrimitive || v is DateTime || v is decimal ? v
            : v.GetType().IsEnum ? Convert.ToInt64(v)
            : v is Delegate d && d.Target == null ? new StaticMethod { type = d.Method.DeclaringType.FullName, name = d.Method.Name }
            : v is UnityEngine.Object || Filled(v) ? Keep
            : new Kind { length = v is Array a ? a.Length : 0 };

        static bool Filled(object v) => v is IEnumerable e && e.Cast<object>().Any(x => x != null && !(x.GetType().IsValueType && x.Equals(Activator.CreateInstance(x.GetType()))));

        sealed class Kind { public int length; }
        sealed class StaticMethod { public string type, name; }

        static object Fresh(Type type, object snap)
        {
            if (snap is Kind k)
            {
                if (type.IsArray) return Array.CreateInstance(type.GetElementType(), k.length);
                if (type.IsValueType) return Activator.CreateInstance(type);
                ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                return ctor == null || type.IsAbstract ? null : ctor.Invoke(null);
            }
            if (snap is long l && type.IsEnum) return Enum.ToObject(type, l);
            return snap;
        }
    }
}
