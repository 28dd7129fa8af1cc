// Stands in for Mono.Android's Android.Runtime (JavaList<T>, JniHandleOwnership).
using System.Collections.Generic;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    /// <summary>A list handed to Java (e.g. as an intent's parcelable array list).</summary>
    public class JavaList<T> : List<T>
    {
    }
}
