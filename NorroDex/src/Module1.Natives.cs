using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
using b;

// The rest of Module1: the natives and fields that its code calls and the decompiler left out,
// in the form Module1 uses for its natives.
internal unsafe partial class Module1

{

internal static uint __native_dllmain_reason = uint.MaxValue;

internal static __enative_startup_state __native_startup_state;

internal static int abm;

internal static int rz;

internal static bool abj;

internal static bool abk;

internal static bool abl;

internal static bool abu;

internal static uint aby;

internal static delegate*<void>* abz;

internal static delegate*<void>* aca;

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="aju", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void aju(std.dh* text, [MarshalAs(UnmanagedType.U1)] bool built, uint newSize);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="ajs", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern std.dh* ajs(std.dh* text, std.dh* right, uint offset, uint count);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="ajs", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern std.dh* ajs(std.dh* text, sbyte* ptr, uint count);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="afj", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void afj(std.ed* vector, uint count);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="anu", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern uint anu(MediaFoundationSamples.RefCountedObject* obj);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="acu", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void acu(SamplePool* pool);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="acw", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void acw(MediaFoundationSamples.aw* list);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="aex", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int aex(int data, HMONITOR__* monitor, HDC__* hdc, tagRECT* rect);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="als", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void als(LorrazoRemoteLiveClient* client, byte* data, int size);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="amt", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int amt(CPlayer* player);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="amu", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int amu(CPlayer* player);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="aos", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void aos(D3DPresentEngine* engine);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="apa", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void apa(D3DPresentEngine* engine, IEVRPresenterCallback* callback);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="aqt", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int aqt(IMFMediaType* mediaType, _MFVideoArea* area);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="ate", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void ate(EVRCustomPresenter* presenter);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="ati", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void ati(EVRCustomPresenter* presenter);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="atk", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int atk(EVRCustomPresenter* presenter);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="ats", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int ats(EVRCustomPresenter* presenter);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="awc", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern int awc(Scheduler* scheduler, int frameRate);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="awj", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern uint awj(Scheduler* scheduler);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.ThisCall, EntryPoint="awn", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void awn(lk* list);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="axb", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
[return: MarshalAs(UnmanagedType.U1)]
internal static extern bool axb();

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="axc", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
[return: MarshalAs(UnmanagedType.U1)]
internal static extern bool axc();

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="axf", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void axf();

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="axt", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void axt(LanguageSupport* support);

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="axw", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void axw();

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="_exit_callback", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void _exit_callback();

[DllImport("MediaFoundationInterop.dll", CallingConvention=CallingConvention.Cdecl, EntryPoint="_app_exit_callback", SetLastError=true)]
[MethodImpl(MethodImplOptions.Unmanaged)]
[SuppressUnmanagedCodeSecurity]
internal static extern void _app_exit_callback();

// The at-exit lock object lives behind a GCHandle kept in atExitLockHandle.
internal static object ayk()
{
return atExitLockHandle != null ? GCHandle.FromIntPtr(new IntPtr(atExitLockHandle)).Target : null;
}

internal static void ayj(object value)
{
atExitLockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
}

internal static void ayl()
{
if (atExitLockHandle != null)
{
GCHandle.FromIntPtr(new IntPtr(atExitLockHandle)).Free();
atExitLockHandle = null;
}
}
}
