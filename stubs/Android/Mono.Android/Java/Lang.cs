// Stands in for Mono.Android's Java.Lang binding (Object, Throwable and the exceptions, ICharSequence, Class):
// plain .NET types with the members this app and its start call.
using System;

namespace Java.Lang
{
    /// <summary>Base of every bound Java object; disposing it releases what the object holds.</summary>
    public class Object : IDisposable
    {
        public Object()
        {
        }

        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class Throwable : System.Exception
    {
        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }

        public Throwable(string message, System.Exception inner) : base(message, inner)
        {
        }
    }

    public class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }

        public Exception(string message, System.Exception inner) : base(message, inner)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message)
        {
        }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message)
        {
        }
    }

    /// <summary>Readable text, possibly with styles (see Android.Text.ISpanned).</summary>
    public interface ICharSequence
    {
        int Length();

        char CharAt(int index);
    }

    /// <summary>The Java class of a bound type; Name is the Java name, e.g. "android.nfc.tech.IsoDep".</summary>
    public sealed class Class : Object
    {
        private Class(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static Class FromType(Type type)
        {
            return new Class(type.Namespace.ToLowerInvariant() + "." + type.Name);
        }
    }
}
