/*
 * Keeps a table of label name and address pairs. AddNode fills the table and ReplaceLabel
 * substitutes the addresses into assembly text. Init allocates 10000 slots, and Clear only resets
 * the count.
 */
namespace n_ATMEGA_Label {
    using System;
    using n_Config;

    public static class ATMEGA_Label {
		private static  string[][]   NodeSet;
		private static  int   Length;


        public static void Init() {
        	NodeSet = new string[10000][];
        }

		public static void Clear() {
			Length = 0;
		}

		public static string Show() {
			string  Result = "";
			int  i;
			
			for( i=0; i<Length; i++ ) {
				Result += i + ":\t" + string.Join( " ", NodeSet[i] ) + "\n";
			}
			return Result.Trim( '\n' );
		}
		
		/// <summary>
		/// Appends at index Length, so Init must have run first.
		/// </summary>
		public static void AddNode( string Name, string Address ) {
			NodeSet[Length] = new string[2];
			NodeSet[Length][0] = Name;
			NodeSet[Length][1] = Address;
			Length++;
		}

		/// <summary>
		/// Each name is matched wrapped in underscores, applied in insertion order. For example,
		/// the pair ("L1","0x20") turns "_L1_" into "0x20". Leading and trailing newlines are
		/// trimmed.
		/// </summary>
		public static string ReplaceLabel( string Source ) {
			System.Text.StringBuilder  Result = new System.Text.StringBuilder( Source );
			int  i;
			for ( i = 0; i < Length; i++ ) {
				Result = Result.Replace('_' + NodeSet[i][0] + '_', NodeSet[i][1]);
			}
			return Result.ToString().Trim( '\n' );
		}
	}
}
