/*
 * Builds, reads and patches the 32-byte header that begins a name-server message. writeHeader
 * emits every field in order. setRq and setRqExt overwrite the request fields of an already built
 * byte array in place. readHeader reads the same 32 bytes back and rejects versions outside the
 * range ubMsg allows. setRq and setRqExt encode through one static stream that is rewound to
 * position zero on each call, so they share that buffer.
 */
namespace Progress.NameServer.Util
{
	using System;
	
	using ProBinaryReader = Progress.Common.Extra.ProBinaryReader;
	using ProBinaryWriter = Progress.Common.Extra.ProBinaryWriter;
	using JCMsg = Progress.Message.JCMsg;
   using ProException = Progress.Open4GL.Exceptions.ProException;
   using ubMsg = Progress.UBroker.Util.ubMsg;

	public class MsgUtil
	{
		/// <summary>
		/// Header byte offsets as writeHeader lays them out: version at 0–1, type at 2, source at
		/// 3, then four ints starting at 4, 8, 12 and 16.
		/// </summary>
		private const int versionIndex = 0;
		private const int typeIndex = 2;
		private const int srcIndex = 3;
		private const int rqIndex = 4;
		private const int rqExtIndex = 8;
		private const int rspIndex = 12;
		private const int rspExtIndex = 16;

		[Serializable]
		public class InvalidMsgVersionException : ProException, System.Runtime.Serialization.ISerializable
		{
			private short gotVer = 0, expectedVer = 0;
			
			public InvalidMsgVersionException(short gotVersion, short expectedVersion) : 
				base(JCMsg.jcMSG099, new Object[] { (Object)gotVersion, (Object)expectedVersion }, true)
			{
				gotVer = gotVersion;
				expectedVer = expectedVersion;
			}
			public  virtual short gotVersion()
			{
				return gotVer;
			}
			public  virtual short expectedVersion()
			{
				return expectedVer;
			}
		}

		private static System.IO.MemoryStream dataOut = new System.IO.MemoryStream();
		private static ProBinaryWriter dataStreamOut = new ProBinaryWriter(dataOut);

		public class Header
		{
			private short      version;
			private byte       type;
			private byte       src;
			private int        rq;
			private int        rqExt;
			private int        rsp;
			private int        rspExt;
			private byte       msgCode;

			public virtual int Rq
			{
				get
				{
					return rq;
				}
				
			}
			public virtual int RqExt
			{
				get
				{
					return rqExt;
				}
				
			}
			public virtual byte MsgCode
			{
				get
				{
					return msgCode;
				}
				
			}
			public virtual short Version
			{
				get
				{
					return version;
				}

			}
			internal Header(short ubVersion, byte ubType, byte ubSrc, int ubRq, int ubRqExt, 
				int ubRsp, int ubRspExt, byte msg)
			{
				version = ubVersion; type = ubType; src = ubSrc; rq = ubRq; rqExt = ubRqExt;
				rsp = ubRsp; rspExt = ubRspExt; msgCode = msg;
			}
		}

		/// <summary>
		/// Field sizes are 2, 1, 1, four ints of 4, then 2, 4, 2, 2, 1 and 1, which totals 32
		/// bytes. Only the version and the last byte come from the caller, and msgCode is cut to
		/// its low 8 bits there.
		/// </summary>
		public static void  writeHeader(ProBinaryWriter dataStreamOut, short ubMsgVersion, int msgCode)
		{
			dataStreamOut.Write(ubMsgVersion);         // Version
			dataStreamOut.Write((byte)4);           // source and type
			dataStreamOut.Write((byte)2);
			dataStreamOut.Write(10);            // Request
			dataStreamOut.Write(1);             // Extended Request
			dataStreamOut.Write(0);             // Response
			dataStreamOut.Write(0);             // Extended Response
			dataStreamOut.Write((short)102);
			dataStreamOut.Write(0);
			dataStreamOut.Write((short)0);
			dataStreamOut.Write((short)1);
			dataStreamOut.Write((byte)0);
			dataStreamOut.Write((byte)msgCode);
		}
		
		/// <summary>
		/// msg must hold at least 12 bytes, because the 8 encoded bytes land at offsets 4–11.
		/// </summary>
		public static void  setRq(byte[] msg, int rq, int rqExt)
		{
			dataOut.Flush();
			dataOut.Position = 0L;
			dataStreamOut.Write(rq);
			dataStreamOut.Write(rqExt);
			byte[] tmp = dataOut.ToArray();
			Array.Copy(tmp, 0, msg, rqIndex, tmp.Length);
		}

		public static void  setRqExt(byte[] msg, int rqExt)
		{
			dataOut.Flush();
			dataOut.Position = 0L;
			dataStreamOut.Write(rqExt);
			byte[] tmp = dataOut.ToArray();
			// The stream may still hold 8 bytes from an earlier setRq, so the copy is bounded to
			// rspIndex - rqExtIndex = 12 - 8 = 4 bytes, which are the ones just written.
			Array.Copy(tmp, 0, msg, rqExtIndex, rspIndex - rqExtIndex);
		}

		/// <summary>  Read the message header from the input stream
		/// </summary>
		/// <param name="dataStreamIn">stream holding the message
		/// </param>
		public static Header readHeader(ProBinaryReader dataStreamIn)
		{
			// All 32 bytes are consumed before the version check, so the stream has moved past the
			// header even when the exception is thrown.
			short ubVersion = dataStreamIn.ReadInt16(); /* Version               */
			byte ubType = dataStreamIn.ReadByte(); /* src and type          */
			byte ubSrc = dataStreamIn.ReadByte();
			int ubRq = dataStreamIn.ReadInt32(); /* Request               */
			int ubRqExt = dataStreamIn.ReadInt32(); /* Extended Request      */
			int ubRsp = dataStreamIn.ReadInt32(); /* Response              */
			int ubRspExt = dataStreamIn.ReadInt32(); /* Extended Resp         */
			short unused1 = dataStreamIn.ReadInt16(); /* unused                */
			int unused2 = dataStreamIn.ReadInt32(); /* unused space          */
			short unused3 = dataStreamIn.ReadInt16(); /* unused short          */
			short unused4 = dataStreamIn.ReadInt16(); /* unused short          */
			byte msg = dataStreamIn.ReadByte(); /* Message code          */
			byte unused5 = dataStreamIn.ReadByte();

			if ((ubVersion < ubMsg.MIN_UBVER) || (ubVersion > ubMsg.MAX_UBVER))
			{
				// The exception reports MAX_UBVER as the expected version even when the received
				// version is below MIN_UBVER.
				InvalidMsgVersionException ex = new InvalidMsgVersionException(ubVersion, ubMsg.MAX_UBVER);
				throw ex;
			}

			// The last header byte, which is where writeHeader puts msgCode, becomes MsgCode.
			return new Header(ubVersion, ubType, ubSrc, ubRq, ubRqExt, ubRsp, ubRspExt, unused5);
		}

	}
}
