/*
 * Declares the native entry points this module calls and reimplements, over raw memory offsets,
 * the small native helpers built on them. These cover critical sections, a sentinel-anchored
 * sample list, a vector of 4-byte pointers, a string with an inline buffer, error codes, and
 * player, presenter and scheduler accessors. A receive loop reassembles frames with a 32-byte
 * header from a client task into a ring buffer. The module's start-up and unload path keeps a
 * shared app-domain count and a stage message in a GC root, and runs at-exit callbacks. The
 * at-exit lists store their begin and end pointers encoded and are guarded by a reference-counted
 * monitor lock. Each list must be created by _initatexit_m or _initatexit_app_domain before
 * _atexit_helper can append to it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Diagnostics;
using System.Threading;
using System.Security;
using System.Runtime.ConstrainedExecution;
using System.Security.Policy;
using System.Security.Permissions;
using CrtImplementationDetails;

internal unsafe partial class Module1

{

/// <summary>
/// Set to 1 by the Interlocked.Exchange in DomainUnload, so the unload work runs at most once while
/// initialized is nonzero. ResetUninitialized puts it back to 0.
/// </summary>
[FixedAddressValueType]
internal static int uninitialized;
/// <summary>
/// The Progress.State fields below are start-up stage markers. The matching Reset helpers set each
/// one back to Progress.State.Uninitialized.
/// </summary>
[FixedAddressValueType]

internal static Progress.State vtablesProgress;
[FixedAddressValueType]

internal static bool isDefaultDomain;
[FixedAddressValueType]

internal static Progress.State nativeProgress;
/// <summary>
/// DomainUnload does nothing while this is 0, so unload callbacks cannot run for a module that
/// never finished initializing. ResetInitialized clears it.
/// </summary>
[FixedAddressValueType]

internal static int initialized;
[FixedAddressValueType]

internal static Progress.State perProcessProgress;

[FixedAddressValueType]

internal static Progress.State perAppDomainProgress;

/// <summary>
/// Capacity of the app-domain exit list, counted in 4-byte slots rather than bytes.
/// _initatexit_app_domain sets it to 32 for its 128-byte block, and _atexit_helper raises it each
/// time it reallocates.
/// </summary>
[FixedAddressValueType]

internal static uint __exit_list_size_app_domain;

/// <summary>
/// Holds the start of the app-domain exit list in EncodePointer form. Every reader must pass it
/// through DecodePointer before using it as an address.
/// </summary>
[FixedAddressValueType]

internal static delegate*<void>* __onexitbegin_app_domain;

/// <summary>
/// Holds the encoded address one past the last registered callback. It equals the begin pointer
/// while the list is empty, and the byte difference between the two, divided by 4, gives the entry
/// count.
/// </summary>
[FixedAddressValueType]

internal static delegate*<void>* __onexitend_app_domain;

/// <summary>
/// Raw GCHandle value for the object used as the at-exit monitor. Null means no lock object exists,
/// and AtExitLockIsInitialized relies on that.
/// </summary>
[FixedAddressValueType]

internal static void* atExitLockHandle;

/// <summary>
/// Number of users of the at-exit lock. AtExitLockAddRef starts it at 1 when it creates the lock
/// object, and AtExitLockRemoveRef frees the handle when it falls back to 0.
/// </summary>
[FixedAddressValueType]

internal static int atExitLockRefCount;

/// <summary>
/// DecodePointer undoes EncodePointer for the same process. The exit-list pointers are always
/// written through EncodePointer and read back through DecodePointer.
/// </summary>
[DllImport("KERNEL32.dll", EntryPoint="DecodePointer")]
[SecurityCritical]
[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
[SuppressUnmanagedCodeSecurity]
public static extern void* DecodePointer(void* Ptr);

[DllImport("KERNEL32.dll", EntryPoint="EncodePointer")]
[SecurityCritical]
[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
[SuppressUnmanagedCodeSecurity]
public static extern void* EncodePointer(void* Ptr);

/// <summary>
/// Native allocation used by the list, vector and string helpers. Each caller tests for a null
/// result rather than relying on an exception.
/// </summary>
[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="??2@YAPAXI@Z", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void* @new(uint size);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="LeaveCriticalSection", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void LeaveCriticalSection(_RTL_CRITICAL_SECTION* criticalSection);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="EnterCriticalSection", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void EnterCriticalSection(_RTL_CRITICAL_SECTION* criticalSection);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="DeleteCriticalSection", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* criticalSection);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="InitializeCriticalSection", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void InitializeCriticalSection(_RTL_CRITICAL_SECTION* criticalSection);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="??3@YAXPAX@Z", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void delete(void* memory);

[DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_BCryptCloseAlgorithmProvider@8", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int BCryptCloseAlgorithmProvider(void* algorithm, uint flags);

[DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_BCryptImportKey@36", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int BCryptImportKey(void* algorithm, void* importKey, char* blobType, void** key, byte* keyObject, uint keyObjectSize, byte* input, uint inputSize, uint flags);

[DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_BCryptSetProperty@20", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int BCryptSetProperty(void* handle, char* property, byte* input, uint inputSize, uint flags);

[DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_BCryptGetProperty", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int BCryptGetProperty(void* handle, char* property, byte* output, uint outputSize, uint* result, uint flags);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="DebugTrace", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void DebugTrace(sbyte* file, int line, sbyte* message);

[DllImport("CRYPT32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_CertCloseStore@8", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int CertCloseStore(void* store, uint flags);

[DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_BCryptImportKeyPair@28", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int BCryptImportKeyPair(void* algorithm, void* importKey, char* blobType, void** key, byte* input, uint inputSize, uint flags);

[DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_BCryptOpenAlgorithmProvider@16", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int BCryptOpenAlgorithmProvider(void** algorithm, char* algorithmId, char* implementation, uint flags);

[DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_CryptDecodeObject", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int CryptDecodeObject(uint encodingType, sbyte* structType, byte* encoded, uint encodedSize, uint flags, void* structInfo, uint* structInfoSize);

[DllImport("CRYPT32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_CertNameToStrW@20", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern uint CertNameToStrW(uint encodingType, _CRYPTOAPI_BLOB* name, uint stringType, char* text, uint textSize);

[DllImport("CRYPT32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_CertEnumCertificatesInStore@8", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern _CERT_CONTEXT* CertEnumCertificatesInStore(void* store, _CERT_CONTEXT* previous);

[DllImport("CRYPT32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_CryptGetMessageCertificates@20", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void* CryptGetMessageCertificates(uint encodingType, uint cryptProvider, uint flags, byte* signedBlob, uint signedBlobSize);

/// <summary>
/// Array allocation paired with DeleteArray, which CharBufferCtor and CharBufferDtor use together.
/// </summary>
[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="??_U@YAPAXI@Z", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void* NewArray(uint size);

[DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_BCryptEncrypt@40", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int BCryptEncrypt(void* key, byte* input, uint inputSize, void* paddingInfo, byte* iv, uint ivSize, byte* output, uint outputSize, uint* result, uint flags);

[DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_BCryptGenRandom@16", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int BCryptGenRandom(void* algorithm, byte* buffer, uint bufferSize, uint flags);

[DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_BCryptDestroyKey", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int BCryptDestroyKey(void* key);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="??_V@YAXPAX@Z", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void DeleteArray(void* memory);

[DllImport("MSVCR110.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="__ExceptionPtrCopy", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void __ExceptionPtrCopy(void* target, void* source);

[DllImport("MSVCR110.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="_hypot", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern double _hypot(double x, double y);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="??1_Container_base0@std@@UAE@XZ", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void ContainerOrphanAll(std._Container_base0* container);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="?_Xbad_alloc@std@@YAXXZ", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void ThrowBadAlloc();

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="?_Xlength_error@std@@YAXPBD@Z", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void ThrowLengthError(sbyte* message);

[DllImport("MSVCR110.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_CxxThrowException", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void _CxxThrowException(void* exceptionObject, _s__ThrowInfo* throwInfo);

[DllImport("MSVCR110.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="__CxxUnregisterExceptionObject", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void __CxxUnregisterExceptionObject(void* storage, int rethrow);

[DllImport("MSVCR110.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="__CxxQueryExceptionSize", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int __CxxQueryExceptionSize();

[DllImport("MSVCR110.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="__CxxDetectRethrow", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int __CxxDetectRethrow(void* exceptionPointers);

[DllImport("MSVCR110.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="__CxxRegisterExceptionObject", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int __CxxRegisterExceptionObject(void* exceptionPointers, void* storage);

[DllImport("MSVCR110.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="__CxxExceptionFilter", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int __CxxExceptionFilter(void* exceptionPointers, void* type, int adjectives, void* buildObject);

[DllImport("ole32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_CoTaskMemFree@4", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void CoTaskMemFree(void* memory);

[DllImport("DXVA2.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_OPMGetVideoOutputsFromHMONITOR@20", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int OPMGetVideoOutputsFromHMONITOR(HMONITOR__* monitor, _OPM_VIDEO_OUTPUT_SEMANTICS semantics, uint* outputCount, IOPMVideoOutput*** outputs);

[DllImport("USER32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_QueryDisplayConfig@24", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int QueryDisplayConfig(uint flags, uint* pathCount, DISPLAYCONFIG_PATH_INFO* paths, uint* modeCount, DISPLAYCONFIG_MODE_INFO* modes, DISPLAYCONFIG_TOPOLOGY_ID* topology);

[DllImport("USER32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_GetDisplayConfigBufferSizes@12", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int GetDisplayConfigBufferSizes(uint flags, uint* pathCount, uint* modeCount);

[DllImport("MSVCR110.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="memmove", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void* memmove(void* destination, void* source, uint count);

[DllImport("MSVCR110.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="??0id@locale@std@@QAE@I@Z", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern std.locale.id* LocaleIdCtor(std.locale.id* id, uint value);

[DllImport("ole32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_QISearch@12", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int QISearch(void* that, QITAB* table, _GUID* riid, void** result);

[DllImport("USER32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_UnregisterHotKey@8", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int UnregisterHotKey(HWND__* window, int id);

[DllImport("USER32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_CloseClipboard@0", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int CloseClipboard();

[DllImport("USER32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_EmptyClipboard@0", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int EmptyClipboard();

[DllImport("USER32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_OpenClipboard@4", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int OpenClipboard(HWND__* owner);

[DllImport("USER32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_RegisterHotKey@16", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int RegisterHotKey(HWND__* window, int id, uint modifiers, uint virtualKey);

[DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_SetThreadExecutionState@4", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern uint SetThreadExecutionState(uint flags);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="??1LorrazoClientTask@@QEAA@XZ", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void LorrazoClientTaskDtor(LorrazoClientTask* task);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="?TransferData@LorrazoClientTask@@QEAA_NPEB_WG@Z", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
[return: MarshalAs(UnmanagedType.U1)]
internal static extern bool LorrazoClientTaskTransferData(LorrazoClientTask* task, sbyte* data, ushort size);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="LorrazoTerminate", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void LorrazoTerminate();

[DllImport("MFPLAT.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_MFShutdown@0", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int MFShutdown();

[DllImport("MFPLAT.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_MFStartup@8", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int MFStartup(uint version, uint flags);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="LorrazoInitialize", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void LorrazoInitialize(sbyte* settings);

[DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_WideCharToMultiByte@32", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int WideCharToMultiByte(uint codePage, uint flags, char* wideText, int wideLength, sbyte* multiByteText, int multiByteLength, sbyte* defaultChar, int* usedDefaultChar);

[DllImport("MSVCR110.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="??_U@YAPAXI@Z", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void WriteNativeText(sbyte* text);

[DllImport("MSVCR110.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="??_U@YAPAXI@Z", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern sbyte* GetNativeErrorText(int code);

[DllImport("MSVCR110.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="?what@exception@std@@UBEPBDXZ", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern sbyte* GetNativeErrorMessage(int code);

[DllImport("MSVCR110.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="??4exception@std@@QAEAAV01@ABV01@@Z", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern std.exception* ExceptionAssign(std.exception* target, std.exception* source);

[DllImport("MSVCR110.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="??1exception@std@@UAE@XZ", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void ExceptionDtor(std.exception* exception);

/// <summary>
/// Used by RemoteLiveClientReceive to hand over a complete frame: its type, id, two 64-bit header
/// values, and the payload that follows the 32-byte header.
/// </summary>
[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="??0LorrazoRingBuffer@@QEAA@HHIIPEAXH@Z", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void RingBufferPush(LorrazoRingBuffer* buffer, int type, int id, long timestamp, long duration, byte* data, int size);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="?IgnoreEvent@LorrazoRingBuffer@@QEAAXH@Z", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void RingBufferIgnoreEvent(LorrazoRingBuffer* buffer, int id);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="?UnlockData@LorrazoRingBuffer@@QEAAXXZ", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void RingBufferUnlockData(LorrazoRingBuffer* buffer);

/// <summary>
/// RemoteLiveClientReceive treats a negative result as an error that ends the receive call, zero as
/// nothing more to read now, and a positive result as the number of bytes written into the buffer.
/// </summary>
[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="?RecvData@LorrazoClientTask@@QEAAHPEAXH@Z", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int LorrazoClientTaskRecvData(LorrazoClientTask* task, byte* buffer, int size);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="??1LorrazoEvent@@QEAA@XZ", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void LorrazoEventRelease(LorrazoEvent* lorrazoEvent);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="??0LorrazoSharedMemory@@QEAA@XZ", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void LorrazoSharedMemoryRelease(LorrazoSharedMemory* memory);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="??1LorrazoEvent@@QEAA@XZ", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void LorrazoEventDtor(LorrazoEvent* lorrazoEvent);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="??1LorrazoRingBuffer@@QEAA@XZ", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void LorrazoRingBufferDtor(LorrazoRingBuffer* buffer);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="?LockData@LorrazoRingBuffer@@QEAA_KXZ", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern byte* SharedMemoryLockData(LorrazoSharedMemory* memory);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="?GetBufferSize@LorrazoRingBuffer@@QEAAHXZ", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int SharedMemoryGetBufferSize(LorrazoSharedMemory* memory);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="?OpenBuffer@LorrazoRingBuffer@@QEAA_NAEBVLorrazoString@@H@Z", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
[return: MarshalAs(UnmanagedType.U1)]
internal static extern bool RingBufferOpenBuffer(LorrazoRingBuffer* buffer, byte* name, int size, LorrazoEvent* lorrazoEvent);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="??0LorrazoRingBuffer@@QEAA@XZ", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern LorrazoRingBuffer* LorrazoRingBufferCtor(LorrazoRingBuffer* buffer);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="?WaitForWriteEvent@LorrazoEvent@@QEAA_NPEB_W_N2@Z", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
[return: MarshalAs(UnmanagedType.U1)]
internal static extern bool LorrazoEventWaitForWriteEvent(LorrazoEvent* lorrazoEvent, char* name, [MarshalAs(UnmanagedType.U1)] bool openExisting, [MarshalAs(UnmanagedType.U1)] bool wait);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="??0LorrazoEvent@@QEAA@XZ", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern LorrazoEvent* LorrazoEventCtor(LorrazoEvent* lorrazoEvent);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="?Open@LorrazoSharedMemory@@QEAA_NPEB_WH@Z", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
[return: MarshalAs(UnmanagedType.U1)]
internal static extern bool LorrazoSharedMemoryOpen(LorrazoSharedMemory* memory, char* name, int size);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="??0LorrazoSharedMemory@@QEAA@XZ", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern LorrazoSharedMemory* LorrazoSharedMemoryCtor(LorrazoSharedMemory* memory);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="?ShutdownWorkerThread@LorrazoClientTask@@AEAAXXZ", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void LorrazoClientTaskShutdownWorkerThread(LorrazoClientTask* task);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="??0LorrazoClientTask@@QEAA@PEBULorrazoClientTaskHandler@@H@Z", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern LorrazoClientTask* LorrazoClientTaskCtor(LorrazoClientTask* task, LorrazoClientTask.LorrazoClientTaskHandler* handler, int mode);

[DllImport("MFPLAT.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_MFCreateVideoRendererActivate@8", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int MFCreateVideoRendererActivate(HWND__* videoWindow, IMFActivate** activate);

[DllImport("MFPLAT.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_MFCreateAudioRendererActivate@4", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int MFCreateAudioRendererActivate(IMFActivate** activate);

[DllImport("MFPLAT.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_MFCreateTopologyNode@8", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int MFCreateTopologyNode(MF_TOPOLOGY_TYPE nodeType, IMFTopologyNode** node);

[DllImport("MFPLAT.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_MFCreateTopology@4", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int MFCreateTopology(IMFTopology** topology);

[DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_WaitForSingleObject@8", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern uint WaitForSingleObject(void* handle, uint milliseconds);

[DllImport("MFPLAT.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_MFCreateMediaSession@8", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int MFCreateMediaSession(IMFAttributes* configuration, IMFMediaSession** session);

[DllImport("MFPLAT.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_MFGetService@16", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int MFGetService(IUnknown* source, _GUID* service, _GUID* riid, void** result);

[DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_CloseHandle@4", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int CloseHandle(void* handle);

[DllImport("USER32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_PostMessageW@16", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int PostMessageW(HWND__* window, uint message, uint wParam, int lParam);

[DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_SetEvent@4", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int SetEvent(void* handle);

[DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_CreateEventW@16", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void* CreateEventW(_SECURITY_ATTRIBUTES* attributes, int manualReset, int initialState, char* name);

[DllImport("MSVCR110.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="??3@YAXPAXH0H@Z", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void delete(void* memory, int blockType, sbyte* fileName, int line);

[DllImport("MSVCR110.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="??2@YAPAXIHPBDH@Z", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void* @new(uint size, int blockType, sbyte* fileName, int line);

[DllImport("OLEAUT32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_PropVariantClear@4", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int PropVariantClear(tagPROPVARIANT* value);

[DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_GetLastError@0", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern uint GetLastError();

[DllImport("MFPLAT.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_MFCreateSourceResolver@4", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int MFCreateSourceResolver(IMFSourceResolver** resolver);

[DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_GetVersionExW@4", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int GetVersionExW(_OSVERSIONINFOW* versionInfo);

[DllImport("MFPLAT.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_MFCreateVideoSampleFromSurface@8", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int MFCreateVideoSampleFromSurface(IUnknown* surface, IMFSample** sample);

[DllImport("USER32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_MonitorFromWindow@8", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern HMONITOR__* MonitorFromWindow(HWND__* window, uint flags);

[DllImport("USER32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_GetDesktopWindow@0", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern HWND__* GetDesktopWindow();

[DllImport("DXVA2.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_DXVA2CreateDirect3DDeviceManager9@8", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int DXVA2CreateDirect3DDeviceManager9(uint* resetToken, IDirect3DDeviceManager9** deviceManager);

[DllImport("D3D9.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_Direct3DCreate9Ex@8", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int Direct3DCreate9Ex(uint sdkVersion, IDirect3D9Ex** direct3D);

[DllImport("USER32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_EqualRect@8", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int EqualRect(tagRECT* first, tagRECT* second);

[DllImport("USER32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_SetRectEmpty@4", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int SetRectEmpty(tagRECT* rect);

[DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_MulDiv@12", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int MulDiv(int number, int numerator, int denominator);

[DllImport("USER32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_IsRectEmpty@4", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int IsRectEmpty(tagRECT* rect);

[DllImport("USER32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_IsWindow@4", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int IsWindow(HWND__* window);

[DllImport("MFPLAT.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_MFCreateMediaType@4", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int MFCreateMediaType(IMFMediaType** mediaType);

[DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_MsgWaitForMultipleObjects@20", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern uint MsgWaitForMultipleObjects(uint count, void** handles, int waitAll, uint milliseconds, uint wakeMask);

[DllImport("USER32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_PeekMessageW@20", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int PeekMessageW(tagMSG* message, HWND__* window, uint filterMin, uint filterMax, uint removeMessage);

[DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_GetExitCodeThread@8", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int GetExitCodeThread(void* thread, uint* exitCode);

[DllImport("WINMM.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_timeEndPeriod@4", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern uint timeEndPeriod(uint period);

[DllImport("USER32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_PostThreadMessageW@16", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int PostThreadMessageW(uint threadId, uint message, uint wParam, int lParam);

[DllImport("KERNEL32.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_WaitForMultipleObjects@16", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern uint WaitForMultipleObjects(uint count, void** handles, int waitAll, uint milliseconds);

[DllImport("WINMM.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_timeBeginPeriod@4", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern uint timeBeginPeriod(uint period);

[DllImport("MFPLAT.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="_decc_MFFrameRateToAverageTimePerFrame@12", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int MFFrameRateToAverageTimePerFrame(uint numerator, uint denominator, ulong* averageTimePerFrame);

[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
[SuppressUnmanagedCodeSecurity]
internal static extern void* _getFiberPtrId();

[DllImport("MSVCR110.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="_amsg_exit", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void _amsg_exit(int message);

[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
[SuppressUnmanagedCodeSecurity]
internal static extern void __security_init_cookie();

/// <summary>
/// With no EntryPoint given, the export is looked up under the method name itself.
/// </summary>
[DllImport("MSVCR110.dll", CallingConvention=CallingConvention.StdCall, SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void Sleep(uint milliseconds);

[DllImport("MSVCR110.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="_cexit", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void _cexit();

[DllImport("MSVCR110.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="__FrameUnwindFilter", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* exceptionPointers);

[DllImport("MSVCR110.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="terminate", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void terminate();

/// <summary>
/// The CritSec storage is used directly as the RTL_CRITICAL_SECTION. This must run before
/// CritSecLock, CritSecUnlock or any AutoLock on it, and CritSecDtor must run only after no thread
/// holds or waits on it.
/// </summary>
internal static unsafe MediaFoundationSamples.CritSec* CritSecCtor(MediaFoundationSamples.CritSec* critSec)

{

InitializeCriticalSection((_RTL_CRITICAL_SECTION*)critSec);
return critSec;

}

internal static unsafe void CritSecDtor(MediaFoundationSamples.CritSec* critSec)

{

DeleteCriticalSection((_RTL_CRITICAL_SECTION*)critSec);
}

internal static unsafe void CritSecLock(MediaFoundationSamples.CritSec* critSec)

{

EnterCriticalSection((_RTL_CRITICAL_SECTION*)critSec);
}

internal static unsafe void CritSecUnlock(MediaFoundationSamples.CritSec* critSec)

{

LeaveCriticalSection((_RTL_CRITICAL_SECTION*)critSec);
}

/// <summary>
/// Stores the critical-section address in the first 4 bytes of the AutoLock and then enters it.
/// AutoLockDtor reads that same word back to leave, so each AutoLockCtor must be matched by one
/// AutoLockDtor on the same thread.
/// </summary>
internal static unsafe MediaFoundationSamples.AutoLock* AutoLockCtor(MediaFoundationSamples.AutoLock* autoLock, MediaFoundationSamples.CritSec* crit)

{

*(int*)autoLock = (int)crit;
EnterCriticalSection((_RTL_CRITICAL_SECTION*)crit);
return autoLock;

}

internal static unsafe void AutoLockDtor(MediaFoundationSamples.AutoLock* autoLock)

{

LeaveCriticalSection((_RTL_CRITICAL_SECTION*)*(int*)autoLock);
}

/// <summary>
/// Node layout is prev at 0, next at 4 and the IMFSample pointer at 8, 12 bytes in all. The list
/// keeps a sentinel node at offset 4, so its next field lies at offset 8, and the element count is
/// at offset 16. A null pBefore returns a failure code before anything is allocated.
/// </summary>
internal static unsafe int SampleListInsertAfter(MediaFoundationSamples.SampleList* list, IMFSample* item, MediaFoundationSamples.SampleList.Node* pBefore)

{

if (pBefore == null)
{
return -2147467261;
}
MediaFoundationSamples.SampleList.Node* node;
MediaFoundationSamples.SampleList.Node* memory = (MediaFoundationSamples.SampleList.Node*)@new(12u);
bool constructed = false;
// If filling in the node throws, the finally block frees the fresh allocation so it cannot leak.
// Once constructed is true, the node belongs to the list.
try
{
if (memory != null)
{
*(int*)memory = 0;
*(int*)((nint)memory + 4) = 0;
*(int*)((nint)memory + 8) = (int)item;
node = memory;
}
else
{
node = null;
}
constructed = true;
}
finally
{
if (!constructed)
{
delete((void*)memory);
}
}
// A null allocation reaches this point with node still null and returns a failure code, leaving
// the list and its count untouched.
if (node == null)
{
return -2147024882;
}
MediaFoundationSamples.SampleList.Node* next = (MediaFoundationSamples.SampleList.Node*)*(int*)((nint)pBefore + 4);
*(int*)((nint)pBefore + 4) = (int)node;
*(int*)next = (int)node;
*(int*)node = (int)pBefore;
*(int*)((nint)node + 4) = (int)next;
*(int*)((nint)list + 16) = *(int*)((nint)list + 16) + 1;
return 0;

}

/// <summary>
/// Copies out the stored sample pointer without adding a reference. It returns a failure code when
/// either the node or the output pointer is null.
/// </summary>
internal static unsafe int SampleListGetItemByNode(MediaFoundationSamples.SampleList* list, MediaFoundationSamples.SampleList.Node* pNode, IMFSample** ppItem)

{

if (pNode != null && ppItem != null)
{
*(int*)ppItem = *(int*)((nint)pNode + 8);
return 0;
}
return -2147467261;

}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool SampleListIsEmpty(MediaFoundationSamples.SampleList* list)

{

return *(int*)((nint)list + 16) == 0;
}

/// <summary>
/// An empty list yields position 0, which is the same value SampleListEndPosition produces. A
/// begin/end loop over an empty list therefore runs zero times.
/// </summary>
internal static unsafe MediaFoundationSamples.SampleList.POSITION* SampleListFrontPosition(MediaFoundationSamples.SampleList* list, MediaFoundationSamples.SampleList.POSITION* position)

{

if (*(int*)((nint)list + 16) == 0)
{
*(int*)position = 0;
}
else
{
*(int*)position = *(int*)((nint)list + 8);
}
return position;
}

internal static unsafe MediaFoundationSamples.SampleList.POSITION* SampleListEndPosition(MediaFoundationSamples.SampleList* list, MediaFoundationSamples.SampleList.POSITION* position)

{

*(int*)position = 0;
return position;
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool PositionNotEquals(MediaFoundationSamples.SampleList.POSITION* left, MediaFoundationSamples.SampleList.POSITION* right)

{

return *(int*)left != *(int*)right;
}

/// <summary>
/// Returns sentinel.next directly. On an empty list that is the sentinel itself rather than null,
/// so callers should check SampleListIsEmpty first.
/// </summary>
internal static unsafe MediaFoundationSamples.SampleList.Node* SampleListFront(MediaFoundationSamples.SampleList* list)

{

return (MediaFoundationSamples.SampleList.Node*)*(int*)((nint)list + 8);
}

internal static unsafe uint SampleListGetCount(MediaFoundationSamples.SampleList* list)

{

return (uint)(*(int*)((nint)list + 16));
}

internal static unsafe MediaFoundationSamples.SampleList.Node* NodeCtor(MediaFoundationSamples.SampleList.Node* node)

{

*(int*)node = 0;
*(int*)((nint)node + 4) = 0;
return node;
}

/// <summary>
/// Builds an unlinked node holding the given sample. Both links start at zero until
/// SampleListInsertAfter splices the node in.
/// </summary>
internal static unsafe MediaFoundationSamples.SampleList.Node* NodeCtor(MediaFoundationSamples.SampleList.Node* node, IMFSample* item)

{

*(int*)node = 0;
*(int*)((nint)node + 4) = 0;
*(int*)((nint)node + 8) = (int)item;
return node;
}

internal static unsafe MediaFoundationSamples.SampleList.POSITION* PositionCtor(MediaFoundationSamples.SampleList.POSITION* position)

{

*(int*)position = 0;
return position;
}

internal static unsafe MediaFoundationSamples.SampleList.POSITION* PositionCtor(MediaFoundationSamples.SampleList.POSITION* position, MediaFoundationSamples.SampleList.Node* node)

{

*(int*)position = (int)node;
return position;
}

/// <summary>
/// Walks from sentinel.next, freeing each node until the walk returns to the sentinel. It then
/// points the sentinel back at itself and zeroes the count. Only node memory is freed here, and the
/// sample pointers the nodes held are left as they are.
/// </summary>
internal static unsafe void SampleListClear(MediaFoundationSamples.SampleList* list, MediaFoundationSamples.ClearFunction* clear_fn)

{

MediaFoundationSamples.SampleList* anchor = (MediaFoundationSamples.SampleList*)((nint)list + 4);
MediaFoundationSamples.SampleList.Node* node = (MediaFoundationSamples.SampleList.Node*)*(int*)((nint)list + 8);
if ((nint)node != (nint)anchor)
{
MediaFoundationSamples.SampleList.Node* next;
do
{
next = (MediaFoundationSamples.SampleList.Node*)*(int*)((nint)node + 4);
delete((void*)node);
node = next;
} while ((nint)next != (nint)anchor);
}
*(int*)((nint)list + 8) = (int)anchor;
*(int*)anchor = (int)anchor;
*(int*)((nint)list + 16) = 0;
}

internal static unsafe void SampleListNoOpClear(MediaFoundationSamples.ClearFunction* clearFunction, IMFSample** item)

{

}

internal static double hypot(double x, double y)

{

return _hypot(x, y);
}

/// <summary>
/// The CRT does the copy, and the target is returned so that assignments can be chained.
/// </summary>
[SpecialName]
internal static unsafe std.exception_ptr* ExceptionPtrAssign(std.exception_ptr* target, std.exception_ptr* _Rhs)

{

__ExceptionPtrCopy((void*)target, (void*)_Rhs);
return target;

}

/// <summary>
/// Copies the container's first word into the iterator. A null parent leaves the iterator as it
/// was.
/// </summary>
internal static unsafe void IteratorAdopt(std._Iterator_base12* iterator, std._Container_base12* _Parent)

{

if (_Parent != null)
{
*(int*)iterator = *(int*)_Parent;
}
}

[SpecialName]
internal static unsafe std.dd* DdAssign(std.dd* target, std.dd* source)

{

return target;
}

/// <summary>
/// XORs each of the cbSize bytes of lpbRHS into lpbLHS in place, for example 0x0F XOR 0xFF leaves
/// 0xF0. Both buffers must hold at least cbSize bytes, and a size of 0 changes nothing.
/// </summary>
internal static unsafe void XorBuffers(LorrazoHdcp* hdcp, byte* lpbLHS, byte* lpbRHS, uint cbSize)

{

for (uint index = 0u; index < cbSize; index++)
{
lpbLHS[index] = (byte)(lpbLHS[index] ^ lpbRHS[index]);
}
}

/// <summary>
/// Placement form that returns the caller's storage unchanged. The matching placement delete below
/// frees nothing, so the construct helpers' cleanup on failure is harmless.
/// </summary>
internal static unsafe void* @new(uint size, void* _Where)

{

return _Where;
}

internal static unsafe void delete(void* memory, void* place)

{

}

internal static unsafe void IteratorAdoptNone(std._Iterator_base0* iterator, void* container)

{

}

/// <summary>
/// Enumeration callback that forwards to HdcpManagerEnumMonitor, passing the caller's pData value
/// first and then the monitor, device context and rectangle.
/// </summary>
internal static unsafe int MonitorEnumProc(HMONITOR__* hMonitor, HDC__* hdc, tagRECT* lprc, int pData)

{

return HdcpManagerEnumMonitor(pData, hMonitor, hdc, lprc);
}

/// <summary>
/// Vector layout: the first element pointer is at 0, one past the last element at 4, and the end of
/// storage at 8. Every element is a 4-byte pointer, so a zeroed vector is empty with no storage.
/// </summary>
internal static unsafe std.HdcpVector* HdcpVectorCtor(std.HdcpVector* vector)

{

*(int*)vector = 0;
*(int*)((nint)vector + 4) = 0;
*(int*)((nint)vector + 8) = 0;
return vector;

}

internal static unsafe void HdcpVectorDtor(std.HdcpVector* vector)

{

HdcpVectorTidy(vector);
}

internal static unsafe std.HdcpIterator* HdcpVectorBegin(std.HdcpVector* vector, std.HdcpIterator* result)

{

*(int*)result = *(int*)vector;
return result;

}

internal static unsafe std.HdcpIterator* HdcpVectorEnd(std.HdcpVector* vector, std.HdcpIterator* result)

{

*(int*)result = *(int*)((nint)vector + 4);
return result;

}

/// <summary>
/// When _Val points into the vector's own storage, its index is taken before HdcpVectorReserve
/// runs, and the value is read again from the possibly moved storage afterwards. For example, with
/// storage at 0x1000 and _Val at 0x1008, the index is 2 and the copy is read from the new base plus
/// 8. The end pointer advances by 4 bytes after the write.
/// </summary>
internal static unsafe void HdcpVectorPushBack(std.HdcpVector* vector, LorrazoHdcp** _Val)

{

uint last = (uint)(*(int*)((nint)vector + 4));
bool inside = (nuint)(nint)_Val < last && (uint)(*(int*)vector) <= (nuint)(nint)_Val;
if (inside)
{
nint index = ((nint)_Val - *(int*)vector) >> 2;
// HdcpVectorReserve is asked for room only when last equals the end of storage, meaning no spare
// slot remains for the new element.
if ((int)last == *(int*)((nint)vector + 8))
{
HdcpVectorReserve(vector, 1u);
}
LorrazoHdcp** source = (LorrazoHdcp**)(index * 4 + *(int*)vector);
LorrazoHdcp** target = (LorrazoHdcp**)*(int*)((nint)vector + 4);
bool constructed = false;
try
{
if (target != null)
{
*(int*)target = *(int*)source;
}
constructed = true;
}
finally
{
if (!constructed)
{
delete((void*)target, (void*)target);
}
}
*(int*)((nint)vector + 4) = *(int*)((nint)vector + 4) + 4;
}
else
{
// In the case where _Val lies outside the storage, it cannot move, so it is dereferenced directly
// after any reserve.
if ((int)last == *(int*)((nint)vector + 8))
{
HdcpVectorReserve(vector, 1u);
}
LorrazoHdcp** target = (LorrazoHdcp**)*(int*)((nint)vector + 4);
if (target != null)
{
*(int*)target = *(int*)_Val;
}
*(int*)((nint)vector + 4) = *(int*)((nint)vector + 4) + 4;
}
}

/// <summary>
/// Moves last back to first, so the size becomes 0 while the allocated storage and capacity stay as
/// they were.
/// </summary>
internal static unsafe void HdcpVectorClear(std.HdcpVector* vector)

{

ContainerOrphanAll((std._Container_base0*)vector);
*(int*)((nint)vector + 4) = *(int*)vector;
}

internal static unsafe LorrazoHdcp** HdcpIteratorDeref(std.HdcpIterator* iterator)

{

return (LorrazoHdcp**)*(int*)iterator;
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool HdcpConstIteratorNotEquals(std.HdcpConstIterator* iterator, std.HdcpConstIterator* _Right)

{

return *(int*)iterator != *(int*)_Right;
}

internal static unsafe void HdcpVectorDestroyRange(std.HdcpVector* vector, LorrazoHdcp** _First, LorrazoHdcp** _Last)

{

}

/// <summary>
/// Tests the half-open range from first up to, but not including, last. A pointer into spare
/// capacity beyond last counts as outside.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool HdcpVectorInside(std.HdcpVector* vector, LorrazoHdcp** _Ptr)

{

return (nuint)(nint)_Ptr < (uint)(*(int*)((nint)vector + 4)) && (uint)(*(int*)vector) <= (nuint)(nint)_Ptr;
}

/// <summary>
/// Frees the storage and zeroes all three pointers, leaving a vector that can be reused. It does
/// nothing when first is already null, so a second call is harmless. HdcpVectorDtor relies on this.
/// </summary>
internal static unsafe void HdcpVectorTidy(std.HdcpVector* vector)

{

if (*(int*)vector != 0)
{
ContainerOrphanAll((std._Container_base0*)vector);
delete((void*)*(int*)vector);
*(int*)vector = 0;
*(int*)((nint)vector + 4) = 0;
*(int*)((nint)vector + 8) = 0;
}
}

internal static unsafe void HdcpVectorDestroy(std.HdcpVector* vector, LorrazoHdcp** first, LorrazoHdcp** last)

{

}

internal static unsafe std.HdcpAllocator* HdcpAllocatorCtor(std.HdcpAllocator* allocator)

{

return allocator;
}

internal static unsafe std.HdcpVectorVal* HdcpVectorValCtor(std.HdcpVectorVal* vectorVal, std.HdcpAllocator* allocator)

{

*(int*)vectorVal = 0;
*(int*)((nint)vectorVal + 4) = 0;
*(int*)((nint)vectorVal + 8) = 0;
return vectorVal;
}

internal static unsafe std.HdcpWrapAllocator* HdcpVectorGetAllocator(std.HdcpVectorVal* vectorVal, std.HdcpWrapAllocator* result)

{

return result;
}

internal static unsafe std.HdcpIterator* HdcpIteratorCtor(std.HdcpIterator* iterator, LorrazoHdcp** _Parg, std._Container_base0* _Pvector)

{

*(int*)iterator = (int)_Parg;
return iterator;
}

internal static unsafe std.HdcpIterator* HdcpIteratorIncrement(std.HdcpIterator* iterator)

{

*(int*)iterator = *(int*)iterator + 4;
return iterator;
}

internal static unsafe LorrazoHdcp** HdcpConstIteratorDeref(std.HdcpConstIterator* iterator)

{

return (LorrazoHdcp**)*(int*)iterator;
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool HdcpConstIteratorEquals(std.HdcpConstIterator* iterator, std.HdcpConstIterator* _Right)

{

return *(int*)iterator == *(int*)_Right;
}

/// <summary>
/// Counts the free slots as the end of storage minus last, divided by 4. For example, first 0x100,
/// last 0x108 and end 0x110 give 2.
/// </summary>
internal static unsafe uint HdcpVectorUnusedCapacity(std.HdcpVector* vector)

{

return (uint)((*(int*)((nint)vector + 8) - *(int*)((nint)vector + 4)) >> 2);
}

internal static unsafe uint HdcpVectorSize(std.HdcpVector* vector)

{

return (uint)((*(int*)((nint)vector + 4) - *(int*)vector) >> 2);
}

/// <summary>
/// 1073741823 is the largest element count whose byte size, count times 4, still fits in 32 bits:
/// 4294967292.
/// </summary>
internal static unsafe uint HdcpVectorMaxSize(std.HdcpVector* vector)

{

return 1073741823u;
}

/// <summary>
/// Proposes capacity plus half of it. If that sum would exceed the maximum, the proposal is 0 and
/// the requested count wins. For example, capacity 10 with a request of 12 gives 15, while a
/// request of 20 gives 20, and capacity 0 always returns the request.
/// </summary>
internal static unsafe uint HdcpVectorGrowTo(std.HdcpVector* vector, uint _Count)

{

uint capacity = (uint)((*(int*)((nint)vector + 8) - *(int*)vector) >> 2);
uint half = capacity >> 1;
uint grown = 1073741823u - half < capacity ? 0u : half + capacity;
return grown >= _Count ? grown : _Count;

}

internal static unsafe std.HdcpWrapAllocator* HdcpWrapAllocatorCtor(std.HdcpWrapAllocator* allocator)

{

return allocator;
}

internal static unsafe void HdcpWrapDeallocate(std.HdcpWrapAllocator* allocator, LorrazoHdcp** _Ptr, uint _Count)

{

delete((void*)_Ptr);
}

internal static unsafe std.HdcpVectorValBase* HdcpVectorValBaseCtor(std.HdcpVectorValBase* vectorVal)

{

*(int*)vectorVal = 0;
*(int*)((nint)vectorVal + 4) = 0;
*(int*)((nint)vectorVal + 8) = 0;
return vectorVal;
}

internal static unsafe std.HdcpConstIterator* HdcpConstIteratorCtor(std.HdcpConstIterator* iterator, LorrazoHdcp** _Parg, std._Container_base0* _Pvector)

{

*(int*)iterator = (int)_Parg;
return iterator;
}

internal static unsafe std.HdcpConstIterator* HdcpConstIteratorIncrement(std.HdcpConstIterator* iterator)

{

*(int*)iterator = *(int*)iterator + 4;
return iterator;
}

internal static unsafe void HdcpConstIteratorCopy(std.HdcpConstIterator* iterator, std.HdcpConstIterator* source)

{

}

internal static unsafe uint HdcpVectorCapacity(std.HdcpVector* vector)

{

return (uint)((*(int*)((nint)vector + 8) - *(int*)vector) >> 2);
}

internal static unsafe void HdcpDeallocate(std.HdcpAllocator* allocator, LorrazoHdcp** _Ptr, uint count)

{

delete((void*)_Ptr);
}

/// <summary>
/// A count of 0 returns null without allocating or throwing. A count above the maximum skips the
/// allocation, so memory stays null and ThrowBadAlloc is called. The byte size is count shifted
/// left by 2.
/// </summary>
internal static unsafe LorrazoHdcp** HdcpWrapAllocate(std.HdcpWrapAllocator* allocator, uint _Count)

{

void* memory = null;
if (_Count != 0u)
{
if (_Count <= 1073741823u)
{
memory = @new(_Count << 2);
}
if (memory == null)
{
ThrowBadAlloc();
return null;
}
}
return (LorrazoHdcp**)memory;

}

internal static unsafe uint HdcpWrapMaxSize(std.HdcpWrapAllocator* allocator)

{

return 1073741823u;
}

/// <summary>
/// Follows the same rules as HdcpWrapAllocate: 0 gives null, and an oversized count or a failed
/// allocation goes to ThrowBadAlloc.
/// </summary>
internal static unsafe LorrazoHdcp** HdcpAllocate(std.HdcpAllocator* allocator, uint _Count)

{

void* memory = null;
if (_Count != 0u)
{
if (_Count <= 1073741823u)
{
memory = @new(_Count << 2);
}
if (memory == null)
{
ThrowBadAlloc();
return null;
}
}
return (LorrazoHdcp**)memory;

}

internal static unsafe uint HdcpAllocTraitsMaxSize(std.HdcpAllocator* _Al)

{

return 1073741823u;
}

internal static unsafe uint HdcpAllocatorMaxSize(std.HdcpAllocator* allocator)

{

return 1073741823u;
}

internal static unsafe LorrazoHdcp** HdcpForward(LorrazoHdcp** _Val)

{

return _Val;
}

/// <summary>
/// Writes the pointer value into the slot only when the slot address is non-null. The finally
/// block's placement delete frees nothing.
/// </summary>
internal static unsafe void HdcpWrapConstruct(std.HdcpWrapAllocator* allocator, LorrazoHdcp** _Ptr, LorrazoHdcp** value)

{

LorrazoHdcp** place = _Ptr;
bool constructed = false;
try
{
if (_Ptr != null)
{
*(int*)_Ptr = *(int*)value;
}
constructed = true;
}
finally
{
if (!constructed)
{
delete((void*)place, (void*)_Ptr);
}
}
}

internal static unsafe void HdcpWrapConstructValue(std.HdcpWrapAllocator* allocator, LorrazoHdcp** _Ptr, LorrazoHdcp** value)

{

if (_Ptr != null)
{
*(int*)_Ptr = *(int*)value;
}
}

internal static unsafe void HdcpDestroyRange(LorrazoHdcp** _First, LorrazoHdcp** _Last, std.HdcpWrapAllocator* _Al)

{

}

/// <summary>
/// Converts the element span into bytes, for example 3 pointers become 12 bytes. It copies them
/// with memmove, which tolerates overlapping ranges, and returns the destination address just past
/// the last copied element.
/// </summary>
internal static unsafe LorrazoHdcp** HdcpVectorUmove(std.HdcpVector* vector, LorrazoHdcp** _First, LorrazoHdcp** _Last, LorrazoHdcp** _Ptr)

{

uint byteCount = (uint)(int)((((nint)_Last - (nint)_First) >> 2) * 4);
return (LorrazoHdcp**)((nint)memmove((void*)_Ptr, (void*)_First, byteCount) + (int)byteCount);
}

/// <summary>
/// Same allocation rules as HdcpWrapAllocate. The typeTag argument only selects this overload.
/// </summary>
internal static unsafe LorrazoHdcp** HdcpAllocateRaw(uint _Count, LorrazoHdcp** typeTag)

{

void* memory = null;
if (_Count != 0u)
{
if (_Count <= 1073741823u)
{
memory = @new(_Count << 2);
}
if (memory == null)
{
ThrowBadAlloc();
return null;
}
}
return (LorrazoHdcp**)memory;

}

internal static unsafe LorrazoHdcp** HdcpForwardArg(LorrazoHdcp** _Arg)

{

return _Arg;
}

internal static unsafe void HdcpAllocTraitsConstruct(std.HdcpAllocator* _Al, LorrazoHdcp** _Ptr, LorrazoHdcp** value)

{

LorrazoHdcp** place = _Ptr;
bool constructed = false;
try
{
if (_Ptr != null)
{
*(int*)_Ptr = *(int*)value;
}
constructed = true;
}
finally
{
if (!constructed)
{
delete((void*)place, (void*)_Ptr);
}
}

}

internal static unsafe LorrazoHdcp** HdcpForwardRef(LorrazoHdcp** _Arg)

{

return _Arg;
}

internal static unsafe void HdcpAllocTraitsConstructValue(std.HdcpAllocator* _Al, LorrazoHdcp** _Ptr, LorrazoHdcp** value)

{

if (_Ptr != null)
{
*(int*)_Ptr = *(int*)value;
}
}

internal static unsafe std._Scalar_ptr_iterator_tag HdcpPtrCategory(LorrazoHdcp** first, LorrazoHdcp** last)

{

return default(std._Scalar_ptr_iterator_tag);

}

internal static unsafe void HdcpDestroyRange(LorrazoHdcp** _First, LorrazoHdcp** _Last, std.HdcpWrapAllocator* _Al, std._Scalar_ptr_iterator_tag category)

{

}

/// <summary>
/// Same byte-count-and-memmove copy as HdcpVectorUmove, returning the destination address just past
/// the copied elements.
/// </summary>
internal static unsafe LorrazoHdcp** HdcpUninitializedMove(LorrazoHdcp** _First, LorrazoHdcp** _Last, LorrazoHdcp** _Dest, std.HdcpWrapAllocator* _Al)

{

uint byteCount = (uint)(int)((((nint)_Last - (nint)_First) >> 2) * 4);
return (LorrazoHdcp**)((nint)memmove((void*)_Dest, (void*)_First, byteCount) + (int)byteCount);
}

internal static unsafe void HdcpAllocatorConstruct(std.HdcpAllocator* allocator, LorrazoHdcp** _Ptr, LorrazoHdcp** _Val)

{

if (_Ptr != null)
{
*(int*)_Ptr = *(int*)_Val;
}
}

internal static unsafe void HdcpAllocatorConstructGuarded(std.HdcpAllocator* allocator, LorrazoHdcp** _Ptr, LorrazoHdcp** value)

{

LorrazoHdcp** place = _Ptr;
bool constructed = false;
try
{
if (_Ptr != null)
{
*(int*)_Ptr = *(int*)value;
}
constructed = true;
}
finally
{
if (!constructed)
{
delete((void*)place, (void*)_Ptr);
}
}
}

internal static unsafe LorrazoHdcp** HdcpMoveIdentity(LorrazoHdcp** _Src)

{

return _Src;
}

internal static unsafe LorrazoHdcp** HdcpUninitializedCopy(LorrazoHdcp** _First, LorrazoHdcp** _Last, LorrazoHdcp** _Dest, std.HdcpWrapAllocator* _Al)

{

uint byteCount = (uint)(int)((((nint)_Last - (nint)_First) >> 2) * 4);
return (LorrazoHdcp**)((nint)memmove((void*)_Dest, (void*)_First, byteCount) + (int)byteCount);
}

internal static unsafe LorrazoHdcp*** HdcpStorePointer(LorrazoHdcp*** _Dest, LorrazoHdcp** _Src)

{

*(int*)_Dest = (int)_Src;
return _Dest;
}

internal static unsafe LorrazoHdcp** HdcpNullPointer(LorrazoHdcp** value)

{

return null;
}

/// <summary>
/// The scalar-pointer variant does the same memmove copy, since the elements are plain 4-byte
/// values.
/// </summary>
internal static unsafe LorrazoHdcp** HdcpUninitCopyScalar(LorrazoHdcp** _First, LorrazoHdcp** _Last, LorrazoHdcp** _Dest, std.HdcpWrapAllocator* allocator, LorrazoHdcp** typeTag, std._Scalar_ptr_iterator_tag category)

{

uint byteCount = (uint)(int)((((nint)_Last - (nint)_First) >> 2) * 4);
return (LorrazoHdcp**)((nint)memmove((void*)_Dest, (void*)_First, byteCount) + (int)byteCount);
}

/// <summary>
/// Counts bytes up to the first zero byte. For example, "abc" stops the cursor at offset 3 and
/// returns 3, and an empty string returns 0 without entering the loop.
/// </summary>
internal static unsafe uint CharLength(sbyte* _First)

{

uint length = 0u;
if (*_First != 0)
{
sbyte* cursor = _First;
do
{
cursor = cursor + 1;
} while (*cursor != 0);
length = (uint)(int)((nint)cursor - (nint)_First);
}
return length;
}

/// <summary>
/// A zero count returns the destination without calling memmove. Otherwise it returns memmove's
/// result, which is the destination address.
/// </summary>
internal static unsafe sbyte* CharCopy(sbyte* _First1, sbyte* _First2, uint _Count)

{

if (_Count == 0u)
{
return _First1;
}
return (sbyte*)memmove((void*)_First1, (void*)_First2, _Count);
}

internal static unsafe void CharAssign(sbyte* _Left, sbyte* _Right)

{

*_Left = *_Right;
}

/// <summary>
/// runtime_error, _System_error, system_error and ios_base failure are each torn down through the
/// base exception destructor.
/// </summary>
internal static unsafe void RuntimeErrorDtor(std.runtime_error* error)

{

ExceptionDtor((std.exception*)error);
}

/// <summary>
/// Categories are compared by address, so two categories are equal only when they are the same
/// object.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool ErrorCategoryEquals(std.error_category* category, std.error_category* _Right)

{

return (nint)category == (nint)_Right;
}

/// <summary>
/// The error code is laid out as the int value at 0 and the category pointer at 4. The error
/// condition uses the same layout.
/// </summary>
internal static unsafe int ErrorCodeValue(std.error_code* code)

{

return *(int*)code;
}

internal static unsafe std.error_category* ErrorCodeCategory(std.error_code* code)

{

return (std.error_category*)*(int*)((nint)code + 4);
}

internal static unsafe std.error_condition* ErrorConditionCtor(std.error_condition* condition, int _Val, std.error_category* _Cat)

{

*(int*)condition = _Val;
*(int*)((nint)condition + 4) = (int)_Cat;
return condition;
}

internal static unsafe int ErrorConditionValue(std.error_condition* condition)

{

return *(int*)condition;
}

internal static unsafe std.error_category* ErrorConditionCategory(std.error_condition* condition)

{

return (std.error_category*)*(int*)((nint)condition + 4);
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool ErrorConditionEquals(std.error_condition* condition, std.error_condition* _Right)

{

// Both the category address and the value must match. The same value under different categories is
// unequal.
return *(int*)((nint)condition + 4) == *(int*)((nint)_Right + 4) && *(int*)condition == *(int*)_Right;
}

/// <summary>
/// Pairs the given value with this category unchanged, so the default condition for a code is that
/// same value in the same category.
/// </summary>
internal static unsafe std.error_condition* ErrorCategoryDefaultCondition(std.error_category* category, std.error_condition* result, int _Errval)

{

*(int*)result = _Errval;
*(int*)((nint)result + 4) = (int)category;
return result;
}

/// <summary>
/// True only when the code belongs to this exact category and its value equals _Errval.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool ErrorCategoryEquivalent(std.error_category* category, std.error_code* _Code, int _Errval)

{

return (nint)category == *(int*)((nint)_Code + 4) && *(int*)_Code == _Errval;
}

internal static unsafe void SystemErrorBaseDtor(std._System_error* error)

{

ExceptionDtor((std.exception*)error);
}

internal static unsafe void SystemErrorDtor(std.system_error* error)

{

ExceptionDtor((std.exception*)error);
}

internal static unsafe void IosFailureDtor(std.ios_base.failure* failure)

{

ExceptionDtor((std.exception*)failure);
}

internal static unsafe IUnknown* AsInterface(IUnknown* unknown)

{

return unknown;
}

/// <summary>
/// The player state is the int at offset 32. PlayerOnPresentationEnded writes 5, and PlayerPlay
/// accepts only 4 or 5.
/// </summary>
internal static unsafe PlayerState PlayerGetState(CPlayer* player)

{

return (PlayerState)(*(int*)((nint)player + 32));
}

internal static unsafe IEVRPresenterCallback* AsInterface(IEVRPresenterCallback* callback)

{

return callback;
}

/// <summary>
/// The wrapper holds a GCHandle to the managed MediaPlayer at offset 4, and a zero handle makes
/// GCHandle.FromIntPtr throw. It also keeps the last surface at offset 12, so the new-surface
/// notification fires only when the surface pointer changes. The new-frame notification fires on
/// every call.
/// </summary>
internal static unsafe int PresenterWrapperPresentSurface(NorroDex.EVRCustomPresenterWrapper* wrapper, IDirect3DSurface9* pSurface)

{

IntPtr handle = new IntPtr(*(int*)((nint)wrapper + 4));
GCHandle gcHandle = GCHandle.FromIntPtr(handle);
NorroDex.MediaPlayer player = (NorroDex.MediaPlayer)gcHandle.Target;
if (*(int*)((nint)wrapper + 12) != (nint)pSurface)
{
player.InvokeNewAllocatorSurface(new IntPtr((void*)pSurface));
}
*(int*)((nint)wrapper + 12) = (int)pSurface;
player.InvokeNewAllocatorFrame();
return 0;

}

/// <summary>
/// Size at 16 and reserved at 20 are zeroed before StringTidy and StringAssign run. Offset 0 holds
/// either the inline characters or a heap pointer, depending on reserved. The assign arguments 0
/// and uint.MaxValue copy all of _Right.
/// </summary>
[SpecialName]
internal static unsafe std.String* StringCtor(std.String* text, std.String* _Right)

{

*(int*)((nint)text + 16) = 0;
*(int*)((nint)text + 20) = 0;
StringTidy(text, false, 0u);
StringAssign(text, _Right, 0u, uint.MaxValue);
return text;
}

/// <summary>
/// The length comes from CharLength, so the source must be zero-terminated, and it is copied in
/// through the pointer-and-length StringAssign.
/// </summary>
internal static unsafe std.String* StringCtor(std.String* text, sbyte* _Ptr)

{

*(int*)((nint)text + 16) = 0;
*(int*)((nint)text + 20) = 0;
StringTidy(text, false, 0u);
StringAssign(text, _Ptr, CharLength(_Ptr));
return text;
}

internal static unsafe void StringDtor(std.String* text)

{

StringTidy(text, true, 0u);
}

/// <summary>
/// Allocates with NewArray. CharBufferDtor frees with DeleteArray, so the two must stay paired.
/// </summary>
internal static unsafe msclr.interop.details.char_buffer* CharBufferCtor(msclr.interop.details.char_buffer* buffer, uint _size)

{

*(int*)buffer = (int)NewArray(_size);
return buffer;
}

internal static unsafe void CharBufferDtor(msclr.interop.details.char_buffer* buffer)

{

DeleteArray((void*)*(int*)buffer);
}

internal static unsafe sbyte* CharBufferGet(msclr.interop.details.char_buffer* buffer)

{

return (sbyte*)*(int*)buffer;
}

/// <summary>
/// Hands the pointer to the caller and zeroes the stored word, so the buffer no longer refers to
/// it. The caller then owns the memory and must free it with DeleteArray.
/// </summary>
internal static unsafe sbyte* CharBufferRelease(msclr.interop.details.char_buffer* buffer)

{

sbyte* data = (sbyte*)*(int*)buffer;
*(int*)buffer = 0;
return data;
}

internal static unsafe std.String* StringAssign(std.String* text, sbyte* _Ptr)

{

return StringAssign(text, _Ptr, CharLength(_Ptr));
}

internal static unsafe uint StringSize(std.String* text)

{

return (uint)(*(int*)((nint)text + 16));
}

internal static unsafe std.StringAllocator* StringAllocatorCtor(std.StringAllocator* allocator)

{

return allocator;
}

internal static unsafe std.StringVal* StringValCtor(std.StringVal* stringVal, std.StringAllocator* allocator)

{

*(int*)((nint)stringVal + 16) = 0;
*(int*)((nint)stringVal + 20) = 0;
return stringVal;

}

internal static unsafe std.StringWrapAllocator* StringValGetAllocator(std.StringVal* stringVal, std.StringWrapAllocator* result)

{

return result;
}

internal static unsafe std.StringWrapAllocator* StringWrapAllocatorCopy(std.StringWrapAllocator* allocator, std.StringWrapAllocator* result)

{

return result;
}

/// <summary>
/// When reserved is 16 or more, the characters live at the heap pointer in the first word.
/// Otherwise they sit inline at the object's own address. A pointer is inside when it lies from
/// data up to, but not including, data plus size, and null is never inside.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool StringInside(std.String* text, sbyte* _Ptr)

{

if (_Ptr != null)
{
uint reserved = (uint)(*(int*)((nint)text + 20));
sbyte* data = 16u <= reserved ? (sbyte*)*(int*)text : (sbyte*)text;
if ((nuint)(nint)_Ptr >= (nuint)(nint)data && (nuint)(*(int*)((nint)text + 16) + (nint)data) > (nuint)(nint)_Ptr)
{
return true;
}
}
return false;
}

internal static unsafe std.StringWrapAllocator* StringWrapAllocatorCtor(std.StringWrapAllocator* allocator)

{

return allocator;
}

internal static unsafe std.StringWrapAllocator* StringWrapAllocatorCtor(std.StringWrapAllocator* allocator, std.StringAllocator* _Right)

{

return allocator;
}

internal static unsafe void StringWrapDeallocate(std.StringWrapAllocator* allocator, sbyte* _Ptr, uint _Count)

{

delete((void*)_Ptr);
}

internal static unsafe std.StringAllocator* StringAllocatorCopy(std.StringAllocator* allocator, std.StringAllocator* _Al)

{

return allocator;
}

internal static unsafe std.StringValBase* StringValBaseCtor(std.StringValBase* stringVal)

{

*(int*)((nint)stringVal + 16) = 0;
*(int*)((nint)stringVal + 20) = 0;
return stringVal;
}

internal static unsafe uint StringMaxSize(std.String* text)

{

return 4294967294u;
}

internal static unsafe std.StringAllocator* StringAllocatorSelect(std.StringAllocator* allocator, std.StringAllocator* result)

{

return result;
}

[SpecialName]
internal static unsafe std.StringAllocator* StringAllocatorCtor(std.StringAllocator* allocator, std.StringAllocator* source)

{

return allocator;
}

internal static unsafe void StringDeallocate(std.StringAllocator* allocator, sbyte* _Ptr, uint count)

{

delete((void*)_Ptr);
}

[SpecialName]
internal static unsafe std.hu* StringHuAssign(std.hu* target, std.hu* source)

{

return target;
}

/// <summary>
/// The count is in single-byte characters, so no shift is applied. A count of 0 gives null, and a
/// failed allocation goes to ThrowBadAlloc.
/// </summary>
internal static unsafe sbyte* StringWrapAllocate(std.StringWrapAllocator* allocator, uint _Count)
{
void* memory = null;
if (_Count != 0u)
{
memory = @new(_Count);
if (memory == null)
{
ThrowBadAlloc();
return null;
}
}
return (sbyte*)memory;
}

internal static unsafe uint StringWrapMaxSize(std.StringWrapAllocator* allocator)
{
return uint.MaxValue;
}

/// <summary>
/// Same rules as StringWrapAllocate.
/// </summary>
internal static unsafe sbyte* StringAllocate(std.StringAllocator* allocator, uint _Count)
{
void* memory = null;
if (_Count != 0u)
{
memory = @new(_Count);
if (memory == null)
{
ThrowBadAlloc();
return null;
}
}
return (sbyte*)memory;
}

internal static unsafe uint StringAllocTraitsMaxSize(std.StringAllocator* _Al)
{
return uint.MaxValue;
}

internal static unsafe uint StringAllocatorMaxSize(std.StringAllocator* allocator)
{
return uint.MaxValue;
}

/// <summary>
/// Copies the pointer value into a non-null slot. The placement delete in the finally block frees
/// nothing.
/// </summary>
internal static unsafe void StringWrapConstruct(std.StringWrapAllocator* allocator, sbyte** _Ptr, sbyte** value)

{

sbyte** place = _Ptr;
bool constructed = false;
try
{
if (_Ptr != null)
{
*(int*)_Ptr = *(int*)value;
}
constructed = true;
}
finally
{
if (!constructed)
{
delete((void*)place, (void*)_Ptr);
}
}
}

internal static unsafe void StringWrapDestroy(std.StringWrapAllocator* allocator, sbyte** _Ptr)

{

}

internal static unsafe sbyte* CharForward(sbyte* _Val)

{

return _Val;
}

/// <summary>
/// Same allocation rules as StringWrapAllocate. typeTag only selects the overload.
/// </summary>
internal static unsafe sbyte* StringAllocateRaw(uint _Count, sbyte* typeTag)
{
void* memory = null;
if (_Count != 0u)
{
memory = @new(_Count);
if (memory == null)
{
ThrowBadAlloc();
return null;
}
}
return (sbyte*)memory;
}

internal static unsafe sbyte** CharPtrForward(sbyte** _Arg)

{

return _Arg;
}

internal static unsafe void StringAllocTraitsConstruct(std.StringAllocator* _Al, sbyte** _Ptr, sbyte** value)

{

sbyte** place = _Ptr;
bool constructed = false;
try
{
if (_Ptr != null)
{
*(int*)_Ptr = *(int*)value;
}
constructed = true;
}
finally
{
if (!constructed)
{
delete((void*)place, (void*)_Ptr);
}
}

}

internal static unsafe void StringAllocTraitsDestroy(std.StringAllocator* _Al, sbyte** _Ptr)

{

}

internal static unsafe void StringAllocatorConstruct(std.StringAllocator* allocator, sbyte** _Ptr, sbyte** value)

{

sbyte** place = _Ptr;
bool constructed = false;
try
{
if (_Ptr != null)
{
*(int*)_Ptr = *(int*)value;
}
constructed = true;
}
finally
{
if (!constructed)
{
delete((void*)place, (void*)_Ptr);
}
}
}

internal static unsafe void StringAllocatorDestroy(std.StringAllocator* allocator, sbyte** _Ptr)

{

}

/// <summary>
/// Always releases the event. It frees the memory only when bit 0 of flags is set, for example 1
/// frees and 0 does not, and it returns the pointer either way. After a free, that pointer must not
/// be used.
/// </summary>
internal static unsafe void* LorrazoEventScalarDelete(LorrazoEvent* lorrazoEvent, uint flags)

{

LorrazoEventRelease(lorrazoEvent);
if ((flags & 1u) != 0u)
{
delete((void*)lorrazoEvent);
}
return (void*)lorrazoEvent;
}

/// <summary>
/// Offset 332 holds the receive buffer and header, 336 the count of bytes gathered so far, and 328
/// the ring buffer. The header's first int is the total frame size including the 32-byte header. A
/// negative receive returns at once, skipping RingBufferUnlockData, while a zero receive leaves the
/// loop and then unlocks.
/// </summary>
internal static unsafe void RemoteLiveClientReceive(LorrazoRemoteLiveClient* client)

{

REMOTE_HEADER* header = (REMOTE_HEADER*)*(int*)((nint)client + 332);
while (true)
{
uint received = (uint)(*(int*)((nint)client + 336));
// The first phase asks only for what is missing from the 32-byte header, so bytes of the next
// frame are never read into this one.
if (received < 32u)
{
int count = LorrazoClientTaskRecvData((LorrazoClientTask*)client, (byte*)((int)received + *(int*)((nint)client + 332)), 32 - (int)received);
if (count < 0)
{
return;
}
if (count == 0)
{
break;
}
*(int*)((nint)client + 336) = *(int*)((nint)client + 336) + count;
}
received = (uint)(*(int*)((nint)client + 336));
if (32u <= received)
{
// The second phase asks for the rest of the frame. For example, a header saying 1056 after 32
// bytes requests 1024; if only 500 arrive, the gathered count becomes 532 and the next pass asks
// for 524.
int remaining = *(int*)header - (int)received;
if (0 < remaining)
{
int count = LorrazoClientTaskRecvData((LorrazoClientTask*)client, (byte*)((int)received + *(int*)((nint)client + 332)), remaining);
if (count < 0)
{
return;
}
if (count == 0)
{
break;
}
*(int*)((nint)client + 336) = *(int*)((nint)client + 336) + count;
}
}
int size = *(int*)header;
// Frame type 100 tells the ring buffer to ignore the id at offset 12. Any other type is processed
// first and then pushed with the header fields at 8 and 12, the two 64-bit values at 16 and 24,
// and the payload that starts after byte 32. Resetting the gathered count to 0 starts the next
// frame.
if (size <= *(int*)((nint)client + 336))
{
if (*(int*)((nint)header + 8) == 100)
{
RingBufferIgnoreEvent((LorrazoRingBuffer*)*(int*)((nint)client + 328), *(int*)((nint)header + 12));
}
else
{
RemoteLiveClientProcessPayload(client, (byte*)(*(int*)((nint)client + 332) + 32), size - 32);
RingBufferPush((LorrazoRingBuffer*)*(int*)((nint)client + 328), *(int*)((nint)header + 8), *(int*)((nint)header + 12), *(long*)((nint)header + 16), *(long*)((nint)header + 24), (byte*)(*(int*)((nint)client + 332) + 32), *(int*)header - 32);
}
*(int*)((nint)client + 336) = 0;
}
}
RingBufferUnlockData((LorrazoRingBuffer*)*(int*)((nint)client + 328));
}

internal static unsafe int PlayerGetParameters(CPlayer* player, uint* flags, uint* queue)

{

return -2147467263;
}

internal static unsafe IMFAsyncCallback* AsInterface(IMFAsyncCallback* callback)

{

return callback;
}

/// <summary>
/// An event already stored at offset 36 returns a failure code without creating a second one. The
/// new event is auto-reset, starts unsignaled and has no name. It is stored even when null, and
/// then GetLastError is turned into the result.
/// </summary>
internal static unsafe int PlayerCreateCloseEvent(CPlayer* player)

{

if (*(int*)((nint)player + 36) != 0)
{
return -1072871856;
}
int hr = 0;
void* closeEvent = CreateEventW(null, 0, 0, null);
*(int*)((nint)player + 36) = (int)closeEvent;
if (closeEvent == null)
{
hr = HRESULT_FROM_WIN32(GetLastError());
}
return hr;
}

/// <summary>
/// States 4 and 5 may start playback, but only when the pointers at offsets 12 and 16 are both set.
/// Otherwise it returns one failure code, and any other state returns a different failure code.
/// </summary>
internal static unsafe int PlayerPlay(CPlayer* player)

{

int state = *(int*)((nint)player + 32);
if (state == 4 || state == 5)
{
if (*(int*)((nint)player + 12) != 0 && *(int*)((nint)player + 16) != 0)
{
return PlayerStartPlayback(player);
}
return -2147418113;
}
return -1072875854;
}

/// <summary>
/// Closes the session first and returns that result. The close event handle is closed and zeroed
/// only if present, so calling this twice does not close the handle twice.
/// </summary>
internal static unsafe int PlayerShutdown(CPlayer* player)

{

int hr = PlayerCloseSession(player);
void* closeEvent = (void*)*(int*)((nint)player + 36);
if (closeEvent != null)
{
CloseHandle(closeEvent);
*(int*)((nint)player + 36) = 0;
}
return hr;
}

/// <summary>
/// Setting state 5 here is what lets PlayerPlay start again after playback ends.
/// </summary>
internal static unsafe int PlayerOnPresentationEnded(CPlayer* player, IMFMediaEvent* pEvent)

{

*(int*)((nint)player + 32) = 5;
return 0;
}

internal static unsafe void** ToVoidPointer(IMFSimpleAudioVolume** pp)

{

return (void**)pp;
}

internal static unsafe void** ToVoidPointer(IMFMediaEvent** pp)

{

return (void**)pp;
}

internal static unsafe void** ToVoidPointer(IMFVideoDisplayControl** pp)

{

return (void**)pp;
}

internal static unsafe void** ToVoidPointer(IMFMediaSource** pp)

{

return (void**)pp;
}

/// <summary>
/// Values that are zero or negative as signed ints pass through unchanged, so success stays 0.
/// Others keep their low 16 bits ORed with 0x80070000, for example 5 becomes 0x80070005.
/// </summary>
internal static int HRESULT_FROM_WIN32(uint x)

{

if ((int)x <= 0)
{
return (int)x;
}
return (int)(x & 65535u | 2147942400u);

}

/// <summary>
/// Compares the 16 bytes one by one and returns 1 for equal and 0 at the first difference.
/// </summary>
internal static unsafe int IsEqualGUID(_GUID* rguid1, _GUID* rguid2)

{

byte* left = (byte*)rguid1;
byte* right = (byte*)rguid2;
for (int index = 0; index < 16; index++)
{
if (left[index] != right[index])
{
return 0;
}
}
return 1;

}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool GuidEquals(_GUID* guidOne, _GUID* guidOther)

{

return IsEqualGUID(guidOne, guidOther) != 0;
}

/// <summary>
/// Returns the media type stored at offset 8 without adding a reference.
/// </summary>
internal static unsafe IMFMediaType* MediaTypeBuilderGetType(MediaFoundationSamples.MediaTypeBuilder* builder)

{

return (IMFMediaType*)*(int*)((nint)builder + 8);
}

internal static unsafe int PresentEngineOnCreateVideoSamples(D3DPresentEngine* engine, _D3DPRESENT_PARAMETERS_* pp)

{

return 0;
}

internal static unsafe void PresentEngineOnReleaseResources(D3DPresentEngine* engine)

{

}

/// <summary>
/// Creates the Direct3D9Ex object into offset 76. Only if that succeeds does it create the device
/// manager, with its reset token at offset 8 and the manager at offset 84. The first failure is
/// returned.
/// </summary>
internal static unsafe int PresentEngineInitializeD3D(D3DPresentEngine* engine)

{

int hr = Direct3DCreate9Ex(32u, (IDirect3D9Ex**)((nint)engine + 76));
if (hr >= 0)
{
hr = DXVA2CreateDirect3DDeviceManager9((uint*)((nint)engine + 8), (IDirect3DDeviceManager9**)((nint)engine + 84));
}
return hr;
}

/// <summary>
/// Stores the count at offset 12 without checking its range and always reports success.
/// </summary>
internal static unsafe int PresentEngineSetBufferCount(D3DPresentEngine* engine, int bufferCount)

{

*(int*)((nint)engine + 12) = bufferCount;
return 0;
}

/// <summary>
/// A null builder is left alone. Otherwise the builder is released and the caller's pointer
/// cleared, so a repeated call is harmless.
/// </summary>
internal static unsafe void VideoTypeBuilderSafeRelease(MediaFoundationSamples.VideoTypeBuilder** ppBuilder)

{

void* builder = (void*)*(int*)ppBuilder;
if (builder != null)
{
RefCountedObjectRelease((MediaFoundationSamples.RefCountedObject*)builder);
*(int*)ppBuilder = 0;
}
}

/// <summary>
/// HI32 and LO32 split a value built by Pack2UINT32AsUINT64. For example, packing 1920 and 1080
/// gives 0x0000078000000438, and HI32 returns 1920 while LO32 returns 1080.
/// </summary>
internal static uint HI32(ulong unPacked)

{

return (uint)(unPacked >> 32);
}

internal static uint LO32(ulong unPacked)

{

return (uint)unPacked;
}

internal static unsafe void Unpack2UINT32AsUINT64(ulong unPacked, uint* punHigh, uint* punLow)

{

*punHigh = (uint)(unPacked >> 32);
*punLow = (uint)unPacked;
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool GuidNotEquals(_GUID* guidOne, _GUID* guidOther)

{

return IsEqualGUID(guidOne, guidOther) == 0;
}

internal static float fabsf(float _X)

{

return Math.Abs(_X);
}

/// <summary>
/// The ushort at offset 0 is a fraction scaled by 1/65536, and the signed short at offset 2 is the
/// whole part. For example, value 2 with fraction 32768 gives 2.5.
/// </summary>
internal static unsafe float MFOffsetToFloat(_MFOffset* offset)

{

return (float)(*(ushort*)offset * 1.52587890625e-05 + *(short*)((nint)offset + 2));
}

/// <summary>
/// LockModule and UnlockModule change the module lock count atomically, so threads can call them
/// concurrently.
/// </summary>
internal static void LockModule()

{

Interlocked.Increment(ref moduleLockCount);
}

internal static void UnlockModule()

{

Interlocked.Decrement(ref moduleLockCount);
}

/// <summary>
/// A null output returns a failure code. Otherwise the area is read from the media type stored at
/// the builder's offset 8.
/// </summary>
internal static unsafe int VideoTypeBuilderGetArea(MediaFoundationSamples.VideoTypeBuilder* builder, _MFVideoArea* pArea)

{

if (pArea == null)
{
return -2147467261;
}
return MediaTypeGetVideoArea((IMFMediaType*)*(int*)((nint)builder + 8), pArea);
}

/// <summary>
/// Same conversion as MFOffsetToFloat, then truncated toward zero. For example, 2.5 becomes 2 and
/// -0.5 becomes 0.
/// </summary>
internal static unsafe int OffsetToInt(_MFOffset* offset)

{

return (int)(*(ushort*)offset * 1.52587890625e-05 + *(short*)((nint)offset + 2));
}

/// <summary>
/// Scheduler offsets: callback at 56, worker thread id at 60, thread handle at 64, a second handle
/// at 72, sample queue at 8, clock rate as a float at 76, frame duration at 80 and last sample time
/// at 96.
/// </summary>
internal static unsafe void SchedulerSetCallback(Scheduler* scheduler, SchedulerCallback* pCB)

{

*(int*)((nint)scheduler + 56) = (int)pCB;
}

internal static unsafe void SchedulerSetClockRate(Scheduler* scheduler, float fRate)

{

*(float*)((nint)scheduler + 76) = fRate;
}

internal static unsafe long* SchedulerLastSampleTime(Scheduler* scheduler)

{

return (long*)((nint)scheduler + 96);
}

internal static unsafe long* SchedulerFrameDuration(Scheduler* scheduler)

{

return (long*)((nint)scheduler + 80);
}

internal static unsafe HWND__* PresentEngineGetVideoWindow(D3DPresentEngine* engine)

{

return (HWND__*)*(int*)((nint)engine + 16);
}

internal static unsafe uint PresentEngineGetRefreshRate(D3DPresentEngine* engine)

{

return (uint)(*(int*)((nint)engine + 44));
}

/// <summary>
/// These display-control methods return one fixed failure HRESULT and write nothing to their
/// outputs.
/// </summary>
internal static unsafe int PresenterGetNativeVideoSize(EVRCustomPresenter* presenter, tagSIZE* pszVideo, tagSIZE* pszARVideo)

{

return -2147467263;
}

internal static unsafe int PresenterGetIdealVideoSize(EVRCustomPresenter* presenter, tagSIZE* pszMin, tagSIZE* pszMax)

{

return -2147467263;
}

internal static unsafe int PresenterSetAspectRatioMode(EVRCustomPresenter* presenter, uint dwAspectRatioMode)

{

return -2147467263;
}

internal static unsafe int PresenterGetAspectRatioMode(EVRCustomPresenter* presenter, uint* pdwAspectRatioMode)

{

return -2147467263;
}

internal static unsafe int PresenterGetCurrentImage(EVRCustomPresenter* presenter, tagBITMAPINFOHEADER* pBih, byte** pDib, uint* pcbDib, long* pTimeStamp)

{

return -2147467263;
}

internal static unsafe int PresenterSetBorderColor(EVRCustomPresenter* presenter, uint Clr)

{

return -2147467263;
}

internal static unsafe int PresenterGetBorderColor(EVRCustomPresenter* presenter, uint* pClr)

{

return -2147467263;
}

internal static unsafe int PresenterSetRenderingPrefs(EVRCustomPresenter* presenter, uint dwRenderFlags)

{

return -2147467263;
}

internal static unsafe int PresenterGetRenderingPrefs(EVRCustomPresenter* presenter, uint* pdwRenderFlags)

{

return -2147467263;
}

internal static unsafe int PresenterSetFullscreen(EVRCustomPresenter* presenter, int bFullscreen)

{

return -2147467263;
}

internal static unsafe int PresenterGetFullscreen(EVRCustomPresenter* presenter, int* pbFullscreen)

{

return -2147467263;
}

/// <summary>
/// The presenter state is the int at offset 64. State 4 turns into the failure code, and every
/// other state passes.
/// </summary>
internal static unsafe int PresenterCheckShutdown(EVRCustomPresenter* presenter)

{

return *(int*)((nint)presenter + 64) != 4 ? 0 : -1072873851;
}

/// <summary>
/// Reports 1 only for states 1 and 3, and 0 for every other state.
/// </summary>
internal static unsafe int PresenterIsActive(EVRCustomPresenter* presenter)

{

int state = *(int*)((nint)presenter + 64);
return state == 1 || state == 3 ? 1 : 0;
}

/// <summary>
/// A rate of exactly 0.0 at offset 324 counts as scrubbing.
/// </summary>
internal static unsafe int PresenterIsScrubbing(EVRCustomPresenter* presenter)

{

return *(float*)((nint)presenter + 324) == 0f ? 1 : 0;
}

/// <summary>
/// The presenter pointer lies 8 bytes past its RefCountedObject base, so the base is recovered
/// before the release.
/// </summary>
internal static unsafe uint PresenterRelease(EVRCustomPresenter* presenter)

{

return RefCountedObjectRelease((MediaFoundationSamples.RefCountedObject*)((nint)presenter - 8));
}

internal static unsafe IMFVideoDeviceID* AsInterface(IMFVideoDeviceID* deviceId)

{

return deviceId;
}

internal static unsafe IMFVideoPresenter* AsInterface(IMFVideoPresenter* presenter)

{

return presenter;
}

internal static unsafe IMFRateSupport* AsInterface(IMFRateSupport* rateSupport)

{

return rateSupport;
}

internal static unsafe IMFGetService* AsInterface(IMFGetService* getService)

{

return getService;
}

internal static unsafe IMFTopologyServiceLookupClient* AsInterface(IMFTopologyServiceLookupClient* lookupClient)

{

return lookupClient;
}

internal static unsafe IMFVideoDisplayControl* AsInterface(IMFVideoDisplayControl* displayControl)

{

return displayControl;
}

internal static unsafe IEVRPresenterRegisterCallback* AsInterface(IEVRPresenterRegisterCallback* registerCallback)

{

return registerCallback;
}

internal static unsafe IEVRPresenterSettings* AsInterface(IEVRPresenterSettings* settings)

{

return settings;
}

internal static unsafe IEVRTrustedVideoPlugin* AsInterface(IEVRTrustedVideoPlugin* trustedPlugin)

{

return trustedPlugin;
}

/// <summary>
/// The frame-step sample list is stored at offset 4 of the structure.
/// </summary>
internal static unsafe void FrameStepDtor(EVRCustomPresenter.FrameStep* frameStep)

{

VideoSampleListDtor((MediaFoundationSamples.VideoSampleList*)((nint)frameStep + 4));
}

internal static unsafe IMFClockStateSink* AsInterface(IMFClockStateSink* clockStateSink)

{

return clockStateSink;
}

/// <summary>
/// Sets the flag at offset 292 before checking offset 344. If 344 is zero, it returns a failure
/// code with the flag still set. Otherwise it runs the output loop.
/// </summary>
internal static unsafe int PresenterProcessInputNotify(EVRCustomPresenter* presenter)

{

int hr = 0;
*(int*)((nint)presenter + 292) = 1;
if (*(int*)((nint)presenter + 344) == 0)
{
hr = -1072861856;
}
else
{
PresenterProcessOutputLoop(presenter);
}
return hr;
}

/// <summary>
/// The scheduler is embedded at offset 128, and the value at offset 332 is passed to
/// SchedulerStart.
/// </summary>
internal static unsafe int PresenterStartScheduler(EVRCustomPresenter* presenter)

{

return SchedulerStart((Scheduler*)((nint)presenter + 128), *(int*)((nint)presenter + 332));
}

internal static unsafe int PresenterStopScheduler(EVRCustomPresenter* presenter)

{

return SchedulerStop((Scheduler*)((nint)presenter + 128));
}

/// <summary>
/// Adds cSteps to the pending count at offset 92 and sets the flag at offset 68. The frame step
/// starts now only in state 1; in any other state the steps are only added up.
/// </summary>
internal static unsafe int PresenterPrepareFrameStep(EVRCustomPresenter* presenter, uint cSteps)

{

int hr = 0;
*(int*)((nint)presenter + 92) = *(int*)((nint)presenter + 92) + (int)cSteps;
*(int*)((nint)presenter + 68) = 1;
if (*(int*)((nint)presenter + 64) == 1)
{
hr = PresenterStartFrameStep(presenter);
}
return hr;
}

/// <summary>
/// Keeps calling PresenterProcessOutput while the flag at offset 292 is set. One specific failure
/// code breaks out to the end-of-stream check, while any other failure returns without that check.
/// </summary>
internal static unsafe void PresenterProcessOutputLoop(EVRCustomPresenter* presenter)

{

while (*(int*)((nint)presenter + 292) != 0)
{
int hr = PresenterProcessOutput(presenter);
if (hr != 0)
{
if (hr != -1072861838)
{
return;
}
break;
}
}
PresenterCheckEndOfStream(presenter);
}

/// <summary>
/// Increments the counter at offset 288 before flushing. Samples are flushed before the pool at
/// offset 232 is cleared, and the engine's resources are released last.
/// </summary>
internal static unsafe void PresenterReleaseResources(EVRCustomPresenter* presenter)

{

*(int*)((nint)presenter + 288) = *(int*)((nint)presenter + 288) + 1;
PresenterFlush(presenter);
SamplePoolClear((SamplePool*)((nint)presenter + 232));
PresentEngineReleaseResources((D3DPresentEngine*)*(int*)((nint)presenter + 328));
}

internal static unsafe int PresenterRegisterCallback(EVRCustomPresenter* presenter, IEVRPresenterCallback* pCallback)

{

// The presenter keeps no copy of the callback. It goes straight to the present engine stored at
// offset 328.
PresentEngineRegisterCallback((D3DPresentEngine*)*(int*)((nint)presenter + 328), pCallback);
return 0;
}

internal static unsafe int PresenterSetBufferCount(EVRCustomPresenter* presenter, int bufferCount)

{

return PresentEngineSetBufferCount((D3DPresentEngine*)*(int*)((nint)presenter + 328), bufferCount);
}

/// <summary>
/// Always reports 0 through pYes and returns success.
/// </summary>
internal static unsafe int PresenterIsInTrustedVideoMode(EVRCustomPresenter* presenter, int* pYes)

{

*pYes = 0;
return 0;
}

internal static unsafe int PresenterCanConstrict(EVRCustomPresenter* presenter, int* pYes)

{

*pYes = 0;
return 0;
}

internal static unsafe int PresenterSetConstriction(EVRCustomPresenter* presenter, uint dwKPix)

{

return 0;
}

internal static unsafe int PresenterDisableImageExport(EVRCustomPresenter* presenter, int bDisable)

{

return 0;
}

/// <summary>
/// The area is OffsetX at 0, OffsetY at 4, width at 8 and height at 12. Each truncated offset plus
/// its extent must not exceed the frame. For example, offset 10 with width 1910 fits 1920, but
/// offset 11 does not.
/// </summary>
internal static unsafe int ValidateVideoArea(_MFVideoArea* area, uint width, uint height)

{

float offsetX = MFOffsetToFloat((_MFOffset*)area);
if ((int)offsetX + *(int*)((nint)area + 8) <= (int)width)
{
float offsetY = MFOffsetToFloat((_MFOffset*)((nint)area + 4));
if ((int)offsetY + *(int*)((nint)area + 12) <= (int)height)
{
return 0;
}
}
return -1072875852;
}

internal static unsafe int AsyncCallbackGetParameters(MediaFoundationSamples.AsyncCallback* callback, uint* flags, uint* queue)

{

return -2147467263;
}

/// <summary>
/// Puts unHigh in the upper 32 bits and unLow in the lower 32 bits, the inverse of
/// Unpack2UINT32AsUINT64.
/// </summary>
internal static ulong Pack2UINT32AsUINT64(uint unHigh, uint unLow)

{

return ((ulong)unHigh << 32 | unLow);
}

/// <summary>
/// The time is in 100-nanosecond units, so dividing by 10000 gives milliseconds, truncated. For
/// example, 15,000,000 becomes 1500.
/// </summary>
internal static unsafe int TicksToMilliseconds(long* time)

{

return (int)(*time / 10000L);
}

/// <summary>
/// With no thread handle at offset 64 it returns success at once, so calling it twice is harmless.
/// The posted message makes the worker thread exit, and the infinite wait ensures it has ended
/// before the handles are closed and the queue cleared.
/// </summary>
internal static unsafe int SchedulerStop(Scheduler* scheduler)

{

if (*(int*)((nint)scheduler + 64) == 0)
{
return 0;
}
PostThreadMessageW((uint)(*(int*)((nint)scheduler + 60)), 1024u, 0u, 0);
WaitForSingleObject((void*)*(int*)((nint)scheduler + 64), uint.MaxValue);
CloseHandle((void*)*(int*)((nint)scheduler + 64));
*(int*)((nint)scheduler + 64) = 0;
CloseHandle((void*)*(int*)((nint)scheduler + 72));
*(int*)((nint)scheduler + 72) = 0;
SchedulerSampleQueueClear((SchedulerSampleQueue*)((nint)scheduler + 8));
// timeEndPeriod must be given the same period as the timeBeginPeriod call it balances, here 1
// millisecond.
timeEndPeriod(1u);
return 0;

}

/// <summary>
/// A null parameter exits with uint.MaxValue. Otherwise the worker loop runs on the given
/// scheduler.
/// </summary>
internal static unsafe uint SchedulerThreadProc(void* lpParameter)

{

if (lpParameter == null)
{
return uint.MaxValue;
}
return SchedulerThreadProcPrivate((Scheduler*)lpParameter);

}

/// <summary>
/// A reason of uint.MaxValue means no loader notification is recorded. The values 1 and 0 are
/// treated as process attach and detach.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static bool NativeDllMainReasonKnown()

{

return __native_dllmain_reason != uint.MaxValue;
}

[return: MarshalAs(UnmanagedType.U1)]
internal static bool IsProcessAttach()

{

return __native_dllmain_reason == 1u;
}

[return: MarshalAs(UnmanagedType.U1)]
internal static bool IsProcessDetach()

{

return __native_dllmain_reason == 0u;
}

/// <summary>
/// Counts as outside the loader lock when no reason is recorded, or when the reason is neither
/// attach nor detach.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static bool IsOutsideLoaderLock()

{

if (__native_dllmain_reason == uint.MaxValue)
{
return true;
}
return __native_dllmain_reason != 1u && __native_dllmain_reason != 0u;

}

internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)

{

throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);

}

internal static void ThrowModuleLoadException(string errorMessage)

{

throw new ModuleLoadException(errorMessage);

}

internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)

{

throw new ModuleLoadException(errorMessage, innerException);

}

internal static void RegisterModuleUninitializer(EventHandler handler)

{

ModuleUninitializer._ModuleUninitializer.AddHandler(handler);

}

/// <summary>
/// Reads the native GUID as a 4-byte Data1, two 2-byte fields at offsets 4 and 6, and eight single
/// bytes from offset 8 onward.
/// </summary>
[SecuritySafeCritical]
internal static unsafe Guid ToManagedGuid(_GUID* guid)

{

Guid result = new Guid((uint)(*(int*)guid), *(ushort*)((nint)guid + 4), *(ushort*)((nint)guid + 6), *(byte*)((nint)guid + 8), *(byte*)((nint)guid + 9), *(byte*)((nint)guid + 10), *(byte*)((nint)guid + 11), *(byte*)((nint)guid + 12), *(byte*)((nint)guid + 13), *(byte*)((nint)guid + 14), *(byte*)((nint)guid + 15));
return result;

}

[SecuritySafeCritical]
internal static unsafe int DefaultDomainCallback(void* cookie)

{

GC.KeepAlive(int.MaxValue);
return 0;
}

/// <summary>
/// Needs initialization if per-process parts exist and have not run yet, or native parts exist,
/// have not run, and native start-up is still uninitialized.
/// </summary>
[SecuritySafeCritical]
[return: MarshalAs(UnmanagedType.U1)]
internal static bool DefaultDomainNeedsInitialization()

{

return (DefaultDomainHasPerProcess() && !defaultDomainInitializedPerProcess) || (DefaultDomainHasNative() && !defaultDomainInitializedNative && __native_startup_state == __enative_startup_state.__uninitialized);
}

[return: MarshalAs(UnmanagedType.U1)]
internal static bool DefaultDomainNeedsUninitialization()

{

return defaultDomainNeedsUninitialization;
}

internal static void ResetInitialized()

{

initialized = 0;
}

internal static void ResetUninitialized()

{

uninitialized = 0;
}

internal static void ResetIsDefaultDomain()

{

isDefaultDomain = false;
}

internal static void ResetPerProcessProgress()

{

perProcessProgress = Progress.State.Uninitialized;
}

internal static void ResetNativeProgress()

{

nativeProgress = Progress.State.Uninitialized;
}

internal static void ResetPerAppDomainProgress()

{

perAppDomainProgress = Progress.State.Uninitialized;
}

internal static void ResetVtablesProgress()

{

vtablesProgress = Progress.State.Uninitialized;
}

/// <summary>
/// The message is stored in the support GC root before the step runs. If the step fails,
/// LanguageSupportInitialize reads the message back through GcRootGet and reports this stage.
/// </summary>
[SecurityCritical]
internal static unsafe void InitializeDefaultAppDomain(LanguageSupport* support)

{

GcRootAssign((gcroot*)support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
DefaultDomainInitialize();

}

/// <summary>
/// Updates the stage message first, and then adds DomainUnload to the module uninitializer so
/// unload callbacks will run.
/// </summary>
[DebuggerStepThrough]
[SecurityCritical]
internal static unsafe void InitializeUninitializer(LanguageSupport* support)

{

GcRootAssign((gcroot*)support, "The C++ module failed to load during registration for the unload events.\n");
RegisterModuleUninitializer(new EventHandler(DomainUnload));

}

[SecurityCritical]
internal static void CallAppExitCallbacks()

{

_app_exit_callback();

}

/// <summary>
/// Runs the exit callbacks, then clears the per-process flag. _cexit runs and native start-up is
/// reset only if this domain started the native part.
/// </summary>
[SecurityCritical]
internal static unsafe int DefaultDomainExitCallback(void* cookie)

{

_exit_callback();
defaultDomainInitializedPerProcess = false;
if (defaultDomainStartedNative)
{
_cexit();
__native_startup_state = __enative_startup_state.__uninitialized;
defaultDomainStartedNative = false;
}
defaultDomainInitializedNative = false;
return 0;

}

/// <summary>
/// Runs only after initialization. The exchange on uninitialized lets only the first unload
/// proceed, and only the unload that brings the domain count to 0 uninitializes the default domain.
/// </summary>
[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
[PrePrepareMethod]
[SecurityCritical]
internal static void DomainUnload(object source, EventArgs arguments)

{

if (initialized != 0 && Interlocked.Exchange(ref uninitialized, 1) == 0)
{
bool lastDomain = Interlocked.Decrement(ref appDomainCount) == 0;
CallAppExitCallbacks();
if (lastDomain)
{
DefaultDomainUninitialize();
}
}
}

/// <summary>
/// Undoes the count increment from LanguageSupportInitialize and runs exit callbacks. Any failure
/// here is wrapped together with the original load failure, so neither exception is lost.
/// </summary>
[DebuggerStepThrough]
[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
[SecurityCritical]
internal static unsafe void Cleanup(LanguageSupport* support, Exception innerException)

{

try
{
bool lastDomain = Interlocked.Decrement(ref appDomainCount) == 0;
CallAppExitCallbacks();
if (lastDomain)
{
DefaultDomainUninitialize();
}
}

catch (Exception nestedException)
{
ThrowNestedModuleLoadException(innerException, nestedException);
}

catch
{
ThrowNestedModuleLoadException(innerException, null);
}

}

[SecurityCritical]
internal static unsafe LanguageSupport* LanguageSupportCtor(LanguageSupport* support)

{

GcRootCtor((gcroot*)support);
return support;

}

[SecurityCritical]
internal static unsafe void LanguageSupportDtor(LanguageSupport* support)

{

GcRootDtor((gcroot*)support);
}

/// <summary>
/// The appDomainCount increment sits in a finally block of a constrained region, so it cannot be
/// interrupted between the increment and setting countIncremented. The catch blocks then call
/// Cleanup only when the count really was raised. The module-load exception carries the last stage
/// message stored in the GC root.
/// </summary>
[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
[SecurityCritical]
[DebuggerStepThrough]
internal static unsafe void LanguageSupportInitialize(LanguageSupport* support)

{

bool countIncremented = false;
RuntimeHelpers.PrepareConstrainedRegions();
try
{
GcRootAssign((gcroot*)support, "The C++ module failed to load.\n");
RuntimeHelpers.PrepareConstrainedRegions();
try
{

}

finally
{
Interlocked.Increment(ref appDomainCount);
countIncremented = true;
}

LanguageSupportInitializeCore(support);

}

catch (Exception exception)
{
if (countIncremented)
{
Cleanup(support, exception);
}
ThrowModuleLoadException(GcRootGet((gcroot*)support), exception);
}

catch
{
if (countIncremented)
{
Cleanup(support, null);
}
ThrowModuleLoadException(GcRootGet((gcroot*)support), null);
}

}

/// <summary>
/// Allocates a normal GCHandle with a null target and keeps its raw value in the first 4 bytes.
/// GcRootDtor frees the handle and zeroes the word.
/// </summary>
[SecuritySafeCritical]
[DebuggerStepThrough]
internal static unsafe gcroot* GcRootCtor(gcroot* root)

{

IntPtr handle = (IntPtr)GCHandle.Alloc(null);
*(int*)root = (int)handle.ToPointer();
return root;

}

[SecurityCritical]
[DebuggerStepThrough]
internal static unsafe void GcRootDtor(gcroot* root)

{

GCHandle handle = (GCHandle)new IntPtr(*(int*)root);
handle.Free();
*(int*)root = 0;
}

[DebuggerStepThrough]
[SecurityCritical]
internal static unsafe gcroot* GcRootAssign(gcroot* root, string message)

{

GCHandle handle = (GCHandle)new IntPtr(*(int*)root);
handle.Target = message;
return root;

}

/// <summary>
/// Casts the target to string, so the root must hold a string or null. Here only the stage messages
/// are ever stored in it.
/// </summary>
[SecuritySafeCritical]
internal static unsafe string GcRootGet(gcroot* root)

{

GCHandle handle = (GCHandle)new IntPtr(*(int*)root);
return (string)handle.Target;

}

/// <summary>
/// Returns the GCHandle boxed as a ValueType, or null when no handle is stored.
/// </summary>
[DebuggerStepThrough]
[SecurityCritical]
internal static unsafe ValueType AtExitLockHandle()
{
if (atExitLockHandle != null)
{
return GCHandle.FromIntPtr(new IntPtr(atExitLockHandle));
}
return null;
}

/// <summary>
/// The stored handle is cleared before AtExitLockAllocHandle stores a new handle for the value.
/// </summary>
[DebuggerStepThrough]
[SecurityCritical]
internal static unsafe void AtExitLockSet(object value)

{

atExitLockHandle = null;
AtExitLockAllocHandle(value);
}

[SecuritySafeCritical]
[DebuggerStepThrough]
[return: MarshalAs(UnmanagedType.U1)]
internal static bool AtExitLockIsInitialized()

{

return AtExitLockObject() != null;
}

/// <summary>
/// Creates the lock object on first use and resets the count. The first caller therefore ends with
/// a count of 1.
/// </summary>
[SecurityCritical]
[DebuggerStepThrough]
internal static void AtExitLockAddRef()

{

if (!AtExitLockIsInitialized())
{
    AtExitLockSet(new object());
    atExitLockRefCount = 0;
}
atExitLockRefCount = atExitLockRefCount + 1;
}

/// <summary>
/// Frees the lock's handle when the count drops to 0. After that, AtExitLockIsInitialized reports
/// false.
/// </summary>
[SecurityCritical]
[DebuggerStepThrough]
internal static void AtExitLockRemoveRef()

{

atExitLockRefCount = atExitLockRefCount - 1;
if (atExitLockRefCount == 0)
{
	AtExitLockFreeHandle();
}

}

[DebuggerStepThrough]
[SecurityCritical]
internal static void AtExitLockEnter()

{

Monitor.Enter(AtExitLockObject());
}

[SecurityCritical]
[DebuggerStepThrough]
internal static void AtExitLockExit()

{

Monitor.Exit(AtExitLockObject());
}

/// <summary>
/// Returns false without locking when no lock object exists. Callers should call AtExitLockTryExit
/// only after this returned true.
/// </summary>
[SecurityCritical]
[DebuggerStepThrough]
[return: MarshalAs(UnmanagedType.U1)]
internal static bool AtExitLockTryEnter()

{

bool entered = false;
if (AtExitLockIsInitialized())
{
AtExitLockEnter();
entered = true;
}
return entered;

}

[DebuggerStepThrough]
[SecurityCritical]
[return: MarshalAs(UnmanagedType.U1)]
internal static bool AtExitLockTryExit()

{

bool exited = false;
if (AtExitLockIsInitialized())
{
AtExitLockExit();
exited = true;
}
return exited;

}

/// <summary>
/// Adds a reference, then reports whether a lock object now exists.
/// </summary>
[SecurityCritical]
[DebuggerStepThrough]
[return: MarshalAs(UnmanagedType.U1)]
internal static bool AtExitLockAddRefChecked()

{

AtExitLockAddRef();
return AtExitLockIsInitialized();
}

[SecurityCritical]
[DebuggerStepThrough]
internal static void AtExitLockRelease()

{

AtExitLockRemoveRef();
}

/// <summary>
/// Returns -1 for a null function or when the lock is unavailable. The begin and end pointers are
/// decoded, the callback is appended, and both pointers are stored encoded again. An out-of-memory
/// failure during the final 16-byte regrowth is caught, and registered stays null, so the result is
/// -1.
/// </summary>
[SecurityCritical]
internal static unsafe int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e)

{

delegate*<void> registered = null;
if (func == null)
{
return -1;
}
if (AtExitLockTryEnter())
{
try
{
try
{
delegate*<void>* begin = (delegate*<void>*)DecodePointer(*__ponexitbegin_e);
delegate*<void>* end = (delegate*<void>*)DecodePointer(*__ponexitend_e);
int usedBytes = (int)((nint)end - (nint)begin);
// Grows the list only when the used entries are at least the capacity. For example, with capacity
// 32 and 31 entries there is still room, while 32 entries trigger growth.
if (*__pexit_list_size - 1u < (uint)usedBytes >> 2)
{
try
{
// Grows by the current byte size, capped at 2048 bytes, and raises the capacity by up to 512
// slots. For example, 32 slots become 64, 512 become 1024, and 1024 become 1536, which is 6144
// bytes.
uint currentBytes = *__pexit_list_size * 4u;
uint growth = currentBytes < 2048u ? currentBytes : 2048u;
IntPtr grown = Marshal.ReAllocHGlobal(new IntPtr(begin), new IntPtr((int)(currentBytes + growth)));
end = (delegate*<void>*)((nint)grown.ToPointer() + usedBytes);
begin = (delegate*<void>*)grown.ToPointer();
uint count = *__pexit_list_size;
*__pexit_list_size = count + (512u < count ? 512u : count);
}
catch (OutOfMemoryException)
{
// If the larger reallocation runs out of memory, the list grows by just 16 bytes, or 4 slots. The
// end pointer is rebuilt at the same offset from the new base.
IntPtr grown = Marshal.ReAllocHGlobal(new IntPtr(begin), new IntPtr((int)(*__pexit_list_size * 4u + 16u)));
end = (delegate*<void>*)((nint)grown.ToPointer() - (nint)begin + (nint)end);
begin = (delegate*<void>*)grown.ToPointer();
*__pexit_list_size = *__pexit_list_size + 4u;
}
}
*end = func;
end = end + 1;
registered = func;
*__ponexitbegin_e = (delegate*<void>*)EncodePointer(begin);
*__ponexitend_e = (delegate*<void>*)EncodePointer(end);
}
catch (OutOfMemoryException)
{
}
}
finally
{
AtExitLockTryExit();
}
if (registered != null)
{
return 0;
}
}
return -1;
}

/// <summary>
/// Allocates 128 bytes, room for 32 entries, and stores the same encoded address as both begin and
/// end, which means the list is empty. It returns 1 only when the lock could be set up, and 0
/// otherwise.
/// </summary>
[DebuggerStepThrough]
[SecurityCritical]
internal static unsafe int _initatexit_m()

{

int result = 0;
if (AtExitLockAddRefChecked())
{
IntPtr memory = Marshal.AllocHGlobal(128);
__onexitbegin_m = (delegate*<void>*)EncodePointer(memory.ToPointer());
__onexitend_m = __onexitbegin_m;
__exit_list_size = 32u;
result = 1;
}
return result;

}

/// <summary>
/// Sets up the app-domain list the same way as _initatexit_m. It returns 1 even when the lock was
/// unavailable and no list was allocated.
/// </summary>
[DebuggerStepThrough]
[SecurityCritical]
internal static unsafe int _initatexit_app_domain()

{

if (AtExitLockAddRefChecked())
{
IntPtr memory = Marshal.AllocHGlobal(128);
__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(memory.ToPointer());
__onexitend_app_domain = __onexitbegin_app_domain;
__exit_list_size_app_domain = 32u;
}
return 1;

}

[DebuggerStepThrough]
internal static ModuleHandle GetThisModuleHandle()
{
return typeof(ThisModule).Module.ModuleHandle;
}

/// <summary>
/// Treats the pointer's value as a metadata token in this module, resolves it to a method, and
/// returns that method's callable entry address.
/// </summary>
[SecurityCritical]
[DebuggerStepThrough]
internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
{
    RuntimeMethodHandle method = GetThisModuleHandle().ResolveMethodHandle((int)methodToken);
    IntPtr value = method.GetFunctionPointer();
    return (delegate*<void*>)value.ToPointer();
}
}
