/*
 * Drives the compiler pipeline through static state. Check and Compile run, in order, include
 * expansion into Source, lexing, parsing, member recording and syntax-tree expansion, and they
 * stop at the first stage that leaves errors in ET. Compile then picks address allocation by CPU
 * name, expands macros, packs the assembly and assembles each chip's list into HEXList. Progress
 * is reported by passing step constants to the CheckStep and CompilingStep delegates, and
 * GetCheckDescribe and GetDescribe turn those constants into text. FileLoadInit must run before
 * either entry point, because it loads the tables and registers a handler on both delegates.
 */
namespace n_Compiler {
	using System;
	using n_ATMEGA_Label;
	using n_ET;
	using n_Deploy;
	using n_Macro;
	using n_Malloc;
	using n_OS;
	using n_SPCE061A_Assembler;
	using n_Struct;
	using n_StructLink;
	using n_UnitLink;
	using n_VdataLink;

    public static class Compiler {
        public const int STEP_record = 0;

        /// <summary>
        /// Step indices for the Check run. They are passed to CheckStep, and GetCheckDescribe maps
        /// them to text.
        /// </summary>
        public const int STEP_cInitCompiler = 0;
        public const int STEP_cLoadingFile = 1;
        public const int STEP_cAccidence = 2;
        public const int STEP_cParsing = 3;
        public const int STEP_cRecording = 4;
        public const int STEP_cDeploy = 5;

        /// <summary>
        /// Step indices for the Compile run. They are passed to CompilingStep, and GetDescribe maps
        /// them to text.
        /// </summary>
        public const int STEP_InitCompiler = 0;
        public const int STEP_LoadingFile = 1;
        public const int STEP_Accidence = 2;
        public const int STEP_Parsing = 3;
        public const int STEP_Recording = 4;
        public const int STEP_Deploy = 5;
        public const int STEP_ApplyAddress = 6;
        public const int STEP_DeployMacro = 7;
        public const int STEP_ASMPack = 8;
        public const int STEP_InitAssemble = 9;
        public const int STEP_Assemble = 10;
        public const int STEP_OK = 11;
        public const int STEP_Number = 11;

        /// <summary>
        /// Each subscriber receives the step index just before that stage starts.
        /// </summary>
        public static deleCheckStep  CheckStep;
        public static deleCompilingStep CompilingStep;
        public delegate void deleCheckStep( int StepIndex );
        public delegate void deleCompilingStep( int StepIndex );
        
        /// <summary>
        /// Source holds the text after includes are merged, ASMList holds one assembly listing per
        /// chip, and HEXList holds the assembler output per chip.
        /// </summary>
        public static string Source;
        public static string[] ASMList;
        public static string[] HEXList;

		public static string SimTempSource;

		/// <summary>
		/// Any index outside 0 to 5 falls to the default, which appends the number, so an index of
		/// 9 gives the prefix followed by "9".
		/// </summary>
		public static string GetCheckDescribe(int StepIndex) {
			switch(StepIndex) {
				case STEP_cInitCompiler    : return "准备检查...";
				case STEP_cLoadingFile     : return "检查文件完整性...";
				case STEP_cAccidence       : return "检查词法...";
				case STEP_cParsing         : return "检查语法...";
				case STEP_cRecording       : return "检查成员定义...";
				case STEP_cDeploy          : return "检查表达式...";
				default                    : return "未定义的步骤: " + StepIndex;
			}
        }

        /// <summary>
        /// STEP_OK maps to an empty string. An unknown index gets the fallback text with its number
        /// appended.
        /// </summary>
        public static string GetDescribe(int StepIndex) {
            switch(StepIndex) {
                case STEP_InitCompiler    : return "初始化编译器...";
                case STEP_LoadingFile     : return "加载文件...";
                case STEP_Accidence       : return "分析词法...";
                case STEP_Parsing         : return "分析语法...";
                case STEP_Recording       : return "扫描成员定义...";
                case STEP_Deploy          : return "展开语法树...";
                case STEP_ApplyAddress    : return "分配存储空间...";
                case STEP_DeployMacro     : return "解析中间代码...";
                case STEP_ASMPack         : return "封装汇编代码...";
                case STEP_InitAssemble    : return "初始化汇编器...";
                case STEP_Assemble        : return "转换机器代码...";
                case STEP_OK              : return "";
                default                   : return "未定义的步骤: " + StepIndex;
            }
        }

        /// <summary>
        /// Registered by FileLoadInit so both delegates have a handler even when no caller
        /// subscribes.
        /// </summary>
        static void DefaultStep( int StepIndex ) {
        }

        /// <summary>
        /// Configuration and keyword tables are initialised before the operator, macro, box and
        /// assembler tables are loaded and the list structures are created. Each call adds one more
        /// DefaultStep handler to each delegate.
        /// </summary>
        public static void FileLoadInit(){
            n_Config.Config.Init();
            n_KeyWord.KeyWord.Init();
            
            n_PyCOper.COper.LoadFile();
            n_Operation.Operation.LoadFile();
            n_Macro.Macro.LoadFile       ();
            n_Box.Box.LoadFile();
            
            n_MCS51_Assembler.MCS51_Assembler.LoadFile     ();
            n_ATMEGA_Assembler.ATMEGA_Assembler.LoadFile   ();
            n_SPCE061A_Assembler.SPCE061A_Assembler.LoadFile();
            n_CORTEX_M0_Assembler.CORTEX_M0_Assembler.LoadFile();
			n_VM_Assembler.VM_Assembler.LoadFile           ();

			n_Include.Include.Init();
            n_WordList.WordList.Init();
            n_Accidence.Accidence.Init();
            n_ParseNet.ParseNet.Init();
            n_VarList.VarList.Init();
            n_UnitList.UnitList.Init();
            n_VdataList.VdataList.Init();
            n_FunctionList.FunctionList.Init();
            n_StructList.StructList.Init();
            n_LabelList.LabelList.Init();
            n_Opti.Opti.Init();
            CompilingStep += new deleCompilingStep( DefaultStep );
            CheckStep += new deleCheckStep( DefaultStep );
			SimTempSource = null;
		}//FileLoadInit

		/// <summary>
		/// Releases state held by Include.
		/// </summary>
		public static void Close() {
			n_Include.Include.Close();
		}

		/// <summary>
		/// Runs the front half of Compile, without allocation, macros or assembly. It returns
		/// nothing, so callers read the outcome from ET.
		/// </summary>
		public static void Check( string Path ) {
			CheckStep(STEP_cInitCompiler);

			// Clears ET and per-run state, so errors left from an earlier run don't end this one
			// early.
			Reset();

			CheckStep(STEP_cLoadingFile);
			Source = n_Include.Include.IncludeAllFile( Path );
			if ( ET.isErrors() ) return ;

			CheckStep(STEP_cAccidence);
			n_Accidence.Accidence.CutSource( Source );

			CheckStep(STEP_cParsing);
			n_ParseNet.ParseNet.Parse();
			if ( ET.isErrors() ) return ;

			CheckStep(STEP_cRecording);
            if( !RecordOK() ) return ;

            CheckStep(STEP_cDeploy);
            Deploy.TurnToSupperASM();
            if ( ET.isErrors() ) return ;
		}
		/// <summary>
		/// Returns one assembled entry per chip, or null if any stage reports an error.
		/// </summary>
		public static string[] Compile( string Path, int OptimizeFlag ) {
			CompilingStep(STEP_InitCompiler);
			
			Reset();
			// Assigned after Reset, so the reset can't overwrite the flag for this run.
			n_Config.Config.OptimizeFlag = OptimizeFlag;

			CompilingStep(STEP_LoadingFile);
			Source = n_Include.Include.IncludeAllFile( Path );
			if ( ET.isErrors() ) return null;
			
			CompilingStep(STEP_Accidence);
			n_Accidence.Accidence.CutSource( Source );
			
			CompilingStep(STEP_Parsing);
			n_ParseNet.ParseNet.Parse();
			if ( ET.isErrors() ) return null;
			
			CompilingStep( STEP_Recording );
			if( !RecordOK() ) return null;
			
			CompilingStep(STEP_Deploy);
			Deploy.TurnToSupperASM();
			if ( ET.isErrors() ) return null;

			CompilingStep(STEP_ApplyAddress);
			// CPU names starting with "MEGA" and the exact name "VM" use MallocAvr, and names
			// starting with "MCS" use MallocMcs51. Any other CPU shows a message through VIO and
			// returns null without adding to ET.
			if       ( n_Config.Config.GetCPU().StartsWith("MEGA") ) {
				ASMList = MallocAvr.ApplyAddress();
			} else if( n_Config.Config.GetCPU() == "VM"        ) {
				ASMList = MallocAvr.ApplyAddress();
			} else if( n_Config.Config.GetCPU().StartsWith("MCS") ) {
				ASMList = MallocMcs51.ApplyAddress();
			} else {
				n_OS.VIO.Show( "<Compile> 申请地址时遇到未知的CPU类型: " + n_Config.Config.GetCPU() );
				return null;
			}
			if ( ET.isErrors() ) return null;

			CompilingStep(STEP_DeployMacro);
			// Each later stage replaces ASMList with its own output.
			ASMList = Macro.DeployMacro( ASMList );
			if ( ET.isErrors() ) return null;

			CompilingStep(STEP_ASMPack);
			ASMList = n_Box.Box.Pack( ASMList );
			if ( ET.isErrors() ) return null;

			// STEP_OK is reported only after assembly returns.
			HEXList = AssembleList( ASMList );
			CompilingStep(STEP_OK);
			return HEXList;
		}
		
		static void Reset() {
			ET.Clear();
			n_CDebug.Debug.Clear();
			n_Config.Config.Reset();
			n_Param.Param.Clear();
			n_Opti.Opti.Reset();
		}

		/// <summary>
		/// Works in two passes. The first pass assembles every chip's listing, with the label table
		/// cleared once beforehand, and returns null if any chip failed. The second pass converts
		/// only MEGA chips to hex. For example, with a MEGA chip at index 0 and an MCS chip at
		/// index 1, both are assembled but only entry 0 goes through ToHexCode.
		/// </summary>
		static string[] AssembleList( string[] Source ) {
			ATMEGA_Label.Clear();
			
			int i;
			string[] Result = new string[ Source.Length ];

			for( i=0; i<Source.Length; i++ ) {
				// The chip index must be set before each call, because GetCPU answers for the
				// current chip.
				n_Config.Config.SetChipIndex( i );
				Result[i] = Assemble( Source[i], i );
			}
			if ( ET.isErrors() ) return null;

			for( i=0; i<Source.Length; i++ ) {
				// Reset per chip again, because the first loop leaves the index at the last chip.
				n_Config.Config.SetChipIndex( i );
				if( n_Config.Config.GetCPU().StartsWith("MEGA") ) {
					Result[i] = n_ATMEGA_Assembler.ATMEGA_Assembler.ToHexCode( Result[i] );
				}
			}

			return Result;
		}
		
		/// <summary>
		/// Dispatches on the current chip's CPU name and passes Index to the assemblers that take
		/// it. An unknown CPU records an ET error and yields null, which AssembleList then sees
		/// through ET.isErrors.
		/// </summary>
		static string Assemble( string Source, int Index ) {
			string Result = null;
				 if( n_Config.Config.GetCPU().StartsWith("MCS") ) {
				Result = n_MCS51_Assembler.MCS51_Assembler.Assemble      ( Source );
			} else if( n_Config.Config.GetCPU() == "SPCE061A" ) {
				Result = n_SPCE061A_Assembler.SPCE061A_Assembler.Assemble( Source );
			} else if( n_Config.Config.GetCPU().StartsWith("MEGA") ) {
				Result = n_ATMEGA_Assembler.ATMEGA_Assembler.Assemble    ( Source, Index );
			} else if( n_Config.Config.GetCPU() == "LPC1114"   ) {
				Result = n_CORTEX_M0_Assembler.CORTEX_M0_Assembler.Assemble( Source );
			} else if( n_Config.Config.GetCPU() == "PC80X86"   ) {
				Result = n_PC80X86_Assembler.PC80X86_Assembler.Assemble( Source, Index );
			} else if( n_Config.Config.GetCPU() == "VM"        ) {
				Result = n_VM_Assembler.VM_Assembler.Assemble( Source, Index );
			} else {
				ET.ShowError("未拦截的错误--未知芯片类型: " + n_Config.Config.GetCPU());
			}
			return Result;
		}

		/// <summary>
		/// Records each kind as a definition step followed by its link step: units, constants,
		/// vdata, structs, then functions and variables. It stops at the first step that leaves
		/// errors.
		/// </summary>
		static bool RecordOK() {
            n_Param.Param.UserspaceOn = false;
            n_Unit.Unit.Record();
            if ( ET.isErrors() ) return false;
            UnitLink.Record();
            if ( ET.isErrors() ) return false;
            n_Const.Const.Record();
            if ( ET.isErrors() ) return false;
            n_ConstLink.ConstLink.Record();
            if ( ET.isErrors() ) return false;

            n_Vdata.Vdata.Record();
            if ( ET.isErrors() ) return false;
            VdataLink.Record();
            if ( ET.isErrors() ) return false;
            Struct.Record();
            if ( ET.isErrors() ) return false;
            StructLink.Record();
            if ( ET.isErrors() ) return false;
            n_FunctionAndVar.FunctionAndVar.Record();
            if ( ET.isErrors() ) return false;
            n_FuncAndVarLink.FuncAndVarLink.Record();
            if ( ET.isErrors() ) return false;
            
            return true;
		}
        
        static void Save( string[] ChipList, string ExName ) {
        }
    }
}
