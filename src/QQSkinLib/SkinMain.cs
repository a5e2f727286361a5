/*
 * Draws a borderless window's own title bar, caption buttons, rounded border and background, and
 * uses window messages so the window can still be moved, resized and double-clicked. Each paint,
 * resize or title change runs RefreshAllBackGround, which repaints the border and background
 * first, then the title, then the buttons. The title and button rectangles that PrintTitle works
 * out are shared state: PrintButton draws into them, and the double-click handler tests against
 * them. Child controls with a transparent BackColor get the form background painted behind them at
 * their own offset. Theme values can be copied from one form marked as the parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QQSkinLib
{
    /// <summary>
    /// Tells the button-refresh call which mouse event produced the point it is given.
    /// </summary>
    enum MouseOption
    {
        LeftDown,
        LeftUp,
        Move
    }

    /// <summary>
    /// Static holder for the one SkinMain whose theme later-built SkinMain forms copy in their
    /// constructor; the last form to set IsParentForm to true replaces any earlier one.
    /// </summary>
    class ParentClass
    {
        static SkinMain _parentsm;
        public static SkinMain ParentSM
        {
            get { return _parentsm; }
            set { _parentsm = value; }
        }
    }

    public class SkinMain : Form
    {
        /// <summary>
        /// Source of the caption-button images that PrintButton draws.
        /// </summary>
        public GetResourcesBit GetRB = new GetResourcesBit();
        SkinDraw SD;
        #region 属性

        MouseOption Mo = MouseOption.Move;

        private Rectangle titleRectanle;
        public Rectangle TitleRectanle
        {
            get { return titleRectanle; }
            set { titleRectanle = value; }
        }

        //最大化按钮矩形
        private Rectangle maxRectanle;
        public Rectangle MaxRectanle
        {
            get { return maxRectanle; }
            set { maxRectanle = value; }
        }
        //最小化按钮矩形
        private Rectangle minRectanle;
        public Rectangle MinRectanle
        {
            get { return minRectanle; }
            set { minRectanle = value; }
        }
        //关闭按钮矩形
        private Rectangle closeRectangle;
        public Rectangle CloseRectangle
        {
            get { return closeRectangle; }
            set { closeRectangle = value; }
        }
        //按钮矩形
        private Rectangle buttonRectangle;
        public Rectangle ButtonRectangle
        {
            get { return buttonRectangle; }
            set { buttonRectangle = value; }
        }

        #region 可设计窗体属性

        /// <summary>
        /// Inset in pixels for the title icon and title text; the default of 5 puts the icon at
        /// (5,5) and the text at x = 5 + 16 + 5 = 26.
        /// </summary>
        private int _formBorder = 5;
        /// <summary>
        ///变量值
        ///</summary>
        [Browsable(true)]
        public int FormBorder
        {
            get
            {
                return _formBorder;
            }
            set
            {
                _formBorder = value;
            }
        }

        private Color _formColor = Color.Black;
        /// <summary>
        ///窗体字体颜色
        ///</summary>
        [Browsable(true)]
        public Color FormColor
        {
            get { return _formColor; }
            // Redraws the chrome straight away, so the new color shows without waiting for a
            // paint; reading Handle there creates the window handle if it does not exist yet.
            set
            {
                _formColor = value;
                RefreshAllBackGround(false);
            }
        }
       
        private Image       _formBackGround;
        /// <summary>
        ///背景图片
        ///</summary>
        [Browsable(true)]
        public Image FormBackGround
        {
            get
            {
                return _formBackGround;
            }
            set
            {
                _formBackGround = value;
            }
        }

        private ImageLayout _formBackGroundLayout;
        /// <summary>
        ///背景图片格式
        ///</summary>
        [Browsable(true)]
        public ImageLayout FormBackGroundLayout
        {
            get
            {
                return _formBackGroundLayout;
            }
            set
            {
                _formBackGroundLayout = value;
            }
        }

        bool _inPosChanged = false;

        private bool _isParentForm = false;
        /// <summary>
        /// 属性：是否是皮肤窗体的父窗体
        /// </summary>
        [Browsable(true)]
        public bool IsParentForm
        {
            get
            {
                return _isParentForm;
            }
            set
            {
                _isParentForm = value;
                if (value)
                {
                    ParentClass.ParentSM = this;
                }
            }
        }

        private Font _formTitleFont = new Font("微软雅黑", 8,FontStyle.Bold);
        /// <summary>
        /// 标题字体
        /// </summary>
        [Browsable(true)]
        public Font FormTitleFont
        {
            get { return _formTitleFont;}
            set { _formTitleFont = value; }
        }

        #endregion

        #endregion


        #region 构造函数
        /// <summary>
        /// Fuchsia is the transparency key, so any pixel painted Fuchsia becomes see-through;
        /// PrintBorder relies on this to cut the corners. The top padding of 26 keeps child
        /// controls below the 25-pixel-high title rectangle.
        /// </summary>
        public SkinMain()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.MinimumSize = new Size(100, 100);
            this.TransparencyKey = Color.Fuchsia;
            this.SD = new SkinDraw(this);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Padding = new Padding(3, 26, 3, 3);
            if (this.IsParentForm)
            {
                ParentClass.ParentSM = this;
            }
            else
            {
                // A non-parent form copies its background, colors, border inset and layout from
                // whichever form was last marked as parent, if one exists.
                if (ParentClass.ParentSM != null)
                {
                    this.FormBackGround = ParentClass.ParentSM.FormBackGround;
                    this.BackColor = ParentClass.ParentSM.BackColor;
                    this.FormBorder = ParentClass.ParentSM.FormBorder;
                    this.FormColor = ParentClass.ParentSM.FormColor;
                    this.FormBackGroundLayout = ParentClass.ParentSM.FormBackGroundLayout;
                }
            }
        }
        #endregion

        #region 窗体事件
        //***************************
        //用于定义3个矩形，用于响应
        //关闭最小化最大化9个事件
        //***************************

        #region Mouse

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Hover feedback is refreshed only while the left button is up; moves with the left
            // button held send no update.
            if (e.Button != MouseButtons.Left)
            {
                this.SD.RefreshButtonStyle(new Point(e.X, e.Y), MouseOption.Move);
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.SD.RefreshButtonStyle(new Point(e.X, e.Y), MouseOption.LeftDown);
            }
            base.OnMouseDown(e);

        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.SD.RefreshButtonStyle(new Point(e.X, e.Y), MouseOption.LeftUp);
            }
            base.OnMouseUp(e);

        }

        #endregion

        protected override void OnResize(EventArgs e)
        {
            // Size changes move the caption buttons and border corners, so the chrome is
            // recomputed and redrawn at once.
            this.RefreshAllBackGround(false);
            base.OnResize(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            this.RefreshAllBackGround(false);
            base.OnTextChanged(e);
        }

        //刷新各个部分的背景
        private void RefreshAllBackGround(bool isRefreshControl)
        {
            if (isRefreshControl)
            {
                foreach (Control c in this.Controls)
                {
                    Graphics gct = c.CreateGraphics();
                    if (c.BackColor == Color.Transparent)
                    {
                        this.PrintBackGroundImage(gct, c.ClientRectangle, c);
                    }
                    gct.Dispose();
                }
            }
            Graphics g4border = Graphics.FromHwnd(this.Handle);
            this.PrintBorder(g4border);
            g4border.Dispose();
            Graphics g4title = Graphics.FromHwnd(this.Handle);
            this.PrintTitle(g4title, Control.MousePosition);
            g4title.Dispose();
            Graphics g4button = Graphics.FromHwnd(this.Handle);
            this.PrintButton(g4button);
            g4button.Dispose();
        }

        /// <summary>
        /// Every child control added to the form gets the background-painting handler, so a
        /// transparent control can show the form image behind it.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            e.Control.Paint += new PaintEventHandler(Control_Paint);
            base.OnControlAdded(e);
        }

        void Control_Paint(object sender, PaintEventArgs e)
        {
            if (((Control)sender).BackColor == Color.Transparent)
            {
                this.PrintBackGroundImage(e.Graphics, e.ClipRectangle, ((Control)sender));
            }

        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Only the paint path passes true, so child-control backgrounds are redrawn on paint
            // but not on resize, title change or color change.
            this.RefreshAllBackGround(true);
            base.OnPaint(e);

        }

        //窗体消息捕获
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // WM_NCHITTEST: the answer decides whether the cursor position acts as a resize
                // edge or as the client area.
                case 0x84:
                    this.WmNcHitTest(ref m);
                    break;
                // WM_LBUTTONDBLCLK: a double-click inside the title rectangle toggles between
                // Maximized and Normal, a minimized window is left as it is, and a double-click
                // anywhere else goes to the default handler.
                case 0x203:
                    {
                        //与 WmNcHitTest 一样用 PointToClient（Mono 下 Left/Top 可能与窗口实际位置不符）
                        if (this.TitleRectanle.Contains(this.PointToClient(Control.MousePosition)))
                        {
                            if (this.WindowState == FormWindowState.Maximized)
                            {
                                this.WindowState = FormWindowState.Normal;
                            }
                            else if (this.WindowState == FormWindowState.Normal)
                            {
                                this.WindowState = FormWindowState.Maximized;
                            }
                        }
                        else
                        {
                            base.WndProc(ref m);
                        }
                    }
                    return;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        #endregion

        #region 方法


        /// <summary>
        /// Because the form has no border, client and window coordinates match, so the point is
        /// compared against Width and Height. Corners use a 5-pixel zone and are tested first;
        /// edges use 3 pixels. For example, at Width 194 the point (191, 2) has X &gt; 189 and Y
        /// &lt; 5, giving 14, the top-right resize code. The point (100, 1) gives 12, the top edge.
        /// Anything else gives 1, the client area, so the mouse overrides still receive the event.
        /// </summary>
        private void WmNcHitTest(ref Message m)
        {
            // For this message lParam holds the screen position, with x in the low word and y in
            // the high word.
            int lParam = m.LParam.ToInt32();
            Point clientPoint = new Point(WinAPI.LOWORD(lParam), WinAPI.HIWORD(lParam));
            clientPoint = this.PointToClient(clientPoint);
            if (this.WindowState == FormWindowState.Normal)
            {
                if (clientPoint.X < 5 && clientPoint.Y < 5)
                {
                    m.Result = (IntPtr)13;
                }
                else if (clientPoint.X > this.Width - 5 && clientPoint.Y < 5)
                {
                    m.Result = (IntPtr)14;
                }
                else if (clientPoint.X < 5 && clientPoint.Y > this.Height - 5)
                {
                    m.Result = (IntPtr)16;
                }
                else if (clientPoint.X > this.Width - 5 && clientPoint.Y > this.Height - 5)
                {
                    m.Result = (IntPtr)17;
                }
                else if (clientPoint.Y < 3)
                {
                    m.Result = (IntPtr)12;
                }
                else if (clientPoint.Y > this.Height - 3)
                {
                    m.Result = (IntPtr)15;
                }
                else if (clientPoint.X < 3)
                {
                    m.Result = (IntPtr)10;
                }
                else if (clientPoint.X > this.Width - 3)
                {
                    m.Result = (IntPtr)11;
                }
                else
                {
                    m.Result = (IntPtr)1;
                }
            }
            else
            {
                // A maximized or minimized window always reports client area, so it cannot be
                // resized from its edges.
                m.Result = (IntPtr)1;
            }
        }

        /// <summary>
        /// 绘制标题
        /// </summary>
        /// <param name="g"></param>
        private void PrintTitle(Graphics g, Point p)
        {
            // The close button takes 37 pixels, and each shown maximize or minimize button adds
            // 28. At Width 194 with neither button shown, ButtonRectangle is (155, 1, 37, 20) and
            // TitleRectanle is (3, 1, 157, 25), since 194 − 37 = 157.
            if (!this.MaximizeBox && !this.MinimizeBox)
            {
                ButtonRectangle = new Rectangle(this.Width - 39, 1, 37, 20);
            }
            else if (!this.MaximizeBox || !this.MinimizeBox)
            {
                ButtonRectangle = new Rectangle(this.Width - 39 - 28, 1, 28 + 37, 20);
            }
            else
            {
                ButtonRectangle = new Rectangle(this.Width - 39 - 28 - 28, 1, 28 + 28 + 37, 20);
            }
            TitleRectanle = new Rectangle(3, 1, this.Width - ButtonRectangle.Width, 25);
            CloseRectangle = new Rectangle(this.Width - 39, -1, 39, 20);
            MaxRectanle = new Rectangle(this.Width - 39 - 28, -1, 28, 20);
            MinRectanle = new Rectangle(this.Width - 39 - 28 - (this.MaximizeBox ? 28 : 0), -1, 28, 20);//没有最大化按钮时，最小化按钮在关闭按钮旁（与 ButtonRectangle 一致）

            BufferedGraphicsContext context = BufferedGraphicsManager.Current;
            // The buffer covers only the title rectangle. The background is drawn in form
            // coordinates, so it lines up with what PrintBorder painted underneath.
            BufferedGraphics g2 = context.Allocate(g, this.TitleRectanle);
            g2.Graphics.ResetTransform();
            g2.Graphics.TranslateTransform(-this.TitleRectanle.X, -this.TitleRectanle.Y);//缓冲区按窗体坐标绘制（Mono 的缓冲区不平移原点）
            g2.Graphics.Clear(Color.White);
            if (FormBackGround != null)
            {
                if (FormBackGroundLayout == ImageLayout.Stretch)
                {
                    g2.Graphics.DrawImage(FormBackGround, new Rectangle(0, 0, this.Width, this.Height));
                }
                else
                {
                    g2.Graphics.DrawImage(FormBackGround, new Point(0, 0));
                }
            }
            else
            {
                g2.Graphics.Clear(this.BackColor);
            }
            // Draws the form Icon as a 16×16 square at the border inset, with the title text to
            // its right in FormColor and FormTitleFont.
            g2.Graphics.DrawIcon(this.Icon, new Rectangle(new Point(FormBorder, FormBorder), new Size(16, 16)));
            SolidBrush titleBrush = new SolidBrush(FormColor);
            g2.Graphics.DrawString(this.Text, FormTitleFont, titleBrush, FormBorder + 16 + FormBorder, FormBorder);
            titleBrush.Dispose();

            g2.Render();
            g2.Render(g);
            g2.Dispose();
        }
        /// <summary>
        /// Draws only the normal-state images. The close image is always drawn; the maximize slot
        /// shows MaxBitNormal when the window is Normal and SunBitNormal otherwise; minimize is
        /// drawn only when MinimizeBox is true. It uses the rectangles PrintTitle set, so it must
        /// run after PrintTitle.
        /// </summary>
        private void PrintButton(Graphics g)
        {
            BufferedGraphicsContext context = BufferedGraphicsManager.Current;
            BufferedGraphics g2 = context.Allocate(g, this.ButtonRectangle);
            g2.Graphics.ResetTransform();
            g2.Graphics.TranslateTransform(-this.ButtonRectangle.X, -this.ButtonRectangle.Y);//缓冲区按窗体坐标绘制（Mono 的缓冲区不平移原点）
            g2.Graphics.Clear(Color.White);
            if (FormBackGround != null)
            {
                if (FormBackGroundLayout == ImageLayout.Stretch)
                {
                    g2.Graphics.DrawImage(FormBackGround, new Rectangle(0, 0, this.Width, this.Height));
                }
                else
                {
                    g2.Graphics.DrawImage(FormBackGround, new Point(0, 0));
                }
            }
            else
            {
                g2.Graphics.Clear(this.BackColor);
            }
            g2.Graphics.DrawImage(GetRB.CloseBitNormal, this.CloseRectangle);
            if (this.MaximizeBox)
            {
                if (WindowState == FormWindowState.Normal)
                {
                    g2.Graphics.DrawImage(GetRB.MaxBitNormal, this.MaxRectanle);
                }
                else
                {
                    g2.Graphics.DrawImage(GetRB.SunBitNormal, this.MaxRectanle);
                }
            }
            if (this.MinimizeBox)
            {
                g2.Graphics.DrawImage(GetRB.MinBitNormal, this.MinRectanle);
            }

            g2.Render();
            g2.Render(g);
            g2.Dispose();
        }

        /// <summary>
        /// 绘制边框
        /// </summary>
        /// <param name="g"></param>
        public void PrintBorder(Graphics g)
        {
            int w = this.Width;
            int h = this.Height;
            // Twelve points cut each corner diagonally by two pixels; for example, the top edge
            // runs from (2,0) to (w−3,0).
            GraphicsPath p = new GraphicsPath();
            List<Point> GraphicPoints = new List<Point>();
            GraphicPoints.Add(new Point(0, 2));
            GraphicPoints.Add(new Point(1, 1));
            GraphicPoints.Add(new Point(2, 0));
            GraphicPoints.Add(new Point(w - 3, 0));
            GraphicPoints.Add(new Point(w - 2, 1));
            GraphicPoints.Add(new Point(w - 1, 2));
            GraphicPoints.Add(new Point(w - 1, h - 3));
            GraphicPoints.Add(new Point(w - 2, h - 2));
            GraphicPoints.Add(new Point(w - 3, h - 1));
            GraphicPoints.Add(new Point(2, h - 1));
            GraphicPoints.Add(new Point(1, h - 2));
            GraphicPoints.Add(new Point(0, h - 3));
            p.AddPolygon(GraphicPoints.ToArray());

            // Each three-point triangle covers the corner pixels outside the outline. They are
            // painted Fuchsia, the TransparencyKey, so those pixels show through.
            Point[] FuchsiaRectangle = new Point[3];
            FuchsiaRectangle[0] = new Point(0, 0);
            FuchsiaRectangle[1] = new Point(0, 1);
            FuchsiaRectangle[2] = new Point(1, 0);

            Point[] FuchsiaRightTopRectangle = new Point[3];
            FuchsiaRightTopRectangle[0] = new Point(w - 2, 0);
            FuchsiaRightTopRectangle[1] = new Point(w - 1, 0);
            FuchsiaRightTopRectangle[2] = new Point(w - 1, 1);

            Point[] FuchsiaBottomLeftRectangle = new Point[3];
            FuchsiaBottomLeftRectangle[0] = new Point(0, h - 1);
            FuchsiaBottomLeftRectangle[1] = new Point(1, h - 1);
            FuchsiaBottomLeftRectangle[2] = new Point(0, h - 2);

            Point[] FuchsiaBottomRightRectangle = new Point[3];
            FuchsiaBottomRightRectangle[0] = new Point(w - 2, h - 1);
            FuchsiaBottomRightRectangle[1] = new Point(w - 1, h - 1);
            FuchsiaBottomRightRectangle[2] = new Point(w - 1, h - 2);

            BufferedGraphicsContext context = BufferedGraphicsManager.Current;
            BufferedGraphics g2 = context.Allocate(g, this.ClientRectangle);
            g2.Graphics.Clear(Color.White);
            if (FormBackGround != null)
            {
                if (FormBackGroundLayout == ImageLayout.Stretch)
                {
                    g2.Graphics.DrawImage(FormBackGround, new Rectangle(0, 0, this.Width, this.Height));
                }
                else
                {
                    g2.Graphics.DrawImage(FormBackGround, new Point(0, 0));
                }
            }
            else
            {
                g2.Graphics.Clear(this.BackColor);
            }
            Pen borderPen = new Pen(FormColor);
            g2.Graphics.DrawPath(borderPen, p);
            borderPen.Dispose();
            p.Dispose();
            // The corner triangles are drawn after the background and the outline, so nothing
            // paints over the transparent pixels.
            g2.Graphics.DrawPolygon(Pens.Fuchsia, FuchsiaRectangle);
            g2.Graphics.DrawPolygon(Pens.Fuchsia, FuchsiaRightTopRectangle);
            g2.Graphics.DrawPolygon(Pens.Fuchsia, FuchsiaBottomLeftRectangle);
            g2.Graphics.DrawPolygon(Pens.Fuchsia, FuchsiaBottomRightRectangle);

            g2.Render();
            g2.Render(g);
            g2.Dispose();
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetWindowDC(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);


        /// <summary>
        /// The image is shifted by the control's Left and Top, so a control at (12, 31) shows the
        /// part of the background that lies under it on the form. ListView controls are skipped
        /// entirely.
        /// </summary>
        private void PrintBackGroundImage(Graphics g, Rectangle rect, Control sender)
        {
            if (!(sender is ListView))
            {
                BufferedGraphicsContext context = BufferedGraphicsManager.Current;
                BufferedGraphics g2 = context.Allocate(g, rect);
                g2.Graphics.ResetTransform();
                g2.Graphics.TranslateTransform(-rect.X, -rect.Y);//缓冲区按窗体坐标绘制（Mono 的缓冲区不平移原点）
                g2.Graphics.Clear(Color.White);
                if (FormBackGround != null)
                {
                    if (FormBackGroundLayout == ImageLayout.Stretch)
                    {
                        g2.Graphics.DrawImage(FormBackGround, new Rectangle(-sender.Left, -sender.Top, this.Width, this.Height));
                    }
                    else
                    {
                        g2.Graphics.DrawImage(FormBackGround, new Point(-sender.Left, -sender.Top));
                    }
                }
                else
                {
                    g2.Graphics.Clear(this.BackColor);
                }

                g2.Render();
                g2.Render(g);
                g2.Dispose();
            }
        }

        #endregion

        #region 资源
        /// <summary>
        /// The resource name is the running assembly's name plus ".Resources." plus ResourceName;
        /// GetManifestResourceStream returns null when no resource has that name.
        /// </summary>
        internal static System.IO.Stream GetResource(string ResourceName)
        {
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            string asmname = asm.GetName().Name;
            return asm.GetManifestResourceStream(asmname + ".Resources." + ResourceName);
        }

        #endregion

    }

    enum ButtonStyle
    {
        ButtonMove = 0,
        ButtonDown = 1,
        ButtonUp = 3,
    }
}
