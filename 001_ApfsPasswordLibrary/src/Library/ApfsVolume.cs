/*
 * Reads and sets the encryption state of one volume by sending two device control codes to its
 * device path. The state query fills a 4096-byte buffer with a fixed header followed by the hint
 * text. Authenticate writes the password into a buffer of the same size. Both calls open the
 * device read-only and release the handle and buffer when they return.
 */
using IXDEFEN.Devices.Storage;
using IXDEFEN.NativeIO;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace ApfsPasswordLibrary.Library
{
	/// <summary>
	/// A default instance (all flags false, empty Guid, null hint) is what GetCryptoState returns
	/// when the read fails.
	/// </summary>
	public class ApfsCryptoState
	{
		public bool IsEncrypted;
		public bool IsUnlocked;
		public bool UsesHardwareEncryption;

		public Guid VolumeCryptoID;

		public string PasswordHint;

	}

	public class ApfsVolume
	{
		static readonly int MD_IOCTL_GET_CRYPTO_STATE = Ioctl.CTL_CODE(FILE_DEVICE.UNKNOWN, 2340, METHOD.BUFFERED, FILE.ANY_ACCESS);
		static readonly int MD_IOCTL_SET_VOLUME_PASSWORD = Ioctl.CTL_CODE(FILE_DEVICE.UNKNOWN, 2341, METHOD.BUFFERED, FILE.ANY_ACCESS);

		/// <summary>
		/// Matches the header written into the buffer: three one-byte flags, the crypto Guid, then
		/// the byte count of the hint that follows.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 4, Size = 20)]
		private struct GET_CRYPTO_STATE_OUTPUT
		{
			[MarshalAs(UnmanagedType.U1)]
			public bool IsEncrypted;

			[MarshalAs(UnmanagedType.U1)]
			public bool IsUnlocked;

			[MarshalAs(UnmanagedType.U1)]
			public bool UsesHardwareEncryption;

			public Guid VolumeCryptoID;

			public short HintLength;
		}

		readonly IVolume _volume;

		public string DeviceFilePath { get; }

		public ApfsVolume(IVolume volume)
		{
			_volume = volume;
			// Uses GuidPath when present and falls back to the first mount point.
			DeviceFilePath = InterfacePathToFilePath(volume.GuidPath ?? volume.MountPoints.FirstOrDefault());
		}

		public ApfsCryptoState GetCryptoState()
		{ 
			try
			{ 
				using (NativeFile nFile = NativeFile.OpenDevice(DeviceFilePath, NativeFile.DeviceAccessFlags.Read))
				{
					using (INativeMemory buffer = HGlobal.Alloc(4096))
					{
						// No input buffer is sent; the reply is written into buffer.
						nFile.DeviceIoControl(MD_IOCTL_GET_CRYPTO_STATE, null, buffer);

						BufferReader reader = new BufferReader(buffer.Handle);
						// The hint is read from the same reader after the header, with HintLength
						// as its byte count.
						GET_CRYPTO_STATE_OUTPUT o = reader.Read<GET_CRYPTO_STATE_OUTPUT>();

						return new ApfsCryptoState()
						{
							IsEncrypted = o.IsEncrypted,
							IsUnlocked = o.IsUnlocked,
							UsesHardwareEncryption = o.UsesHardwareEncryption,
							VolumeCryptoID = o.VolumeCryptoID,
							PasswordHint = reader.ReadUTF8String(o.HintLength)
						};
					}

				}
			}
			catch(Exception)
			{
				return new ApfsCryptoState();
			}
		}

		public void Authenticate(string password)
		{
			using (NativeFile nFile = NativeFile.OpenDevice(DeviceFilePath, NativeFile.DeviceAccessFlags.Read))
			{
				using (INativeMemory buffer = HGlobal.Alloc(4096))
				{
					// Buffer layout: a 16-bit length at offset 0, then one byte per character from
					// offset 2, then a zero byte. Casting each char to byte keeps only its low 8
					// bits. For "ab" the length field is 4, the characters sit at offsets 2 and 3,
					// and the zero at 4.
					byte length = (byte)(password.Length * 2);
					Marshal.WriteInt16(buffer.Handle, 0, (short)length); // password length is a word (unicode character)

					int offset = sizeof(short);
					foreach (char c in password.ToCharArray())
					{
						Marshal.WriteByte(buffer.Handle, offset, (byte)c);
						offset++;
					}

					Marshal.WriteByte(buffer.Handle, offset, (byte)0); //  add NUL-terminator
					offset++;

					nFile.DeviceIoControl(MD_IOCTL_SET_VOLUME_PASSWORD, buffer, null);
				}
			}
		}

		/// <summary>
		/// Example: "\\?\Volume{x}\" becomes "\\.\Volume{x}". A drive mount point such as "E:\"
		/// becomes "E:", with no prefix added.
		/// </summary>
		static string InterfacePathToFilePath(string path)
		{
			path = path.TrimEnd('\\');

			if (path.StartsWith(@"\\?\"))
			{
				path = @"\\.\" + path.Substring(@"\\?\".Length);
			}

			return path;
		}

		/// <summary>
		/// Case-insensitive match. A volume that is not ready returns false before its file system
		/// name is read.
		/// </summary>
		public static bool IsVolumeAPFS(IVolume volume)
		{
			return volume.IsReady && (volume.FileSystemName != null) && volume.FileSystemName.ToLower().Equals("apfs");
		}
	}
}
