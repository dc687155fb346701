// Stand-in for UnityEngine (Unity engine): the Android Java bridge (AndroidJavaObject, AndroidJavaClass,
// AndroidJavaProxy, AndroidJNI). No Java runs; the calls the code makes are answered by method name.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A Java object. Calls are answered by method name: "getExternalStoragePath" gives
    /// Engine.DataPath, "hasExternalStoragePermission" gives true; any other call does nothing and
    /// gives the default value (null for objects). A static call with no answer is printed with its
    /// text arguments (the gallery saves).
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Answer<T>(methodName);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Debug.Log("Java " + methodName + " " + string.Join(" ", Array.FindAll(args, (object in_arg) => in_arg is string)));
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Answer<T>(methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            return default(T);
        }

        public void Dispose()
        {
        }

        private static T Answer<T>(string in_methodName)
        {
            object l_answer = null;
            if (in_methodName == "getExternalStoragePath")
            {
                l_answer = Application.persistentDataPath;
            }
            else if (in_methodName == "hasExternalStoragePermission")
            {
                l_answer = true;
            }
            return l_answer is T ? (T)l_answer : default(T);
        }
    }

    /// <summary>A Java class, for its static members.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    /// <summary>A C# object that implements a Java interface; Java would call its methods by name.</summary>
    public class AndroidJavaProxy
    {
        public readonly string javaInterface;

        public AndroidJavaProxy(string javaInterface)
        {
            this.javaInterface = javaInterface;
        }
    }

    /// <summary>The Java native interface.</summary>
    public static class AndroidJNI
    {
        /// <summary>
        /// A thread attached to the VM ends with the app, as on the phone, so it never holds the
        /// program open.
        /// </summary>
        public static int AttachCurrentThread()
        {
            System.Threading.Thread.CurrentThread.IsBackground = true;
            return 0;
        }

        public static int DetachCurrentThread()
        {
            return 0;
        }
    }
}
