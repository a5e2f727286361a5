/*
 * Repaints a SkinMain's title-bar buttons straight onto its window to match the mouse, and runs a
 * button's action when the left button is released over it. RefreshButtonStyle turns the mouse
 * action into a style and draws close first. It then draws maximise or restore if MaximizeBox is
 * set, then minimise if MinimizeBox is set. DrawButton does each drawing and reports whether the
 * point is inside that button. Images come from the form's GetRB and rectangles from its
 * CloseRectangle, MaxRectanle and MinRectanle properties.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QQSkinLib
{
    /// <summary>
    /// 标题按钮的状态绘制与响应
    /// </summary>
    class SkinDraw
    {
        SkinMain sm;

        public SkinDraw(SkinMain sm)
        {
            this.sm = sm;
        }

        /// <summary>
        /// 按鼠标所在的按钮刷新按钮样式，左键弹起时执行该按钮的功能
        /// </summary>
        /// <param name="p">鼠标位置（工作区坐标）</param>
        public void RefreshButtonStyle(Point p, MouseOption mo)
        {
            // LeftDown maps to ButtonDown and LeftUp to ButtonUp; any other MouseOption is treated
            // as hovering.
            ButtonStyle bs = mo == MouseOption.LeftDown ? ButtonStyle.ButtonDown : (mo == MouseOption.LeftUp ? ButtonStyle.ButtonUp : ButtonStyle.ButtonMove);
            GetResourcesBit rb = this.sm.GetRB;
            // This is read before any action runs, so while the form is maximised the button shows
            // the restore images and a click toggles back to Normal.
            bool isMax = this.sm.WindowState == FormWindowState.Maximized;
            bool onClose, onMax = false, onMin = false;
            // This draws at once through the window handle instead of waiting for a Paint event.
            using (Graphics g = Graphics.FromHwnd(this.sm.Handle))
            {
                onClose = this.DrawButton(g, this.sm.CloseRectangle, p, bs, rb.CloseBitNormal, rb.CloseBitMove, rb.CloseBitDown);
                if (this.sm.MaximizeBox)
                {
                    onMax = isMax ? this.DrawButton(g, this.sm.MaxRectanle, p, bs, rb.SunBitNormal, rb.SunBitMove, rb.SunBitDown)
                                  : this.DrawButton(g, this.sm.MaxRectanle, p, bs, rb.MaxBitNormal, rb.MaxBitMove, rb.MaxBitDown);
                }
                if (this.sm.MinimizeBox)
                {
                    onMin = this.DrawButton(g, this.sm.MinRectanle, p, bs, rb.MinBitNormal, rb.MinBitMove, rb.MinBitDown);
                }
            }

            // A release draws the hover image, since only ButtonDown selects the pressed one. Only
            // a release triggers an action; if rectangles overlap, close takes priority over
            // maximise, and maximise over minimise.
            if (bs != ButtonStyle.ButtonUp)
            {
                return;
            }
            if (onClose)
            {
                this.sm.Close();
            }
            else if (onMax)
            {
                this.sm.WindowState = isMax ? FormWindowState.Normal : FormWindowState.Maximized;
            }
            else if (onMin)
            {
                this.sm.WindowState = FormWindowState.Minimized;
            }
        }

        //绘制一个按钮：鼠标在其上时按状态绘制（按下或悬停），否则绘制常态；返回鼠标是否在其上
        private bool DrawButton(Graphics g, Rectangle rect, Point p, ButtonStyle bs, Bitmap normal, Bitmap move, Bitmap down)
        {
            bool on = rect.Contains(p);
            g.DrawImage(on ? (bs == ButtonStyle.ButtonDown ? down : move) : normal, rect);
            return on;
        }
    }
}
