/*
 * Converts int, float, string and bool values to byte arrays and back. Numbers and bools go
 * through BitConverter in the machine's byte order, and strings copy their UTF-16 chars at two
 * bytes each. Any other type serializes to an empty array.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;

public static class SerializationUtils {

	public static byte[] Serialize(object data)
    {
        // Types are matched exactly, so a long or double falls through to the empty array, and
        // null data throws here.
        Type ObjectType = data.GetType();
        if(ObjectType == typeof(int))
        {
			byte[] d = BitConverter.GetBytes((int)data);
            return d;
        }
        else if(ObjectType == typeof(float))
        {
			byte[] d = BitConverter.GetBytes((float)data);
			return d;
        }
        else if (ObjectType == typeof(string))
        {
            char[] charBuffer = ((string)data).ToCharArray();
            byte[] d = new byte[charBuffer.Length * sizeof(char)];
            System.Buffer.BlockCopy(charBuffer, 0, d, 0, d.Length);
            return d;
        }
        
        else if(ObjectType == typeof(bool))
        {
			byte[] d = BitConverter.GetBytes((bool)data);
			return d;
        }

        return new byte[] { };
    }
	
	public static int DeserializeInt(byte[] byteArray)
	{
		// Reads the first four bytes, and shorter arrays throw.
		return BitConverter.ToInt32(byteArray, 0);
	}
	
	public static float DeserializeFloat(byte[] byteArray)
	{
		return BitConverter.ToSingle(byteArray, 0);
	}
	
	public static string DeserializeString(byte[] byteArray)
	{
        // For example, 6 bytes give 3 chars. An odd length leaves the char buffer one byte short,
        // so BlockCopy throws.
        char[] CharArray = new char[byteArray.Length / sizeof(char)];
        System.Buffer.BlockCopy(byteArray, 0, CharArray, 0, byteArray.Length);
        return new string(CharArray);
	}
	
	public static bool DeserializeBool(byte[] byteArray)
	{
		return BitConverter.ToBoolean(byteArray, 0);
	}
}
