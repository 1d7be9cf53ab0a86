/*
 * Parses a module library text file into folders and items and reports them through
 * deleEnterFolder, deleAddNode and deleLeaveFolder, which must be set before Init. Init picks a
 * config file and a library file from OS paths, Sale and DefaultUser. It trims lines, blanks "//"
 * lines, and hands the lines to the recursive ReadFolderToNode, which walks them with one shared
 * index. The config text names folders and folder:item pairs to hide; hidden entries are still
 * walked so the index stays aligned, but no delegate fires for them. DealProgress emits progress
 * marks through G.InitMes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;


using n_GUIset;
using n_MainSystemData;
using n_OS;
using n_Language;

namespace n_ModuleLibDecoder
{
  static public class ModuleLibDecoder
  {
    static  string CurrentFolderName;
    static  string LibConfig;
    public delegate void DeleEnterFolder(string Name, Color c);
    public delegate void DeleLeaveFolder();
    public delegate void DeleAddNode(string Name, string Path);

    static public DeleEnterFolder deleEnterFolder;
    static public DeleLeaveFolder deleLeaveFolder;
    static public DeleAddNode deleAddNode;

    static bool ignoreFold;

    static int LastPecent;
    static int MaxLength;

    /// <summary>
    /// Maps the index to buckets 0..10 (i*11/MaxLength) and emits one mark each time the bucket
    /// changes; with 110 lines, index 10 enters bucket 1. Repeat calls on the same line emit
    /// nothing.
    /// </summary>
    static void DealProgress(int i)
    {
      int Pecent = i * 11 / MaxLength;
      if(Pecent != LastPecent)
      {
        LastPecent = Pecent;
        if(G.InitMes != null)
        {
          G.InitMes("■");
        }
      }
    }

    /// <summary>
    /// Run 第一步
    /// </summary>
    public static void Init()
    {
      // The library file name defaults to the current user.
      if(TempLibName == null)
      {
        TempLibName = OS.USER;
      }
      string ModuleLibPath = OS.ModuleLibPath;
      // The default config is per user; Sale switches to a fixed one under SystemRoot, and
      // DefaultUser overrides both the config and the library file.
      string path = ModuleLibPath + "libconfig_" + OS.USER + ".txt";
      if(Sale)
      {
        path = OS.SystemRoot + "sercenter" + OS.PATH_S + "libconfig_linkboy.txt";
      }
      
      string TempFile = ModuleLibPath + TempLibName + ".txt";
      if(OS.DefaultUser != null)
      {
        path = OS.SystemPrePath + OS.DefaultUser + OS.PATH_S + "libconfig.txt";
        TempFile = OS.SystemPrePath + OS.DefaultUser + OS.PATH_S + "lib.txt";
      }
      LibConfig = VIO.OpenTextFile(path);

      
      string str = VIO.OpenTextFile(TempFile);
      string[] Line = str.Split('\n');
      for ( int i = 0; i < Line.Length; i++ )
      {
        // Only spaces and tabs are trimmed; comment lines become empty so the parser skips them.
        Line[i] = Line[i].Trim(" \t".ToCharArray() );
        if(Line[i].StartsWith("//"))
        {
          Line[i] = "";
        }
      }
      
      LastPecent = 0;
      MaxLength = Line.Length;
      
      int Index = 0;
      // Index is passed by ref so nested folder calls advance the same cursor.
      ReadFolderToNode( Line, ref Index );
    }
    static  string tempName = null;
    public static  string TempLibName = null;
    public static  bool Sale = false;

    /// <summary>
    /// Reads until the end or a "&lt;/fold&gt;" line, returning with Index still on that tag; the
    /// calling level steps past it.
    /// </summary>
    static void  ReadFolderToNode( string[] Line, ref int Index )
    {
      while ( Index < Line.Length )
      {
        DealProgress(Index);
        string str = Line[Index];
        
        if( str == "" )
        {
          Index++;
          continue;
        }

        if ( str.StartsWith( "</fold>") )
        {
          if(!ignoreFold)
            deleLeaveFolder();
          return;
        }

        if ( str.StartsWith( "<fold>") )
        {
          DealProgress(Index);
          // The last 12 characters hold a separator plus an 11-character R-G-B field: "<fold>X,Y
          // 100-150-200" gives colour "100-150-200" and name "X,Y".
          string ColorText = str.Remove( 0, str.Length - 12 ).Remove( 0, 1 );
          string FolderName = str.Remove( str.Length - 12 ).Remove( 0, 6 );
          string[] cols = ColorText.Split('-');
          Color c = Color.FromArgb(int.Parse(cols[0]), int.Parse(cols[1]), int.Parse(cols[2]));
          // The outer hide flag and raw name are saved and restored after the recursion, so a
          // child folder's state does not carry over to its siblings. Hiding depends only on each
          // folder's own name.
          bool outerIgnoreFold = ignoreFold;
          string outerTempName = tempName;
          // The raw two-language name must stand on its own line in the config, with a newline on
          // both sides.
          ignoreFold = ( LibConfig.IndexOf("\n" + FolderName + "\n") != -1);
          tempName = FolderName;
          
          // Names are "first,second"; Chinese mode takes the first, otherwise the second.
          string[] folders = FolderName.Split(',');
            if(Language.isChinese)
            {
                FolderName = folders[0];
            }
            else
            {
                FolderName = folders[1];
            }
          
          CurrentFolderName = FolderName;
          
          if(!ignoreFold)
            deleEnterFolder(FolderName,c);

          Index++;
          ReadFolderToNode( Line, ref Index );
          ignoreFold = outerIgnoreFold;
          tempName = outerTempName;
          Index++;
          continue;
        }

        if ( str.StartsWith( "<item>") )
        {
          DealProgress(Index);
          if(!str.EndsWith(","))
          {
            MessageBox.Show("<item> 缺少结尾逗号: "+str);
            Index++;
            continue;
          }
          
          // "<item>names," loses its trailing comma; the hide check pairs the raw folder name with
          // the raw item name.
          string Name = str.Remove( str.Length - 1 ).Remove( 0, 6 );
          bool ignore = (LibConfig.IndexOf("\n" + tempName + ":" + Name +"\n") != -1);
          // This item name stays hidden unless SystemData.ShowOldModule is set.
          bool ignore2 = (!SystemData.ShowOldModule && Name == "过时模块");
          
          string[] names = Name.Split(',');
                if(Language.isChinese)
                {
                    Name = names[0];
                }
                else
                {
                    Name = names[1];
                }

          

          string Content = null;
          // Body lines are scanned up to "</item>", and Index jumps there so the step below moves
          // past it; hidden items are still scanned.
          for ( int j = Index + 1; j < Line.Length; j++ )
          {
            if( Line[j] == "" ) continue;

            if ( Line[j] == "</item>" )
            {
              Index = j;
              break;
            }
            if(ignoreFold || ignore || ignore2)
            {
              continue;
            }
            
            if( Line[j] != "<nextcolumn>")
            {
              // Each path is the text after the first space and must end with a comma. Entries
              // ending in ",SS:N" are kept only outside Sale, and entries ending in ",SS:O" only
              // in Sale, with the suffix removed.
              string sstt = Line[j].Remove( 0, 1 + Line[j].IndexOf( ' ' ) );
              if(!sstt.EndsWith(","))
              {
                MessageBox.Show("路径项缺少结尾逗号: "+sstt);
                continue;
              }
              sstt = sstt.Remove(sstt.Length - 1);
              
              if(sstt.EndsWith(",SS:N"))
              {
                if(Sale)
                  continue;
                else
                  sstt = sstt.Remove(sstt.Length - 5);
                
              }
              if(sstt.EndsWith(",SS:O"))
              {
                if(!Sale)
                  continue;
                else
                  sstt = sstt.Remove(sstt.Length - 5);
              }
              
              
              string Store = null;
              // A ",90" suffix becomes "=90": "x a.txt,90," adds "a.txt=90," to Content.
              if(sstt.EndsWith(",90"))
              {
                sstt = sstt.Remove(sstt.Length - 3);
                Store = "=90";
              }
              else
              {
                Store = null;
              }
              
              // Paths other than "var" or ones starting with ':' must exist under ModuleLibPath;
              // otherwise they are reported and skipped.
              if(sstt != "var" && !sstt.StartsWith(":") && !File.Exists(OS.ModuleLibPath + sstt))
              {
                MessageBox.Show("不存在的库文件: "+ OS.ModuleLibPath + sstt);
                continue;
              }
              
              Content += sstt +Store+ ",";
            }
            else
            {
              Content += Line[j] + ",";
            }
            
          }
          // Content stays null when every line was hidden or skipped, so no node is added.
          if(Content != null)
          {
            deleAddNode(Name, Content);
          }
            
          Index++;
          continue;
        }

        // Do not enter here
        MessageBox.Show( "装载组件库时遇到未知的类型: [" + str + "]" + str.Length.ToString() + " - " + (int)str[0] );
        // Any other line is reported with its length and first character code, then skipped.
        Index++;

      }
    }
  }
}
