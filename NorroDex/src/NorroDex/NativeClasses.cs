// NorroDex's own native classes, built into the native player (MediaFoundationInterop.dll,
// libManaged.dll). Managed code only holds pointers to them, so each is an opaque declaration,
// nested where Module1.cs nests it.
global using LorrazoRemoteLiveClient = NorroDex.LorrazoRemoteLiveClient;

internal struct CPlayer { }
internal enum PlayerState { }
internal struct EVRCustomPresenter
{
	internal struct FrameStep { }
}
internal struct D3DPresentEngine { }
internal struct Scheduler { }
internal struct SchedulerCallback { }
internal struct SamplePool { }
internal struct SchedulerSampleQueue { }
internal struct IEVRPresenterCallback { }
internal struct IEVRPresenterRegisterCallback { }
internal struct IEVRPresenterSettings { }
internal struct LorrazoHdcp { }
internal struct LorrazoRingBuffer { }
internal struct LorrazoEvent { }
internal struct LorrazoSharedMemory { }
internal struct LorrazoClientTask
{
	internal struct LorrazoClientTaskHandler { }
}

// the header of each block that the remote-live client receives
internal struct REMOTE_HEADER { }

namespace NorroDex
{
	internal struct EVRCustomPresenterWrapper { }
}
