#pragma warning disable 1591

namespace bpac
{

	// Generated from typelib Attributes:
	//   uuid(90359d74-b7d9-467f-b938-3883f4cab582)
	//   version(1.0)
	//   helpstring("b-PAC 3.0 type library")


	/// <summary>
	/// Document Interface
	/// </summary>
	[System.Runtime.InteropServices.ComImport()]
	[System.Runtime.InteropServices.Guid("6C3849F8-7608-4804-A9BB-241F954A3AA4")]
	[System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
	[System.Runtime.InteropServices.TypeIdentifier()]
	public interface IDocument
	{
		/// <summary>
		/// Open Label File
		/// </summary>
		[System.Runtime.InteropServices.DispId(1)]
		[System.Runtime.InteropServices.PreserveSig]
		bool Open([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filePath);

		/// <summary>
		/// Close Label File
		/// </summary>
		[System.Runtime.InteropServices.DispId(2)]
		[System.Runtime.InteropServices.PreserveSig]
		bool Close();

		/// <summary>
		/// Get Reference to object Automation Interface
		/// </summary>
		[System.Runtime.InteropServices.DispId(5)]
		[System.Runtime.InteropServices.PreserveSig]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		bpac.Object GetObject([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string objName);

		/// <summary>
		/// Start Print
		/// </summary>
		[System.Runtime.InteropServices.DispId(14)]
		[System.Runtime.InteropServices.PreserveSig]
		bool StartPrint([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string docName, bpac.PrintOptionConstants option);

		/// <summary>
		/// Print Out
		/// </summary>
		[System.Runtime.InteropServices.DispId(15)]
		[System.Runtime.InteropServices.PreserveSig]
		bool PrintOut(int copyCount, bpac.PrintOptionConstants option);

		/// <summary>
		/// End Print
		/// </summary>
		[System.Runtime.InteropServices.DispId(16)]
		[System.Runtime.InteropServices.PreserveSig]
		bool EndPrint();

		/// <summary>
		/// Set Left / Right Margin
		/// </summary>
		[System.Runtime.InteropServices.DispId(31)]
		[System.Runtime.InteropServices.PreserveSig]
		bool SetMarginLeftRight(int left, int right);
	}


	/// <summary>
	/// Object Interface: a named object of the label (text, barcode...)
	/// </summary>
	public interface IObject
	{
		/// <summary>
		/// Text of the object
		/// </summary>
		string Text { get; set; }
	}

	/// <summary>
	/// Object
	/// </summary>
	public interface Object : IObject
	{
	}


	/// <summary>
	/// Print Option Constants
	/// </summary>
	[System.Runtime.InteropServices.TypeIdentifier("90359d74-b7d9-467f-b938-3883f4cab582", "bpac.PrintOptionConstants")]
	public enum PrintOptionConstants
	{

		/// <summary>
		/// Printer Default
		/// </summary>
		bpoDefault = 0,

		/// <summary>
		/// Auto Cut
		/// </summary>
		bpoAutoCut = 1,

		/// <summary>
		/// Cut Pause
		/// </summary>
		bpoCutPause = 0x2,

		/// <summary>
		/// Cut Mark (not used)
		/// </summary>
		bpoCutMark = 0x2,

		/// <summary>
		/// Mirroring print. Do not spported with QL series.
		/// </summary>
		bpoMirroring = 0x4,

		/// <summary>
		/// Color print. Support color printers only.
		/// </summary>
		bpoColor = 0x8,

		/// <summary>
		/// Stamp
		/// </summary>
		bpoStamp = 128,

		/// <summary>
		/// Half cut
		/// </summary>
		bpoHalfCut = 512,

		/// <summary>
		/// Chin Print
		/// </summary>
		bpoChainPrint = 1024,

		/// <summary>
		/// Tail cut
		/// </summary>
		bpoTailCut = 2048,

		/// <summary>
		/// High quality print
		/// </summary>
		bpoQuality = 65536,

		/// <summary>
		/// Special tape
		/// </summary>
		bpoSpecialTape = 524288,

		/// <summary>
		/// cut at end
		/// </summary>
		bpoCutAtEnd = 67108864,

		/// <summary>
		/// Mono mode
		/// </summary>
		bpoMono = 268435456,

		/// <summary>
		/// no cut
		/// </summary>
		bpoNoCut = 268435456,

		/// <summary>
		/// id-lebel mode
		/// </summary>
		bpoIdLabel = 268435456,

		/// <summary>
		/// REID print mode
		/// </summary>
		bpoRfid = 536870912,

		/// <summary>
		/// continuous print
		/// </summary>
		bpoContinue = 1073741824,
	}

}
#pragma warning restore 1591
