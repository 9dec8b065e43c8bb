/*
 * Reads native std string objects straight from memory into managed strings: the wide form stops
 * at a terminating null, the narrow form copies a stored byte length and decodes it.
 */
using System;
using System.Text;

 
	unsafe class StringConverter
	{
		public static unsafe string ToCSharpString(std.wstring* src)
		{
			char* ptr = (char*)src;
			// Capacity at byte 20 above 7 means the text no longer fits the 16-byte inline buffer,
			// so the first four bytes hold a pointer to it.
			if (*(uint*)((byte*)src + 20) > 7u)
			{
				ptr = (char*)(*(int*)src);
			}
			return new string(ptr);
		}
		public static unsafe string ToCSharpString(std.@string* src, UInt32 codePage)
		{
			UInt32 length = *(uint*)((byte*)src + 16);
			if (length == 0u)
			{
				return "";
			}
			int count = Convert.ToInt32(length);
			byte[] buff = new byte[count];
			int pos = 0;
			if(0 < count)
			{
			 uint* capacity = (uint*)((byte*)src + 0x14);
			 byte* pbyte = null;
			 do
			 {
				pbyte = (byte*)src;
				// Capacity 15 keeps bytes inline, 16 or more reads through the pointer; length 3
				// copies bytes 0 to 2.
				if (*capacity > 0xFu)
				{
					pbyte = (byte*)*(int*)src;
				}
				buff[pos] = *(pbyte+pos);
				pos++;
			 }while(pos<count);
		  }
			string result = "";
			// Only code pages 0, 65000 and 65001 decode; any other throws.
			switch (codePage)
			{
				case 0:
					result = Encoding.ASCII.GetString(buff);
					break;
				case 65000:
					result = Encoding.UTF7.GetString(buff);
					break;
				case 65001:
					result = Encoding.UTF8.GetString(buff);
					break;
				default:
					throw new Exception("编码转换未实现");
			}
			return result;
		}
	}
