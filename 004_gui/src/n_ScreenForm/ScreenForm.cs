/*
 * A full-screen, borderless, topmost window that hosts a ScreenPanel. Run asks the panel to
 * GetScreen and then shows the form. The panel's D_Close callback only hides the form, so the same
 * form and panel are reused on every later Run.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using n_ScreenPanel;

namespace n_ScreenForm
{
    public class ScreenForm : System.Windows.Forms.Form
    {
        private ScreenPanel SPanel;

        private System.ComponentModel.IContainer components = null;
        public ScreenForm()
        {
            // 初始化
            this.InitializeComponent();
            // 创建截屏面板
            this.SPanel = new ScreenPanel();
            // 将截屏面板添加到窗体中
            this.Controls.Add(this.SPanel);
            // 添加交互关系
            SPanel.D_Close = new ScreenPanel.deleClose(this.MyClose);
        }
        private void MyClose()
        {
            this.Visible = false;
        }
        /// <summary>
        /// GetScreen runs while the form is still hidden, before Visible is set.
        /// </summary>
        public void Run()
        {
            this.SPanel.GetScreen();
            this.Visible = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ScreenForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(241, 162);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ScreenForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "截屏工具";
            this.TopMost = true;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);

        }


    }
}
