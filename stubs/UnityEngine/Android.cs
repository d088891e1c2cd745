// Stand-in for the Unity engine: AndroidJavaObject and AndroidJavaClass, a device that keeps objects and calls, prints void calls and started intents.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public static readonly List<AndroidJavaObject> Objects = new List<AndroidJavaObject>();

        public readonly List<KeyValuePair<string, object[]>> Calls = new List<KeyValuePair<string, object[]>>();
        private readonly string _description;

        /// <summary>
        /// Creates no Java object: the instance is only added to Objects and described by its
        /// constructor call, whereas Unity throws for a class name that Java does not know.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
            : this(className, className + "(" + Join(args) + ")", true)
        {
        }

        internal AndroidJavaObject(string className, string description, bool described)
        {
            ClassName = className;
            _description = description;
            Objects.Add(this);
        }

        public string ClassName { get; }

        /// <summary>
        /// Records and prints the call instead of calling the Java method as Unity does; a
        /// startActivity given an intent prints that intent's recorded action, type, extras and
        /// flags.
        /// </summary>
        public void Call(string methodName, params object[] args)
        {
            Calls.Add(new KeyValuePair<string, object[]>(methodName, args));
            if (methodName == "startActivity" && args.Length > 0 && args[0] is AndroidJavaObject intent)
            {
                Console.WriteLine("startActivity: " + intent.Describe());
            }
            else
            {
                Console.WriteLine("Java: " + this + "." + methodName + "(" + Join(args) + ")");
            }
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Calls.Add(new KeyValuePair<string, object[]>(methodName, args));
            return Answer<T>(methodName, args);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Call(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Call<T>(methodName, args);
        }

        // Strings answer the field's name, numbers 0, booleans true, objects a new object of the class.
        public T GetStatic<T>(string fieldName)
        {
            return Answer<T>(fieldName, null);
        }

        private T Answer<T>(string name, object[] args)
        {
            object value = default(T);
            if (typeof(T) == typeof(string))
            {
                value = name;
            }
            else if (typeof(T) == typeof(bool))
            {
                value = true;
            }
            else if (typeof(T) == typeof(AndroidJavaObject))
            {
                value = new AndroidJavaObject(ClassName, ClassName + "." + name + (args == null ? "" : "(" + Join(args) + ")"), true);
            }
            return (T)value;
        }

        private string Describe()
        {
            var action = Calls.LastOrDefault(c => c.Key == "setAction").Value;
            var type = Calls.LastOrDefault(c => c.Key == "setType").Value;
            var extras = Calls.Where(c => c.Key == "putExtra").Select(c => c.Value[0] + "=" + c.Value[1]);
            var flags = Calls.Where(c => c.Key == "addFlags" || c.Key == "setFlags").Select(c => c.Value[0]);
            return "action=" + (action == null ? "" : action[0]) + " type=" + (type == null ? "" : type[0])
                + " extras={" + string.Join(", ", extras) + "} flags=" + string.Join("|", flags);
        }

        private static string Join(object[] args)
        {
            return args == null ? "" : string.Join(", ", args.Select(a => a is string s ? "\"" + s + "\"" : Convert.ToString(a)));
        }

        public override string ToString()
        {
            return _description;
        }

        /// <summary>
        /// Empty; Unity's Dispose releases the Java reference.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, className, true)
        {
        }
    }
}
