using System;
using System.IO;

namespace tools.common {

/// <summary>
/// Saved settings and games on a stream that the program opens. Keys are not stored: values are
/// read back in the order they were written, and a read past the end gives the default.
/// </summary>
internal class prefsStream {

private Stream          prefsStreamData;

public prefsStream(Stream data) {
   prefsStreamData  = data;
}

private void prefsStreamWrite(byte[] bytes) {
   prefsStreamData.Write(bytes, 0, bytes.Length);
}

private byte[] prefsStreamRead(int length) {
   byte[] bytes     = new byte[length];
   if ( prefsStreamData.Read(bytes, 0, length) < length )
      return null;
   return bytes;
}

public void writeInt32(string key, int value) {
   prefsStreamWrite(BitConverter.GetBytes(value));
}

public int readInt32(string key, int defaultValue) {
   byte[] bytes     = prefsStreamRead(4);
   return bytes == null ? defaultValue : BitConverter.ToInt32(bytes, 0);
}

public void writeBoolean(string key, bool value) {
   prefsStreamData.WriteByte((byte)( value ? 1 : 0 ));
}

public bool readBoolean(string key, bool defaultValue) {
   int value        = prefsStreamData.ReadByte();
   return value < 0 ? defaultValue : value != 0;
}

public void writeByte(string key, byte value) {
   prefsStreamData.WriteByte(value);
}

public byte readByte(string key, byte defaultValue) {
   int value        = prefsStreamData.ReadByte();
   return value < 0 ? defaultValue : (byte)value;
}
}
}
