/*
 * Declares the three COM interfaces shared with the platform. The platform calls IInitDone and
 * ILanguageExtender on the add-in. AddIn casts the connection passed to Init to IAsyncEvent and
 * sends its events back through it.
 */
using System;
using System.Runtime.InteropServices;

namespace AddIn
{
    // The 1C:Enterprise platform's interfaces for a COM add-in. Their slots are fixed, so every
    // method stands here in the platform's order, whether the add-in calls it or not.

    [Guid("AB634001-F13D-11D0-A459-004095E1DAEA")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IInitDone
    {
        /// <summary>
        /// The connection arrives as an IDispatch, and AddIn.Init casts it to IAsyncEvent, so the
        /// object must implement that interface too.
        /// </summary>
        void Init([MarshalAs(UnmanagedType.IDispatch)] object connection);
        void Done();
        /// <summary>
        /// The array is filled in place. AddIn.GetInfo writes only element 0, so the array needs at
        /// least one element.
        /// </summary>
        void GetInfo([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref object[] info);
    }

    [Guid("AB634003-F13D-11D0-A459-004095E1DAEA")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ILanguageExtender
    {
        void RegisterExtensionAs([MarshalAs(UnmanagedType.BStr)] ref string extensionName);
        void GetNProps(ref int props);
        /// <summary>
        /// AddIn returns -1 when no name matches, ignoring case, so callers must check for a
        /// negative number before using it.
        /// </summary>
        void FindProp([MarshalAs(UnmanagedType.BStr)] string propName, ref int propNum);
        void GetPropName(int propNum, int propAlias, [MarshalAs(UnmanagedType.BStr)] ref string propName);
        void GetPropVal(int propNum, ref object propVal);
        void SetPropVal(int propNum, ref object propVal);
        void IsPropReadable(int propNum, ref bool propRead);
        void IsPropWritable(int propNum, ref bool propWrite);
        void GetNMethods(ref int pMethods);
        void FindMethod([MarshalAs(UnmanagedType.BStr)] string methodName, ref int methodNum);
        void GetMethodName(int methodNum, int methodAlias, [MarshalAs(UnmanagedType.BStr)] ref string methodName);
        void GetNParams(int methodNum, ref int pParams);
        void GetParamDefValue(int methodNum, int paramNum, ref object paramDefValue);
        void HasRetVal(int methodNum, ref bool retValue);
        /// <summary>
        /// Arguments come by position in one array of VARIANTs. AddIn reads one per parameter and
        /// converts each to that parameter's type.
        /// </summary>
        void CallAsProc(int methodNum, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref object[] pParams);
        void CallAsFunc(int methodNum, ref object retValue, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref object[] pParams);
    }

    [Guid("AB634004-F13D-11D0-A459-004095E1DAEA")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAsyncEvent
    {
        void SetEventBufferDepth(int depth);
        void GetEventBufferDepth(ref int depth);
        void ExternalEvent([MarshalAs(UnmanagedType.BStr)] string source, [MarshalAs(UnmanagedType.BStr)] string message, [MarshalAs(UnmanagedType.BStr)] string data);
        void CleanBuffer();
    }
}
