/*
 * Declares the static state and the native entry points that Module1's managed code calls. Every
 * import binds by name to an export of MediaFoundationInterop.dll. A ThisCall import takes the
 * native object as its first pointer, the way a C++ member function receives this, and a Cdecl
 * import is a plain function. The static fields are one copy shared by all of Module1's code. The
 * three at-exit helpers keep one managed lock object reachable through a raw pointer until it is
 * freed.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
using CrtImplementationDetails;

// The rest of Module1: the natives and fields that its code calls and the decompiler left out,
// in the form Module1 uses for its natives.
internal unsafe partial class Module1

{

/// <summary>
/// Starts at uint.MaxValue, with all bits set, so a value that has been stored can be told apart
/// from the initial one.
/// </summary>
internal static uint __native_dllmain_reason = uint.MaxValue;

/// <summary>
/// Holds the enum's zero value until something assigns it.
/// </summary>
internal static __enative_startup_state __native_startup_state;

/// <summary>
/// appDomainCount and moduleLockCount are plain static ints with no synchronization of their own,
/// so code that changes them from several threads must use Interlocked or a lock.
/// </summary>
internal static int appDomainCount;

internal static int moduleLockCount;

/// <summary>
/// The four defaultDomain flags all start false.
/// </summary>
internal static bool defaultDomainInitializedPerProcess;

internal static bool defaultDomainNeedsUninitialization;

internal static bool defaultDomainInitializedNative;

internal static bool defaultDomainStartedNative;

internal static uint __exit_list_size;

/// <summary>
/// __onexitbegin_m and __onexitend_m point at entries of type delegate*&lt;void&gt;, each a
/// function with no arguments and no result. Both are null until they are assigned.
/// </summary>
internal static delegate*<void>* __onexitbegin_m;

internal static delegate*<void>* __onexitend_m;

/// <summary>
/// ThisCall passes text as the object. U1 marshals built as a single byte to match a C++ bool, and
/// newSize goes across unchanged as an unsigned value.
/// </summary>
[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="StringTidy", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void StringTidy(std.String* text, [MarshalAs(UnmanagedType.U1)] bool built, uint newSize);

/// <summary>
/// StringAssign is bound twice under one EntryPoint with different parameter lists. C# overload
/// resolution picks the declaration, and the marshaler passes exactly the arguments of that
/// signature.
/// </summary>
[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="StringAssign", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern std.String* StringAssign(std.String* text, std.String* right, uint offset, uint count);

/// <summary>
/// sbyte* is a pointer to 8-bit characters, as a C char* is, and count is passed as given.
/// </summary>
[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="StringAssign", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern std.String* StringAssign(std.String* text, sbyte* ptr, uint count);

/// <summary>
/// count is unsigned, so a negative int cast to it arrives as a very large value; for example,
/// (uint)(-1) is 4294967295.
/// </summary>
[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="HdcpVectorReserve", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void HdcpVectorReserve(std.HdcpVector* vector, uint count);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="RefCountedObjectRelease", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern uint RefCountedObjectRelease(MediaFoundationSamples.RefCountedObject* obj);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="SamplePoolClear", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void SamplePoolClear(SamplePool* pool);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="VideoSampleListDtor", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void VideoSampleListDtor(MediaFoundationSamples.VideoSampleList* list);

/// <summary>
/// A plain Cdecl function rather than a member call, so nothing is passed as this; all four
/// arguments go across as they are.
/// </summary>
[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="HdcpManagerEnumMonitor", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int HdcpManagerEnumMonitor(int data, HMONITOR__* monitor, HDC__* hdc, tagRECT* rect);

/// <summary>
/// Passes size bytes starting at data. The buffer must stay valid for the whole call, and if it
/// comes from a managed array it must be pinned, for example with fixed.
/// </summary>
[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="RemoteLiveClientProcessPayload", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void RemoteLiveClientProcessPayload(LorrazoRemoteLiveClient* client, byte* data, int size);

/// <summary>
/// PreserveSig keeps its default of true, so a failure comes back as the int result instead of an
/// exception. The same holds for every int-returning import here, and callers must check the value.
/// </summary>
[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="PlayerCloseSession", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int PlayerCloseSession(CPlayer* player);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="PlayerStartPlayback", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int PlayerStartPlayback(CPlayer* player);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="PresentEngineReleaseResources", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void PresentEngineReleaseResources(D3DPresentEngine* engine);

/// <summary>
/// Both arguments are raw pointers, so the marshaler does nothing about reference counts or
/// lifetime across this call.
/// </summary>
[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="PresentEngineRegisterCallback", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void PresentEngineRegisterCallback(D3DPresentEngine* engine, IEVRPresenterCallback* callback);

/// <summary>
/// The caller owns the storage behind area, and it must be valid when the call writes to it.
/// </summary>
[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="MediaTypeGetVideoArea", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int MediaTypeGetVideoArea(IMFMediaType* mediaType, _MFVideoArea* area);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="PresenterFlush", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void PresenterFlush(EVRCustomPresenter* presenter);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="PresenterCheckEndOfStream", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void PresenterCheckEndOfStream(EVRCustomPresenter* presenter);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="PresenterStartFrameStep", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int PresenterStartFrameStep(EVRCustomPresenter* presenter);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="PresenterProcessOutput", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int PresenterProcessOutput(EVRCustomPresenter* presenter);

/// <summary>
/// frameRate is passed by value as a 32-bit int.
/// </summary>
[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="SchedulerStart", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int SchedulerStart(Scheduler* scheduler, int frameRate);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="SchedulerThreadProcPrivate", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern uint SchedulerThreadProcPrivate(Scheduler* scheduler);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="SchedulerSampleQueueClear", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void SchedulerSampleQueueClear(SchedulerSampleQueue* list);

/// <summary>
/// The return MarshalAs U1 reads a one-byte C++ bool. Without it the marshaler would expect a
/// four-byte Win32 BOOL.
/// </summary>
[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="DefaultDomainHasPerProcess", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
[return: MarshalAs(UnmanagedType.U1)]
internal static extern bool DefaultDomainHasPerProcess();

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="DefaultDomainHasNative", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
[return: MarshalAs(UnmanagedType.U1)]
internal static extern bool DefaultDomainHasNative();

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="DefaultDomainInitialize", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void DefaultDomainInitialize();

/// <summary>
/// support is passed as a raw pointer, and the caller keeps ownership of the object.
/// </summary>
[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="LanguageSupportInitializeCore", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void LanguageSupportInitializeCore(LanguageSupport* support);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="DefaultDomainUninitialize", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void DefaultDomainUninitialize();

/// <summary>
/// _exit_callback and _app_exit_callback take and return nothing; any effect they have shows only
/// in state they change.
/// </summary>
[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="_exit_callback", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void _exit_callback();

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="_app_exit_callback", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void _app_exit_callback();

// The at-exit lock object lives behind a GCHandle kept in atExitLockHandle.
internal static object AtExitLockObject()
{
// A null field yields null rather than a handle. Otherwise Target returns the object that
// AtExitLockAllocHandle stored.
return atExitLockHandle != null ? GCHandle.FromIntPtr(new IntPtr(atExitLockHandle)).Target : null;
}

internal static void AtExitLockAllocHandle(object value)
{
// GCHandle.Alloc with no type gives a Normal handle, which keeps the object alive but does not pin
// it. The stored pointer is the handle, not the object's address. Each call should be paired with
// AtExitLockFreeHandle.
atExitLockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
}

internal static void AtExitLockFreeHandle()
{
// The null check makes a second free, or a free before any alloc, do nothing.
if (atExitLockHandle != null)
{
// Free lets the object be collected. The field is cleared next, so AtExitLockObject returns null
// instead of reading a freed handle.
GCHandle.FromIntPtr(new IntPtr(atExitLockHandle)).Free();
atExitLockHandle = null;
}
}
}
