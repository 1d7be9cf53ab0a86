/*
 * Holds the application's shared forms in static fields and starts the program. Init builds the
 * first forms and connects the compile and error delegates of ControlCenter and CThread to the
 * local handlers, and ControlInit creates the ISP, settings and tool forms. Main runs MainForm and
 * then closes AppContext and the ISP form, and it shows any exception in a message box.
 */
using System;
using System.Windows.Forms;
using n_FindForm;
using n_WorkForm;
using n_CompileMessageForm;
using n_SetEditorForm;
using n_VisualForm;
using n_TToolForm;
using n_USBASP;
using n_ctext;
using n_UnitTreeView;
using n_Drawer;
using n_ErrorListBox;
using n_OutputBox;

namespace App
{
	public static class Program
	{
		
		
		
		public static RichTextBox FindTextBox;
		
		/// <summary>
		/// Setting ctext also points FindTextBox at the same box, so search works on the current
		/// editor.
		/// </summary>
		public static CTextBox ctext{
			get{return vvctext;}
			set
			{
				vvctext=value;
				FindTextBox=value;
			}
		}
			
		static CTextBox vvctext;
		public static WorkForm MainForm;
		
		public static FindForm FindBox;
		
		public static CompileMessageForm MesBox;
		public static SetEditorForm SetTextBox;
		
		public static ToolForm ToolBox;
		
		public static ISPForm ISPBox;
		
		public static VisualForm VisualBox;
		
		
		
		
		[STAThread]
		public static void Main(string [] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			
			try
			{
				AppContext.isGForm=false;
				string FilePath=AppContext.TInit(args);
				Init(FilePath);
				
				Application.Run(MainForm);
				AppContext.Close();
				if(ISPBox!=null)
					ISPBox.Close();
				
			}
			catch(Exception e)
			{
				
				MessageBox.Show(e.ToString());
				
			}
			
			
		}
		
		
		public static void Init(string DefaultFilePath)
		{
			
			Drawer.Init();
			
			VisualBox=new VisualForm();
			
			
			MesBox=new CompileMessageForm();
			FindBox=new FindForm();
			
			
			
			// Start, ShowError and HiddError are handed to the compile thread here, so they run
			// when it calls these delegates.
			n_ControlCenter.ControlCenter.D_StartCompile=Start;
			
			
			n_ControlCenter.n_CThread.CThread.D_ShowError=ShowError;
			n_ControlCenter.n_CThread.CThread.D_HiddError=HiddError;
			
			MainForm=new WorkForm(DefaultFilePath);
		}
		public static void ControlInit()
		{
			
			UnitTreeView.Init();
			
			
			
			
			ISPBox=new ISPForm(false);
			
			SetTextBox=new SetEditorForm();
			
			ToolBox=new ToolForm();
		}
		
		/// <summary>
		/// Extensions are matched only in all-lowercase or all-uppercase form, so ".Hex" goes to
		/// the last branch and opens as a source file. The .hex branch uses ISPBox, which exists
		/// only after ControlInit.
		/// </summary>
		public static void OpenFileAsType(string FileName)
		{
			if(FileName.EndsWith(".exe") ||
			   FileName.EndsWith("."+"exe".ToUpper()))
			{
				System.Diagnostics.ProcessStartInfo processInfo =
					new System.Diagnostics.ProcessStartInfo();
				
				processInfo.FileName = FileName;
				System.Diagnostics.Process.Start(processInfo);
			}
			else
			if(FileName.EndsWith(".hex") ||
			   FileName.EndsWith("."+"hex".ToUpper()))
			{
				ISPBox.LoadHexFile(FileName);
				ISPBox.Run();
			}
			else
			{
				AppContext.AddNewFile(FileName);
			}
		}
		
		
		
		
		
		
		
		
		
		
		#region CThread公开接口
		
		static void Start(bool isShowForm)
		{
			OutputBox.Clear();
			ErrorListBox.Clear();
			if(isShowForm)
				ShowMes();
		}
		/// <summary>
		/// defaultL picks which error collector's text fills the error list.
		/// </summary>
		static void ShowError(bool defaultL)
		{
			ShowMes();
			if(defaultL)
				ErrorListBox.ShowError(n_ET.ET.Show().Split('\n'));
			else
				ErrorListBox.ShowError(n_PyET.ET.Show().Split('\n'));
		}
		static void HiddError()
		{
			HideMes();
		}
		public static void ShowMes()
		{
			if(MainForm!=null)
				MainForm.splitContainer1.SplitterDistance=MainForm.splitContainer1.Height-230;
		}
		public static void HideMes()
		{
			if(MainForm!=null)
				MainForm.splitContainer1.SplitterDistance=MainForm.splitContainer1.Height;
		}
		#endregion
		
	}
}
