/*
 * A trial-activation window. It shows a freshly generated wallet ID, takes a payment code, and,
 * when UserDR.DecodeOK accepts that code for the ID, stores a day allowance, a start time and this
 * machine's identifier in n_MainSystemData.UserData. RefreshTime turns those stored values into
 * UsedTime, LastTime and FromLastTime, and isOk combines them with a machine ID check. Closing
 * only hides the form, so one instance keeps its wallet ID and error count across Run calls.
 */
using System;

using System.Windows.Forms;
using System.Drawing;
using n_DR;
namespace n_PassForm
{
    public class PassForm : System.Windows.Forms.Form
    {
        public double UsedTime;  // 已经使用的时间
        public double LastTime; // 当前剩余时间.
        /// <summary>
        /// A negative value means the stored LastDate lies ahead of the current clock.
        /// </summary>
        public double FromLastTime; // 距离上次使用系统, 过去了多长时间.

        private string PackID;
        private string SYS_ID;
        /// <summary>
        /// Counts rejected codes for this instance only and is never reset, so after three failures
        /// the button refuses input until a new PassForm is built.
        /// </summary>
        private int ErrorTime; // 使用密码次数
        private Label label6;
        private Label label5;
        private Label label4;
        private TextBox textBoxID;
        private Label label2;
        private Label labelMes;
        private TextBox textBoxYanZheng;
        private Label label3;
        private Button button1;
        private Label label1;
        private System.ComponentModel.IContainer components = null;

        public PassForm()
        {
            // 初始化
            this.InitializeComponent();
            this.ErrorTime = 0;

            // 创建不会重复的密码.
            n_DR.DR.Init();
            // The same PackID is later passed to DecodeOK, so a code is checked against the ID
            // shown in textBoxID.
            this.PackID = UserDR.GetNewID();
            this.textBoxID.Text = "A10-" + this.PackID;

            // 读取本机的机器码, 失败时提示
            try
            {
                // 读取机器码
                n_SysID.SysID.Init();
                SYS_ID = n_SysID.SysID.GetInfo();
            }
            catch (Exception)
            {
                // On failure SYS_ID keeps its default value and the form still opens.
                System.Windows.Forms.MessageBox.Show("Ident读取失败");
            }
            this.RefreshTime();
        }
        // 检测是否OK
        public bool isOk()
        {
            // All three must hold: the stored CPU_ID equals this machine's ID, days remain, and
            // time has passed since LastDate. The values come from the last RefreshTime, which
            // runs only in the constructor and after a successful activation.
            if (n_MainSystemData.UserData.CPU_ID == SYS_ID && LastTime > 0 && FromLastTime > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Stamps LastDate with the current time; the next RefreshTime measures FromLastTime from
        /// this moment.
        /// </summary>
        public void RefreshLastTime()
        {
            n_MainSystemData.UserData.LastDate = System.DateTime.Now;
            n_MainSystemData.UserData.isChanged = true;
        }
        // 主界面直接调用此函数, 查看"功能"页面
        public void Run()
        {
            System.Windows.Forms.MessageBox.Show("此功能目前处于内测状态, 您不是linkboy内测用户, 暂时无法使用此功能");
            // When both checks fail, the expiry message replaces the clock message because it is
            // assigned second.
            if (FromLastTime < 0)
            {
                labelMes.Text = "您的计算机可能修改过时间, 导致激活码失效, 如需启用请将电脑时间调整到此时间以后:" + n_MainSystemData.UserData.LastDate.ToString();
            }
            if (LastTime <= 0)
            {
                labelMes.Text = "您的激活码已过有效期, 如需使用请重新激活.";
            }
            this.Visible = true;
        }
        // 重新设置Day数据
        private void RefreshTime()
        {
            TimeSpan ts = DateTime.Now - (n_MainSystemData.UserData.StartDate);
            this.UsedTime = ts.TotalDays;           // 获取已经使用了天数
            // Example: TotalTime 10 with StartDate 3.5 days ago gives UsedTime 3.5 and LastTime
            // 6.5. TotalDays is fractional, so expiry can fall in the middle of a day.
            this.LastTime = n_MainSystemData.UserData.TotalTime - this.UsedTime;    // 剩余时间 = 总时间 - 过去的时间

            TimeSpan ts2 = DateTime.Now - (n_MainSystemData.UserData.LastDate);
            this.FromLastTime = ts2.TotalDays;           // 距离上次使用过去的天数


        }
        // 关闭窗口时, 相当于隐藏起来, 避免多次创建. 通过修改cancel函数来做到这点
        private void LocateFormFormClosing(object sender, FormClosingEventArgs e)
        {
            this.Visible = false;           // 非Visible
            // Cancelling keeps the form from being disposed, so Run can show it again.
            e.Cancel = true;                // Form的Close函数被取消
        }

        // 点击开始激活
        private void Button1Click(object sender, System.EventArgs e)
        {
            if (this.ErrorTime >= 3)
            {
                // 只能够重开了
                System.Windows.Forms.MessageBox.Show("验证出错次数过多, 系统已锁定");
                return;
            }
            try
            {
                int Time = 0;
                // On success Time receives the day count that is stored as TotalTime.
                if (UserDR.DecodeOK(this.textBoxYanZheng.Text,// 支付码
                     this.PackID, // 钱包ID
                    ref Time))  // 此ID对应的DR值
                {
                    // 验证成功
                    n_MainSystemData.UserData.TotalTime = Time;
                    n_MainSystemData.UserData.StartDate = System.DateTime.Now; // 将当前的日期设置到开始时间中.
                    n_MainSystemData.UserData.CPU_ID = SYS_ID;
                    n_MainSystemData.UserData.isChanged = true;
                    // Recomputes against the new StartDate, so LastTime becomes almost the full
                    // Time at once.
                    this.RefreshTime(); // 重新刷一下时间.
                    System.Windows.Forms.MessageBox.Show("验证通过, 您已拥有内测用户特权, 现在可以使用软件中的所有内测体验功能, 有效期为" + n_MainSystemData.UserData.TotalTime.ToString() + "天");
                    this.Visible = false;
                    return;
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("验证失败");
                    this.ErrorTime++;
                    return;
                }
            }
            catch (Exception)
            {
                ;
            }
            // Reached only when decoding throws, because the success and failure branches both
            // return.
            System.Windows.Forms.MessageBox.Show("请输入数字");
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

        /// <summary>
        /// Besides layout, this wires button1's Click to Button1Click and FormClosing to
        /// LocateFormFormClosing.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PassForm));
            this.button1 = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxYanZheng = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.labelMes = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxID = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // button1
            //
            this.button1.BackColor = System.Drawing.Color.Orange;
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button1.Font = new System.Drawing.Font("微软雅黑", 21.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.button1.ForeColor = System.Drawing.Color.SaddleBrown;
            this.button1.Location = new System.Drawing.Point(69, 390);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(602, 58);
            this.button1.TabIndex = 4;
            this.button1.Text = "开始激活";
            this.button1.UseVisualStyleBackColor = false;
            this.button1.Click += new System.EventHandler(this.Button1Click);
            //
            // label3
            //
            this.label3.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label3.Location = new System.Drawing.Point(296, 348);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(92, 26);
            this.label3.TabIndex = 7;
            this.label3.Text = "支付码：";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // textBoxYanZheng
            //
            this.textBoxYanZheng.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxYanZheng.Font = new System.Drawing.Font("微软雅黑", 21.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.textBoxYanZheng.Location = new System.Drawing.Point(394, 336);
            this.textBoxYanZheng.Name = "textBoxYanZheng";
            this.textBoxYanZheng.Size = new System.Drawing.Size(277, 46);
            this.textBoxYanZheng.TabIndex = 5;
            this.textBoxYanZheng.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            //
            // label1
            //
            this.label1.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new System.Drawing.Point(296, 294);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(92, 26);
            this.label1.TabIndex = 8;
            this.label1.Text = "钱包码：";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // labelMes
            //
            this.labelMes.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelMes.Location = new System.Drawing.Point(1, 451);
            this.labelMes.Name = "labelMes";
            this.labelMes.Size = new System.Drawing.Size(743, 53);
            this.labelMes.TabIndex = 10;
            //
            // label2
            //
            this.label2.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.label2.Location = new System.Drawing.Point(1, 2);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(762, 159);
            this.label2.TabIndex = 11;
            this.label2.Text = resources.GetString("label2.Text");
            //
            // textBoxID
            //
            this.textBoxID.BackColor = System.Drawing.Color.Gainsboro;
            this.textBoxID.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxID.Font = new System.Drawing.Font("微软雅黑", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.textBoxID.Location = new System.Drawing.Point(394, 278);
            this.textBoxID.Name = "textBoxID";
            this.textBoxID.ReadOnly = true;
            this.textBoxID.Size = new System.Drawing.Size(277, 50);
            this.textBoxID.TabIndex = 12;
            this.textBoxID.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            //
            // label4
            //
            this.label4.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label4.ForeColor = System.Drawing.Color.DodgerBlue;
            this.label4.Location = new System.Drawing.Point(1, 177);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(743, 94);
            this.label4.TabIndex = 13;
            this.label4.Text = "普通用户如何转变为内测用户？只需要领取linkboy社区任务并完成后，根据用户对linkboy开源社区的贡献值即可获得对应数量的令客币，通过令客币可激活各类内测用户特权。目前linkboy社区任务会定期在群里更新和通知，敬请随时关注。";
            //
            // label5
            //
            this.label5.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label5.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(181)))), ((int)(((byte)(53)))));
            this.label5.Location = new System.Drawing.Point(69, 278);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(233, 70);
            this.label5.TabIndex = 14;
            this.label5.Text = "如需激活此功能，请打开百宝箱软件，至少支付10枚令客币";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // label6
            //
            this.label6.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label6.ForeColor = System.Drawing.Color.MediumOrchid;
            this.label6.Location = new System.Drawing.Point(69, 344);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(233, 34);
            this.label6.TabIndex = 15;
            this.label6.Text = "1枚令客币可兑换1天的使用期";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // PassForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
            this.ClientSize = new System.Drawing.Size(764, 506);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.textBoxID);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBoxYanZheng);
            this.Controls.Add(this.labelMes);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label4);
            this.Name = "PassForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "验证";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LocateFormFormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
