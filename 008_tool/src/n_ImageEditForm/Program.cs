/*
 * Starts the image editor window with a file path rebuilt from the command-line arguments by
 * joining them with single spaces, or null when there are none.
 */
using System;
using System.Windows.Forms;

namespace n_ImageEditForm
{
	internal sealed class Program
	{
		/// <summary>
		/// 应用程序的主入口点。
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			string file=null;
			if(args!=null && args.Length>0)
			{
				string temp="";
				for(int i=0;i<args.Length;i++)
				{
					temp+=" "+args[i];
				}
				file=temp.Trim(' ');
			}

			Application.Run(new ImageEditForm(file));
		}
	}
}
