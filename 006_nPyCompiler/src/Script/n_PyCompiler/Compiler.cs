/*
 * Drives the compiler pipeline over state kept in static fields of many modules. FileLoadInit
 * prepares the modules once; then Check or Compile runs include merging, lexing, parsing, member
 * recording and tree expansion in that order, and reports each stage through a step delegate. Both
 * runs begin with Reset, and after each stage that can fail they consult the shared error table in
 * n_PyET.ET and stop at the first failed stage. Check only validates, while Compile also turns the
 * expanded text in Deploy.Result into assembly through n_ASM.ASM and returns it.
 */
using System.IO;

namespace n_PyCompiler
{
    public static class Compiler
    {
        /// <summary>
        /// Progress callbacks receive one of the STEP_ constants below; both delegates share a
        /// signature so DefaultStep can serve either.
        /// </summary>
        public delegate void deleCheckStep(int StepIndex);
        public delegate void deleCompilingStep(int StepIndex);

        public const int STEP_record = 0;

        //Check
        public const int STEP_cInitCompiler = 0;
        /// <summary>
        /// Check-phase step numbers, reported through CheckStep and described by GetCheckDescribe;
        /// they reuse the values 0 to 5 of the compile steps.
        /// </summary>
        public const int STEP_cLoadingFile = 1;
        public const int STEP_cAccidence = 2;
        public const int STEP_cParsing = 3;
        public const int STEP_cRecording = 4;
        public const int STEP_cDeploy = 5;

        //Compile
        public const int STEP_InitCompiler = 0;
        /// <summary>
        /// Compile-phase step numbers, reported through CompilingStep and described by GetDescribe.
        /// </summary>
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
        /// Check and Compile invoke these directly. FileLoadInit attaches DefaultStep so they are
        /// never null, since invoking a null delegate throws NullReferenceException.
        /// </summary>
        public static deleCheckStep CheckStep;
        public static deleCompilingStep CompilingStep;

        /// <summary>
        /// Whole program text after includes are merged, set by Check or Compile for the current
        /// run.
        /// </summary>
        public static string Source;
        public static string[] ASMList;
        /*externed temp source*/
        public static string SimTempSource;

        /// <summary>
        /// Maps a check step to its progress text; a number outside 0 to 5 gives the fallback
        /// message with the number appended, e.g. 9 gives that message followed by 9.
        /// </summary>
        public static string GetCheckDescribe(int StepIndex)
        { 
            switch (StepIndex)
            {
                case STEP_cInitCompiler:
                    return "准备检查...";
            	case STEP_cLoadingFile:
                    return "检查文件完整性...";
            	case STEP_cAccidence:
                    return "检查词法...";
            	case STEP_cParsing:
                    return "检查语法...";
            	case STEP_cRecording:
                    return "检查成员定义...";
            	case STEP_cDeploy:
                    return "检查表达式...";
            	default:
                    return "未定义的步骤: " + StepIndex;
            }
        }

        /// <summary>
        /// Same mapping for compile steps 0 to 11; STEP_OK yields an empty string so a finished run
        /// shows no progress text, and other numbers get the fallback message.
        /// </summary>
        public static string GetDescribe(int StepIndex)
        {
            switch (StepIndex)
            {
                case STEP_InitCompiler:
                    return "初始化编译器...";
                case STEP_LoadingFile:
                    return "加载文件...";
                case STEP_Accidence:
                    return "分析词法...";
                case STEP_Parsing:
                    return "分析语法...";
                case STEP_Recording:
                    return "扫描成员定义...";
                case STEP_Deploy:
                    return "展开语法树...";
                case STEP_ApplyAddress:
                    return "分配存储空间...";
                case STEP_DeployMacro:
                    return "解析中间代码...";
                case STEP_ASMPack:
                    return "封装汇编代码...";
                case STEP_InitAssemble:
                    return "初始化汇编器...";
                case STEP_Assemble:
                    return "转换机器代码...";
                case STEP_OK:
                  return "";         
                default:
                    return "未定义的步骤: " + StepIndex;
            }
        }

        /// <summary>
        /// No-op handler that keeps the step delegates callable when no listener is attached.
        /// </summary>
        static void DefaultStep(int StepIndex)
        { 
            
        }

        /// <summary>
        /// Must run before Check or Compile, because it creates the tables each module keeps in
        /// static fields. Each call adds one more DefaultStep to both delegates and clears
        /// SimTempSource.
        /// </summary>
        public static void FileLoadInit()
        {
            n_PyConfig.Config.Init();
            //任何文件带Init的都可能留有垃圾，务必初始化之，注意添加顺序！！
            n_PyKeyWord.KeyWord.Init();
            n_PyCOper.COper.LoadFile();
            n_Operation.Operation.LoadFile();
            n_PyInclude.Include.Init();
            n_PyWordList.WordList.Init();
            n_PyAccidence.Accidence.Init();
            n_PyParseNet.ParseNet.Init();
            n_PyVarList.VarList.Init();
            n_PyUnitList.UnitList.Init();
            n_PyVdataList.VdataList.Init();
            n_PyFunctionList.FunctionList.Init();
            n_PyStructList.StructList.Init();
            n_PyLabelList.LabelList.Init();
            n_ASM.ASM.Init();
            n_PyOpti.Opti.Init();

            CompilingStep += new deleCompilingStep(DefaultStep);
            CheckStep += new deleCheckStep(DefaultStep);
            //初始化模拟用的临时原始码
            SimTempSource = null;
        }

        public static void Close()
        {
            n_PyInclude.Include.Close();
        }

        /// <summary>
        /// Runs the validation pipeline on the file at Path and returns nothing; the outcome is
        /// only what is left in the error table and the module tables it filled.
        /// </summary>
        public static void Check(string Path)
        {
            CheckStep(STEP_cInitCompiler);

            Reset();
            CheckStep(STEP_cLoadingFile);

            // Merges the file and its includes into one text; the error check right after stops
            // the run before lexing if merging failed.
            Source = n_PyInclude.Include.IncludeAllFile(Path);

            if (n_PyET.ET.isErrors())
            {
                goto END;
            }
            CheckStep(STEP_cAccidence);
            // There is no error check between cutting and parsing, so lexical errors are caught by
            // the check after Parse.
            n_PyAccidence.Accidence.CutSource(Source);
            CheckStep(STEP_cParsing);
            n_PyParseNet.ParseNet.Parse();
            if (n_PyET.ET.isErrors())
            {
                goto END;
            }
            CheckStep(STEP_cRecording);
            // RecordOK runs the member-recording passes and returns false at the first pass that
            // leaves errors.
            if (!RecordOK())
                goto END;
            CheckStep(STEP_cDeploy);
            // Expands the syntax tree into text in Deploy.Result; errors it reports end the run
            // here.
            n_PyDeploy.Deploy.TurnToSupperASM();
            if (n_PyET.ET.isErrors())
            {
                goto END;
            }

        END: return;
        }

        /// <summary>
        /// Same stages and early exits as Check, but on success hands Deploy.Result to the
        /// assembler and returns its text. Any failed stage returns null, so callers must test for
        /// null and read the error table for the reason.
        /// </summary>
        public static string Compile(string Path)
        {
            CompilingStep(STEP_InitCompiler);

            Reset();
            CompilingStep(STEP_LoadingFile);

            Source = n_PyInclude.Include.IncludeAllFile(Path);

            if (n_PyET.ET.isErrors())
            {
                goto END;
            }
            CompilingStep(STEP_Accidence);
            n_PyAccidence.Accidence.CutSource(Source);
            CompilingStep(STEP_Parsing);
            n_PyParseNet.ParseNet.Parse();
            if (n_PyET.ET.isErrors())
            {
                goto END;
            }
            CompilingStep(STEP_Recording);
            if (!RecordOK())
                goto END;
            CompilingStep(STEP_Deploy);
            n_PyDeploy.Deploy.TurnToSupperASM();
            if (n_PyET.ET.isErrors())
            {
                goto END;
            }

            string Result = n_ASM.ASM.GetASM(n_PyDeploy.Deploy.Result);
            return Result;
            END: return null;
        }

        /// <summary>
        /// Clears per-run state of the error table, debug output, configuration, parameters and
        /// optimiser, so a repeated Check or Compile does not see data from the previous run.
        /// </summary>
        private static void Reset()
        {
            n_PyET.ET.Clear();
            n_CDebug.Debug.Clear();
            n_PyConfig.Config.Reset();
            n_PyParam.Param.Clear();
            n_PyOpti.Opti.Reset();
        }

        /// <summary>
        /// Records units, unit links, constants, constant links, Vdata, Vdata links, structs,
        /// struct links and finally functions and variables, in that order. Each pass runs only if
        /// every earlier one left no errors, so no pass ever runs after an earlier one has failed.
        /// </summary>
        private static bool RecordOK()
        {
            n_PyUnit.Unit.Record();
            if (n_PyET.ET.isErrors())
                return false;
            n_PyUnitLink.UnitLink.Record();
            if (n_PyET.ET.isErrors())
                return false;
            n_PyConst.Const.Record();
            if (n_PyET.ET.isErrors())
                return false;
            n_PyConstLink.ConstLink.Record();
            if (n_PyET.ET.isErrors())
                return false;
            n_PyVdata.Vdata.Record();
            if (n_PyET.ET.isErrors())
                return false;
            n_PyVdataLink.VdataLink.Record();
            if (n_PyET.ET.isErrors())
                return false;
            n_PyStruct.Struct.Record();
            if (n_PyET.ET.isErrors())
                return false;
            n_PyStructLink.StructLink.Record();
            if (n_PyET.ET.isErrors())
                return false;
            n_PyFunctionAndVar.FunctionAndVar.Record();
            if (n_PyET.ET.isErrors())
                return false;
            
            if (n_PyET.ET.isErrors())
                return false;
            else return true;
        }

        private static void Save(string[] ChipList, string ExName)
        {
        }
    }
}
