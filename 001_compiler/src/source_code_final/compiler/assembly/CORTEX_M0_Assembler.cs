/*
 * Loads the CORTEX M0 hex-code table. The file text is cut at "\n<end>" and split into lines.
 */
namespace n_CORTEX_M0_Assembler {
	using System;

	public static class CORTEX_M0_Assembler{
		static string[][] HEXList;

		public static void LoadFile() {
			string HEXCode = "";
			string[] OpCodeList;
			int i;

			HEXCode = i_Compiler.Compiler.OpenCompileFile("compiler" + n_OS.OS.PATH_S + "CPU" + n_OS.OS.PATH_S + "CORTEX M0" + n_OS.OS.PATH_S + "hexcode.lst");
			HEXCode = HEXCode.Remove( HEXCode.IndexOf("\n<end>" ) );
			OpCodeList = HEXCode.Split('\n');
			HEXList = new string[ OpCodeList.Length ][];
			for( i=0; i<OpCodeList.Length; i++ ) {
				// Each line keeps only the text before "<<<<", split on backslashes into HEXList
				// fields.
				HEXList[i] = OpCodeList[i].Remove(OpCodeList[i].IndexOf("<<<<")).Split('\\');
			}
		}

		public static string Assemble( string Source ) {
			return "哈哈哈";
		}
	}
}
