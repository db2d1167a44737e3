// Stand-in: the Windows SDK, Media Foundation, Direct3D 9, OPM, crypto and MSVC C++ runtime types
// that Module1.cs (the decompiled mixed-mode module of NorroDex) points at. None of them can be
// had here: each is an opaque declaration, in the form MediaPlayer.cs uses for its native
// types, only so that Module1's pointers and signatures compile. Compiled into NorroDex.

internal struct _GUID { }
/// <summary>
/// The Windows IUnknown is a COM interface with QueryInterface, AddRef and Release; this empty
/// struct has no vtable, so a pointer to it only type-checks and cannot be called through.
/// </summary>
internal struct IUnknown { }
internal struct HWND__ { }
internal struct HMONITOR__ { }
internal struct HDC__ { }
/// <summary>
/// The Windows RECT holds four LONG fields, left, top, right and bottom; this empty struct has
/// none, so its size and layout differ from the native one.
/// </summary>
internal struct tagRECT { }
internal struct tagSIZE { }
internal struct tagMSG { }
internal struct tagPROPVARIANT { }
internal struct tagBITMAPINFOHEADER { }
internal struct QITAB { }
internal struct _RTL_CRITICAL_SECTION { }
internal struct _SECURITY_ATTRIBUTES { }
internal struct _EXCEPTION_POINTERS { }
internal struct _OSVERSIONINFOW { }
internal struct _CERT_CONTEXT { }
internal struct _CRYPTOAPI_BLOB { }
internal struct _s__ThrowInfo { }
internal struct DISPLAYCONFIG_PATH_INFO { }
internal struct DISPLAYCONFIG_MODE_INFO { }
internal struct DISPLAYCONFIG_TOPOLOGY_ID { }
internal enum _OPM_VIDEO_OUTPUT_SEMANTICS { }
internal struct IOPMVideoOutput { }
internal enum MF_TOPOLOGY_TYPE { }
internal struct _MFOffset { }
internal struct _MFVideoArea { }
internal struct IMFActivate { }
internal struct IMFAsyncCallback { }
internal struct IMFAttributes { }
internal struct IMFClockStateSink { }
internal struct IMFGetService { }
internal struct IMFMediaEvent { }
internal struct IMFMediaSession { }
internal struct IMFMediaSource { }
internal struct IMFMediaType { }
internal struct IMFRateSupport { }
internal struct IMFSample { }
internal struct IMFSimpleAudioVolume { }
internal struct IMFSourceResolver { }
internal struct IMFTopology { }
internal struct IMFTopologyNode { }
internal struct IMFTopologyServiceLookupClient { }
internal struct IMFVideoDeviceID { }
internal struct IMFVideoDisplayControl { }
internal struct IMFVideoPresenter { }
internal struct IEVRTrustedVideoPlugin { }
internal struct _D3DPRESENT_PARAMETERS_ { }
internal struct IDirect3D9Ex { }
internal struct IDirect3DDeviceManager9 { }
internal struct IDirect3DSurface9 { }

namespace MediaFoundationSamples
{
	internal struct CritSec { }
	internal struct AutoLock { }
	internal struct RefCountedObject { }
	internal struct MediaTypeBuilder { }
	internal struct VideoTypeBuilder { }
	internal struct SampleList
	{
		internal struct Node { }
		internal struct POSITION { }
	}
	internal struct VideoSampleList { }
	internal struct AsyncCallback { }
	internal struct ClearFunction { }
}

namespace std
{
	internal struct _Container_base0 { }
	internal struct _Container_base12 { }
	internal struct _Iterator_base0 { }
	internal struct _Iterator_base12 { }
	internal struct _Scalar_ptr_iterator_tag { }
	internal struct exception { }
	internal struct exception_ptr { }
	internal struct runtime_error { }
	internal struct _System_error { }
	internal struct system_error { }
	internal struct error_category { }
	internal struct error_code { }
	internal struct error_condition { }
	internal struct ios_base
	{
		internal struct failure { }
	}
	internal struct locale
	{
		internal struct id { }
	}
	internal struct dd { }
	internal struct String { }
	internal struct StringValBase { }
	internal struct HdcpVector { }
	internal struct HdcpIterator { }
	internal struct HdcpConstIterator { }
	internal struct HdcpAllocator { }
	internal struct HdcpVectorVal { }
	internal struct HdcpWrapAllocator { }
	internal struct HdcpVectorValBase { }
	internal struct StringAllocator { }
	internal struct StringVal { }
	internal struct StringWrapAllocator { }
	internal struct hu { }
}

namespace msclr.interop.details
{
	internal struct char_buffer { }
}
