/*
 * Builds, tests and takes apart the type strings described in the class summary, mostly by
 * splitting them at the first space into a head and a tail. Predicates such as isBase, isArray and
 * isRefer classify a string by its prefix or head. The Get* methods peel off one layer (array
 * member, referenced type, struct name) and recurse into nested types. Storage area, size and
 * address type are looked up in StructList and VdataList and depend on VBase and VCode, which
 * SetBaseType sets for the current chip.
 */
using System;
using n_StructList;
using n_VdataList;

namespace n_VarType
{
	/// <summary>
	/// 变量类型字符串运算。类型字符串的形式:
	/// 基本类型    uint8 uint16 uint24 uint32 int8 int16 int24 int32 bit bool fix float void
	/// 虚拟数据    V B          (V 为虚拟数据全名, 如 #.code uint8)
	/// 结构体      struct S     (S 为结构体全名)
	/// 数组        [N T         (N 为个数, 开放数组时为空: "[ T")
	/// 引用/指针   V-> T / V* T (V 为引用自身的存储区)
	/// 系统引用    &T           (编译器生成的对 T 的引用)
	/// </summary>
	public static class VarType
	{
		/// <summary>
		/// Default storage area names used by GetStoreType, AddPointerForType and the Vcode/Vbase
		/// checks; they are public and mutable and are replaced by SetBaseType.
		/// </summary>
		public static string VBase = "#.base";
		public static string VCode = "#.code";
		
		const string BaseList = " bit bool uint8 uint16 uint24 uint32 int8 int16 int24 int32 fix float void ";
		const string SysRefer = "&";
		
		/// <summary>
		/// 设置当前芯片的默认存储区: 芯片的系统文件定义了 base/code 时用它们, 否则共用 #.base 和 #.code
		/// </summary>
		public static void SetBaseType(int ChipIndex)
		{
			// Both names are reset first, so a chip without its own areas does not inherit the
			// previous chip's; ChipIndex 2 switches VBase to "#.I2.base" only if VdataList knows
			// that name.
			VBase = "#.base";
			VCode = "#.code";
			if(n_VdataList.VdataList.GetIndex("#.I" + ChipIndex + ".base") != -1) VBase = "#.I" + ChipIndex + ".base";
			if(n_VdataList.VdataList.GetIndex("#.I" + ChipIndex + ".code") != -1) VCode = "#.I" + ChipIndex + ".code";
		}
		
		//类型的第一部分 (空格之前) 和其余部分
		static string Head(string Type)
		{
			// For "[4 uint8" the head is "[4" and the tail is "uint8"; a string with no space is
			// all head and has an empty tail.
			int i = Type.IndexOf(' ');
			return i == -1 ? Type : Type.Remove(i);
		}
		static string Tail(string Type)
		{
			int i = Type.IndexOf(' ');
			return i == -1 ? "" : Type.Remove(0,i + 1);
		}
		
		/// <summary>
		/// 基本类型, 也包括常量的多选类型 (如 "uint8,int8,bit")
		/// </summary>
		public static bool isBase(string Type)
		{
			// A space marks a compound type, so only single-word strings can be base.
			if(Type == "" || Type.IndexOf(' ') != -1) {
				return false;
			}
			// Each comma part must appear in BaseList; the surrounding spaces stop partial names
			// such as "int" from matching. uint64 and int64 are accepted only inside a list, so
			// "uint64,int64" is base but "int64" alone is not.
			foreach(string t in Type.Split(',')) {
				//常量的类型列表中可有超出32位的 uint64/int64 (赋给32位以内的变量时报错)
				if(BaseList.IndexOf(" " + t + " ") == -1 && !(Type.IndexOf(',') != -1 && t.EndsWith("int64"))) {
					return false;
				}
			}
			return true;
		}
		public static bool isSysRefer(string Type)
		{
			// isRefer and isPointer exclude this prefix, so a string such as "&V-> T" counts only
			// as a system reference.
			return Type.StartsWith(SysRefer);
		}
		public static bool isRefer(string Type)
		{
			return !isSysRefer(Type) && Head(Type).EndsWith("->");
		}
		public static bool isPointer(string Type)
		{
			return !isSysRefer(Type) && Head(Type).EndsWith("*");
		}
		public static bool isArray(string Type)
		{
			return Type.StartsWith("[");
		}
		public static bool isStruct(string Type)
		{
			return Type.StartsWith("struct ");
		}
		public static bool isVdata(string Type)
		{
			// The string needs '#' first and a base tail, so "#.code uint8" is virtual data while
			// "#.code-> uint8" is a reference.
			return Type.StartsWith("#") && !isRefer(Type) && !isPointer(Type) && isBase(Tail(Type));
		}
		public static bool isSysReferForStruct(string Type)
		{
			return isSysRefer(Type) && isStruct(GetSourceTypeFromRefer(Type));
		}
		public static bool isSysReferForArray(string Type)
		{
			return isSysRefer(Type) && isArray(GetSourceTypeFromRefer(Type));
		}
		public static bool isSysReferForRefer(string Type)
		{
			return isSysRefer(Type) && isRefer(GetSourceTypeFromRefer(Type));
		}
		public static bool isSysReferForVdata(string Type)
		{
			return isSysRefer(Type) && isVdata(GetSourceTypeFromRefer(Type));
		}
		public static bool isSysReferForPointer(string Type)
		{
			return isSysRefer(Type) && isPointer(GetSourceTypeFromRefer(Type));
		}
		
		public static string AddSysRefer(string Type)
		{
			return SysRefer + Type;
		}
		/// <summary>
		/// 引用/指针 V-> T 读出的值是对 T 的系统引用 &T
		/// </summary>
		public static string SwitchToSysRefer(string Type)
		{
			// One reference or pointer level is replaced by & on its target, so "V-> uint8"
			// becomes "&uint8"; an existing system reference is returned unchanged, and anything
			// else gets & added.
			if(isRefer(Type) || isPointer(Type)) {
				return AddSysRefer(Tail(Type));
			}
			return isSysRefer(Type) ? Type : AddSysRefer(Type);
		}
		/// <summary>
		/// 引用 (系统引用, 引用, 指针) 指向的类型
		/// </summary>
		public static string GetSourceTypeFromRefer(string Type)
		{
			// Exactly one level is removed; a plain type comes back unchanged, so callers can pass
			// either form.
			if(isSysRefer(Type)) {
				return Type.Remove(0,SysRefer.Length);
			}
			if(isRefer(Type) || isPointer(Type)) {
				return Tail(Type);
			}
			return Type;
		}
		public static string GetPointerMemberType(string Type)
		{
			return Tail(Type);
		}
		public static string AddPointerForType(string Type)
		{
			// The pointer names the current VBase as its own storage, so the result depends on the
			// last SetBaseType call.
			return VBase + "* " + Type;
		}
		public static string GetArrayMemberType(string Type)
		{
			return Tail(Type);
		}
		public static string GetArrayMemberTypeFromRefer(string Type)
		{
			return GetArrayMemberType(GetSourceTypeFromRefer(Type));
		}
		public static string GetStructNameFromRefer(string Type)
		{
			return Tail(GetSourceTypeFromRefer(Type));
		}
		public static string GetTypeFromVdata(string Type)
		{
			return Tail(Type);
		}
		public static string CreatVdataType(string Vdata, string Type)
		{
			return Vdata + " " + Type;
		}
		public static string CreatArray(int Number, string Type)
		{
			return "[" + Number + " " + Type;
		}
		/// <summary>
		/// 类型包含的基本成员个数 (数组为各维个数之积, 非数组为 1), 未给出个数的数组为 -1
		/// </summary>
		public static int GetArrayNumber(string Type)
		{
			// For "[3 [4 uint8" the head "[3" gives 3 and the member "[4 uint8" gives 4, so the
			// result is 12. An open array's head "[" fails TryParse, and that -1 propagates
			// outward.
			if(!isArray(Type)) {
				return 1;
			}
			int n;
			if(!int.TryParse(Head(Type).Remove(0,1),out n)) {
				return -1;
			}
			int m = GetArrayNumber(GetArrayMemberType(Type));
			return m == -1 ? -1 : n * m;
		}
		
		/// <summary>
		/// 变量所在的虚拟存储区
		/// </summary>
		public static string GetStoreType(string Type)
		{
			// System references and base types live in VBase, arrays take their members' area, and
			// a struct unknown to StructList falls back to VBase.
			if(isSysRefer(Type) || isBase(Type)) {
				return VBase;
			}
			if(isArray(Type)) {
				return GetStoreType(GetArrayMemberType(Type));
			}
			if(isStruct(Type)) {
				int i = StructList.GetIndex(Tail(Type));
				return i == -1 ? VBase : StructList.Get(i).StoreType;
			}
			// The remaining forms carry their area in the head. "V-> T" and "V* T" give V, the
			// reference's own storage rather than the target's, and virtual data "V T" gives V.
			string h = Head(Type);
			if(h.EndsWith("->")) {
				return h.Remove(h.Length - 2);
			}
			if(h.EndsWith("*")) {
				return h.Remove(h.Length - 1);
			}
			return h;
		}
		public static string GetStoreTypeonce(string Type)
		{
			return GetStoreType(Type);
		}
		//连接到同一虚拟数据的存储区相同 (如 #.base 连接到 #.I0.base)
		public static bool StoreTypeisSame(string Type1, string Type2)
		{
			// Two different names are the same area when VdataList maps both to one existing
			// entry; a name VdataList does not know matches only itself.
			return Type1 == Type2 || VdataList.GetIndex(Type1) != -1 && VdataList.GetIndex(Type1) == VdataList.GetIndex(Type2);
		}
		public static bool StoreTypeisVcode(string Type)
		{
			return StoreTypeisSame(GetStoreType(Type), VCode);
		}
		public static bool StoreTypeisVbase(string Type)
		{
			return StoreTypeisSame(GetStoreType(Type), VBase);
		}
		
		/// <summary>
		/// 类型占用的存储单元个数, 开放数组为 -1
		/// </summary>
		public static int GetSize(string Type)
		{
			if(isBase(Type)) {
				// Multi-choice constant lists such as "uint8,int8,bit" pass isBase but match no
				// case, so they take the default of 4, as do uint32, int32, fix and float.
				switch(Type) {
					case "void": return 0;
					case "bit":
					case "bool":
					case "uint8":
					case "int8": return 1;
					case "uint16":
					case "int16": return 2;
					case "uint24":
					case "int24": return 3;
					default: return 4;
				}
			}
			if(isVdata(Type)) {
				return GetSize(Tail(Type));
			}
			// A reference or pointer takes the size of one address in its target's area, such as 2
			// units for uint16 when that area has no AddrType.
			if(isSysRefer(Type) || isRefer(Type) || isPointer(Type)) {
				return GetSize(GetReferAddressType(Type));
			}
			if(isStruct(Type)) {
				int i = StructList.GetIndex(Tail(Type));
				return i == -1 ? -1 : StructList.Get(i).Size;
			}
			// Works like GetArrayNumber but multiplies by the member size, so "[3 uint16" gives
			// 3*2 = 6; open arrays and unknown structs give -1.
			if(isArray(Type)) {
				int n;
				if(!int.TryParse(Head(Type).Remove(0,1),out n)) {
					return -1;
				}
				int m = GetSize(GetArrayMemberType(Type));
				return m == -1 ? -1 : n * m;
			}
			return -1;
		}
		public static int GetBitSize(string Type)
		{
			// bit and bool fill one storage unit but count as one bit; every other type is its
			// unit count times 8.
			if(Type == "bit" || Type == "bool") {
				return 1;
			}
			return GetSize(Type) * 8;
		}
		
		/// <summary>
		/// 引用的地址类型 (目标存储区的地址类型), 基本类型为其自身
		/// </summary>
		public static string GetReferAddressType(string Type)
		{
			if(isBase(Type)) {
				return Type;
			}
			// For any reference form the target's area decides the address width; otherwise the
			// type's own area does. For "&[4 uint8" the area of "[4 uint8" is used, which is
			// VBase.
			string Store = GetStoreType(isSysRefer(Type) || isRefer(Type) || isPointer(Type) ? GetSourceTypeFromRefer(Type) : Type);
			int i = VdataList.GetIndex(Store);
			// An area missing from VdataList, or one without an AddrType, defaults to "uint16".
			if(i == -1 || VdataList.Get(i).AddrType == null) {
				return "uint16";
			}
			return VdataList.Get(i).AddrType;
		}
		/// <summary>
		/// 伪指令中的类型名: 基本类型为其自身, 虚拟数据为其数据类型, 引用和指针为地址类型, 结构体和数组为 struct/array
		/// </summary>
		public static string GetASMType(string Type)
		{
			if(isBase(Type)) {
				return Type;
			}
			if(isVdata(Type)) {
				return Tail(Type);
			}
			if(isStruct(Type)) {
				return "struct";
			}
			if(isArray(Type)) {
				return "array";
			}
			// Any string not matched above is treated as an address and gets its address type.
			return GetReferAddressType(Type);
		}
		
		public static class BaseType
		{
			public static bool isUint(string Type)
			{
				// The comma test keeps constant choice lists such as "uint8,int8" out of both
				// isUint and isSint.
				return Type.StartsWith("uint") && Type.IndexOf(',') == -1 && isBase(Type);
			}
			public static bool isSint(string Type)
			{
				return Type.StartsWith("int") && Type.IndexOf(',') == -1 && isBase(Type);
			}
			/// <summary>
			/// 有符号数对应的同宽度无符号类型
			/// </summary>
			public static string GetInterfaceType(string Type)
			{
				// "int16" becomes "uint16"; unsigned and all other types pass through unchanged.
				return isSint(Type) ? "u" + Type : Type;
			}
		}
	}
}
