// Stand-in for Android (Android.Runtime.GeneratedEnumAttribute), written for this app from its callers: a marker on
// parameters whose enum was generated from Java constants.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}
