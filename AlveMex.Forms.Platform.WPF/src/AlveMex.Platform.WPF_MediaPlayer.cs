/*
 * Starts Media Foundation at most once under a lock. It can also ask for synchronous video decoder
 * transforms that turn a given subtype into NV12.
 */
using System;
using MediaFoundation;
using MediaFoundation.Misc;
using MediaFoundation.Transform;

internal static class MediaFoundationHelper
{
	public static bool IsStarted() { return _isMediaFoundationStarted; }
	static bool _isMediaFoundationStarted;
	static readonly object _mediaFoundationStartupLock = new object();

	public static void Startup()
	{
		lock (_mediaFoundationStartupLock)
		{
			if (IsStarted())
				return;
			// The flag is set before MFStartup runs, so even if startup throws, later calls return
			// early without trying again.
			_isMediaFoundationStarted = true;
			MFError.ThrowExceptionForHR(MFExtern.MFStartup(0x10070, MFStartup.Full));
		}
	}

	/// <summary>
	/// Enumerates synchronous decoders whose input is the given video subtype and whose output is
	/// NV12. A failing HRESULT is raised as an exception.
	/// </summary>
	public static void EnumerateDecoders(Guid subtype)
	{
		MFTRegisterTypeInfo info = new MFTRegisterTypeInfo { guidMajorType = MFMediaType.Video, guidSubtype = subtype };
		MFTRegisterTypeInfo nv12Type = new MFTRegisterTypeInfo { guidMajorType = MFMediaType.Video, guidSubtype = MFMediaType.NV12 };
		IMFActivate[] ppMFTs;
		int pnumMFTs;
#pragma warning disable 618
		MFError.ThrowExceptionForHR(MFExtern.MFTEnumEx(
			MFTransformCategory.MFT_CATEGORY_VIDEO_DECODER,
			MFT_EnumFlag.SyncMFT,
			info,
			nv12Type,
			out ppMFTs,
			out pnumMFTs
		));
#pragma warning restore 618
	}
}
