/*
 * Declares the callback signatures shared between a native IM/RTC library and managed code. Most
 * events come as a pair: an internal Cdecl delegate that takes raw pointers, and a public delegate
 * that takes managed strings, lists and wrapper types. Code that bridges the two must read each
 * pointer and build the managed values before it calls the public delegate. TlsCertPolicy is the
 * only non-delegate type.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
namespace ByteRTCWinCS
{
    /// <summary>
    /// The members take the implicit values 0 and 1, so reordering them changes their underlying
    /// integers.
    /// </summary>
    public enum TlsCertPolicy
    {
        KTlsCertPolicySecure,
        KTlsCertPolicyInsecureNoCheck,
    }

    /// <summary>
    /// Native code must call through the Cdecl convention. Any delegate instance handed to native
    /// code must stay referenced for as long as native code may call it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    unsafe internal delegate void RTCRegisterCallbackDelegate(int code, std.au* message, ulong* version);

    /// <summary>
    /// Version arrives as a ulong pointer in the native form but by value here, so the pointer must
    /// be dereferenced before forwarding.
    /// </summary>
    public delegate void RTCRegisterCallbackWrapper(int code, string message, ulong version);

    /// <summary>
    /// Unlike the register callback, code is passed by pointer and must be read before the int
    /// reaches the wrapper.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    unsafe internal delegate void RTCMessageAsyncCallbackDelegate(int* code, std.au* message, std.au* context, std.au* extra);

    public delegate void RTCMessageAsyncCallbackWrapper(int code, string message, string context, string extra);

    /// <summary>
    /// The native side passes response as the response slot and takes back a pointer, so the managed
    /// handler's returned wrapper must be written into response before it is returned.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    unsafe internal delegate RTCOnRecvResponse* RTCOnMessageCallbackDelegate(RTCOnRecvResponse* response, RTCMessageData* data);

    public delegate RTCOnRecvResponseWrapper RTCOnMessageCallbackWrapper(RTCMessageDataWrapper data);

    /// <summary>
    /// Uses the same response-slot contract described for the message callback.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    unsafe internal delegate RTCInviteResponse* RTCOnInviteCallbackDelegate(RTCInviteResponse* response, RTCInviteData* data);

    public delegate RTCInviteResponseWrapper RTCOnInviteCallbackWrapper(RTCInviteDataWrapper data);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    unsafe internal delegate RTCOnRecvResponse* RTCOnByeCallbackDelegate(RTCOnRecvResponse* response, RTCUidData* data);

    public delegate RTCOnRecvResponseWrapper RTCOnByeCallbackWrapper(RTCUidDataWrapper data);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    unsafe internal delegate void RTCUnRegisterCallbackDelegate(int code, std.au* message);

    public delegate void RTCUnregisterCallbackWrapper(int code, string message);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    unsafe internal delegate void RTCInviteCallbackDelegate(int* code, std.au* message, std.au* context, RTCInviteData* peerData);

    public delegate void RTCInviteCallbackWrapper(int code, string message, string context, RTCInviteDataWrapper peerData);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    unsafe internal delegate void RTCGetUidCallbackDelegate(int* code, std.au* message, std.au* context, std.ix* uids);

    /// <summary>
    /// The native uid container must be turned into a list of RTCUidWrapper items.
    /// </summary>
    public delegate void RTCGetUidCallbackWrapper(int code, string message, string context, List<RTCUidWrapper> uids);
    #region SendIMSingleCommand
    /// <summary>
    /// The status and sequence number arrive by value, while the request and response arrive as
    /// pointers.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    unsafe internal delegate void SendIMSingleCommandCallbackDelegate(SingleCmdReq* req, SingleCmdRsp* rsp, int status, Int64 sequenceNumber);

    public delegate void SendIMSingleCommandCallbackWrapper(SingleCmdReqWrapper req, SingleCmdRspWrapper rsp, int status, Int64 sequenceNumber);
    #endregion

    #region RecvIMSingleCommandCallBack
    /// <summary>
    /// Returns nothing, so no response slot is filled, unlike the message, invite and bye
    /// callbacks.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    unsafe internal delegate void RecvIMSingleCommandCallBackDelegate(SingleCmdData* data, Context* context);

    public delegate void RecvIMSingleCommandCallBackWrapper(SingleCmdDataWrapper message, ContextWrapper context);
    #endregion

    #region RecvIMRoomCommandCallBack
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    unsafe internal delegate void RecvIMRoomCommandCallBackDelegate(RoomCmdData* data, Context* context);

    public delegate void RecvIMRoomCommandCallBackWrapper(RoomCmdDataWrapper message, ContextWrapper context);
    #endregion
}
