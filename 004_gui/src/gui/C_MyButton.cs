/*
 * Draws a rectangular button in one of five styles and turns pointer input into press and release
 * callbacks. MouseMove sets isMouseOn through an inclusive rectangle test. MouseDown and MouseUp
 * read that flag, so a press counts only after a move has placed the pointer on the button. Draw
 * picks images, brushes and highlights from ButtonType, isMouseOn, isPress and tempValue. Any
 * button with TipText also paints a tip strip across the top while hovered.
 */
using System;
using System.Drawing;

namespace n_Head_MtButton
{
    public class C_MyButton
    {
        public enum E_ButtonType
        {
            BackColor,//一、背景色按钮
            ScaleImage,//二、缩放图片按钮
            SwitchImage,//三、切换图片按钮
            Text,//五、提示文字
            UText,//六、对话型文字
        }
        public E_ButtonType ButtonType;


        /// <summary>
        /// Set to 360 while a ScaleImage button is hovered and to 0 otherwise. Each change asks for
        /// one refresh, so the highlight is redrawn.
        /// </summary>
        int ChangeIndex = 0;
        public delegate void D_MouseDownEvent();
        public D_MouseDownEvent MouseDownEvent;
        public delegate void D_MouseUpEvent();
        public D_MouseUpEvent MouseUpEvent;

        public bool isMouseOn;
        public Brush TipBrush;
        /// <summary>
        /// While tempValue is non-null, these two images take over from the three BackImage images.
        /// tempBackImage is used on hover, and tempBackImage0 when idle or pressed.
        /// </summary>
        public Image tempBackImage0;

        public Image tempBackImage;
        public String tempValue;
        public Image BackImage;
        private Image BackImage1;
        private Image BackImage2;
        public SolidBrush BackBrush0;
        public Brush BackBrush;
        public Pen BackPen0;

        public string Text;
        public string TipText;
        public Image D2Image;
        public bool isPress;
        public bool Visible;
        public int X;
        public int Y;
        public int Width;
        public int Height;
        public Brush TextBrush;

        /// <summary>
        /// If width and height are both 0, the size comes from the image, so path must then be
        /// non-null. This is the only constructor that sets TextBrush.
        /// </summary>
        public C_MyButton(E_ButtonType bt, String path, int width, int height, Brush backBrush)
            : base()
        {
            ButtonType = bt;
            Width = width;
            Height = height;
            BackBrush = backBrush;
            if (path != null)
            {
                BackImage = new Bitmap(path);
            }
            isPress = false;
            isMouseOn = false;
            Visible = true;
            Text = null;
            if (Width == 0 && Height == 0)
            {
                Width = BackImage.Width;
                Height = BackImage.Height;
            }
            TextBrush = Brushes.WhiteSmoke;
        }

        /// <summary>
        /// Three images for SwitchImage buttons: path when idle, path1 when hovered and path2 when
        /// pressed. A zero size again falls back to the first image.
        /// </summary>
        public C_MyButton(E_ButtonType bt, String path, String path1, String path2, int width, int height, Brush backBrush)
            : base()
        {
            ButtonType = bt;
            Width = width;
            Height = height;
            BackBrush = backBrush;
            if (path != null)
            {
                BackImage = new Bitmap(path);
            }
            if (path1 != null)
            {
                BackImage1 = new Bitmap(path1);
            }
            if (path2 != null)
            {
                BackImage2 = new Bitmap(path2);
            }

            isMouseOn = false;
            Visible = true;
            Text = null;
            if (Width == 0 && Height == 0)
            {
                Width = BackImage.Width;
                Height = BackImage.Height;
            }
        }
        /// <summary>
        /// Image-less button whose idle fill, BackBrush0, is black. BackColor uses it when not
        /// hovered, and Text uses it for its frame.
        /// </summary>
        public C_MyButton(E_ButtonType bt, int width, int height, Brush backBrush)
            : base()
        {
            ButtonType = bt;
            Width = width;
            Height = height;
            BackBrush = backBrush;
            BackBrush0 = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
            Visible = true;
            isMouseOn = false;
            Text = null;
        }

        /// <summary>
        /// The size always comes from the image, so path must not be null.
        /// </summary>
        public C_MyButton(E_ButtonType bt, String path, Brush backBrush)
        {
            ButtonType = bt;
            BackBrush = backBrush;
            BackImage = new Bitmap(path);
            Width = BackImage.Width;
            Height = BackImage.Height;
            isMouseOn = false;
            Visible = true;
            Text = null;
            if (Width == 0 && Height == 0)
            {
                Width = BackImage.Width;
                Height = BackImage.Height;
            }
        }

        public void SetLocation(Point p)
        {
            X = p.X;
            Y = p.Y;
        }

        public void Draw(Graphics g)
        {
            if (!Visible)
            {
                return;
            }
            // BackColor fills with BackBrush on hover and BackBrush0 otherwise, one pixel short in
            // each direction. It then stretches any BackImage over the full size.
            if (ButtonType == E_ButtonType.BackColor)
            {
                if (isMouseOn)
                {
                    if (BackBrush != null)
                    {
                        g.FillRectangle(BackBrush, X, Y, Width - 1, Height - 1);
                    }
                }
                else
                {
                    if (BackBrush0 != null)
                    {
                        g.FillRectangle(BackBrush0, X, Y, Width - 1, Height - 1);
                    }
                }

                if (BackImage != null)
                {
                    g.DrawImage(BackImage, X, Y, Width, Height);
                }
            }
            else if (ButtonType == E_ButtonType.ScaleImage)
            {
                Image TempImage = BackImage;
                if (tempValue != null)
                {
                    TempImage = tempBackImage;
                }
                // BiZhi stays 0, so the image and highlight are drawn at the button's own bounds.
                float BiZhi = 0f;
                if (isMouseOn)
                {
                    if (ChangeIndex < 360)
                    {
                        ChangeIndex += 360;
                        G.CGPanel.MyRefresh();
                    }
                }
                else
                {
                    if (ChangeIndex > 0)
                    {
                        ChangeIndex -= 360;
                        G.CGPanel.MyRefresh();
                    }
                }

                BiZhi = 0f;

                // Gold hover highlight: a single ellipse for a square button. Otherwise it draws
                // two circles of diameter Height at each end and a Height-wide rectangle starting
                // Height/2 in from the left.
                if (ChangeIndex != 0)
                {
                    float Bian = BiZhi;
                    if(Width == Height)

                        g.FillEllipse(Brushes.Gold, X - Bian, Y - Bian, Width + Bian * 2 - 1, Height + Bian * 2 - 1);
                    else
                    {
                        g.FillEllipse(Brushes.Gold, X - Bian, Y - Bian, Height + Bian * 2 - 1, Height + Bian * 2 - 1);
                        g.FillEllipse(Brushes.Gold, X + Width - Height - Bian, Y - Bian, Height + Bian * 2 - 1, Height + Bian * 2 - 1);
                        g.FillRectangle(Brushes.Gold, X + Height/2 - Bian, Y - Bian, Height + Bian * 2 - 1, Height + Bian * 2 - 1);
                    }
                }
                g.DrawImage(TempImage, X - BiZhi, Y - BiZhi, Width + BiZhi * 2, Height + BiZhi * 2);
            }
            else if (ButtonType == E_ButtonType.SwitchImage)
            {
                // With tempValue set, the pressed and idle states share tempBackImage0 and only
                // hover changes the picture.
                if (tempValue != null)
                {
                    if (isPress)
                    {
                        g.DrawImage(tempBackImage0, X, Y, Width, Height);
                    }
                    else if (isMouseOn)
                    {
                        g.DrawImage(tempBackImage, X, Y, Width, Height);
                    }
                    else
                    {
                        g.DrawImage(tempBackImage0, X, Y, Width, Height);
                    }
                }
                else
                {
                    if (isPress)
                    {
                        g.DrawImage(BackImage2, X, Y, Width, Height);
                    }
                    else if (isMouseOn)
                    {
                        g.DrawImage(BackImage1, X, Y, Width, Height);
                    }
                    else
                    {
                        g.DrawImage(BackImage, X, Y, Width, Height);
                    }
                }
                // The hover caption is drawn at Head.CX, y = 15, not next to the button, and
                // tempValue replaces Text when present.
                if (Text != null && isMouseOn)
                {
                    string TestText = Text;
                    if (tempValue != null)
                    {
                        TestText = tempValue;
                    }
                    g.DrawString(TestText, n_GUIset.GUIset.ExpFont, Brushes.Black, n_Head.Head.CX, 15);
                }
            }
            else if (ButtonType == E_ButtonType.Text)
            {
                // Text style: fills the body, then draws an 8-pixel top band and 1-pixel side
                // edges with BackBrush0. The text is indented 18 pixels for Chinese and 1 pixel
                // otherwise.
                g.FillRectangle(BackBrush, X, Y, Width, Height);
                g.FillRectangle(BackBrush0, X, Y, Width, 8);
                g.FillRectangle(BackBrush0, X, Y, 1, Height);
                g.FillRectangle(BackBrush0, X + Width - 1, Y, 1, Height);
                if (n_Language.Language.isChinese)
                {
                    g.DrawString(Text, n_GUIset.GUIset.FormTextFont, TextBrush, X + 18, Y + 8);
                }else{
                    g.DrawString(Text, n_GUIset.GUIset.FormTextFont, TextBrush, X + 1, Y + 8);
                }
            }
            else if (ButtonType == E_ButtonType.UText)
            {
                // UText draws a blue outline when pressed and a black one when only hovered;
                // pressed wins.
                g.FillRectangle(BackBrush, X, Y, Width, Height);
                if (isPress)
                {
                    g.DrawRectangle(Pens.Blue, X, Y, Width, Height);
                }
                else if (isMouseOn)
                {
                    g.DrawRectangle(Pens.Black, X, Y, Width, Height);
                }
                g.DrawString(Text, n_GUIset.GUIset.FormTextFont, Brushes.Black, X + 3, Y + 13);
            }
            //入口说明
            if (TipText != null && isMouseOn)
            {
                // The tip is a 24-pixel SlateGray strip at y = 64 across Head.MaxWidth, with its
                // text colour chosen by BlackHead.
                g.FillRectangle(Brushes.SlateGray, 0, 64, n_Head.Head.MaxWidth, 24);
                if (n_GUIset.GUIset.BlackHead)
                {
                    g.DrawString(TipText, n_GUIset.GUIset.Font12, Brushes.WhiteSmoke, 30, 64);
                }
                else
                {
                    g.DrawString(TipText, n_GUIset.GUIset.Font12, Brushes.Black, 30, 64);
                }
            }
        }

        /// <summary>
        /// Returns true only when the button is visible, hovered and has a MouseDownEvent. isPress
        /// is set only in that case, after the handler has run.
        /// </summary>
        public Boolean MouseDown(int mX, int mY)
        {
            if (!Visible)
            {
                return false;
            }
            if (isMouseOn)
            {
                if (MouseDownEvent != null)
                {
                    MouseDownEvent();
                    isPress = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fires MouseUpEvent only if the pointer is still over the button. isPress is cleared
        /// whenever the button is visible, so a press that is dragged off still ends.
        /// </summary>
        public void MouseUp(int mX, int mY)
        {
            if (!Visible)
            {
                return;
            }

            if (isMouseOn)
            {
                if (MouseUpEvent != null)
                {
                    MouseUpEvent();
                }
            }
            isPress = false;
        }

        public void MouseMove(int mX, int mY)
        {
            if (!Visible)
            {
                return;
            }
            isMouseOn = MouseIsInside(mX, mY);
        }
        /// <summary>
        /// Both edges are inclusive, so a 10-pixel-wide button at X = 0 accepts mX from 0 to 10,
        /// which is 11 columns.
        /// </summary>
        private bool MouseIsInside(int mX, int mY)
        {
            if (mX >= X && mX <= X + Width && mY >= Y && mY <= Y + Height)
            {
                return true;
            }
            return false;
        }
    }
}
