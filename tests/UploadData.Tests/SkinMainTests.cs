/*
 * Tests SkinMain on a real display. Small forms are shown, driven through a subclass that calls
 * the mouse handlers and WndProc directly, and checked by reading screen pixels back with
 * CopyFromScreen. Each pixel is compared with an expected colour or with a button bitmap's corner.
 * Every test body runs on UiThread, and the checks follow Pump so that queued painting and
 * window-manager changes have landed.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QQSkinLib;
using Xunit;

namespace UploadData.Tests
{
    // 皮肤窗体：在 Xvfb（与 openbox）上显示，读屏幕上的像素
    public class SkinMainTests
    {
        // 可从外面按鼠标、发消息的皮肤窗体
        class Skin : SkinMain
        {
            /// <summary>
            /// Hides the inherited Move member. Like Press and Release, it calls the protected
            /// mouse handler directly, so the real pointer never moves.
            /// </summary>
            public new void Move(Point p)
            {
                this.OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));
            }

            public void Press(Point p)
            {
                this.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            }

            public void Release(Point p)
            {
                this.OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            }

            /// <summary>
            /// Packs y into the high word and x into the low word, the layout WinAPI.HIWORD and
            /// LOWORD unpack. For example, (300, 200) becomes 0x00C8012C. The return value is the
            /// Result the form's WndProc set.
            /// </summary>
            public int Send(int msg, Point screen)
            {
                Message m = Message.Create(this.Handle, msg, IntPtr.Zero, (IntPtr)((screen.Y << 16) | screen.X));
                this.WndProc(ref m);
                return m.Result.ToInt32();
            }
        }

        static Skin Open(string text = "")
        {
            // Starts with no background image and a 200 by 120 size, the size every coordinate
            // below assumes.
            Skin f = new Skin { Size = new Size(200, 120), FormBackGround = null, Text = text };
            f.Show();
            Pump();
            return f;
        }

        static void Pump()
        {
            Stopwatch w = Stopwatch.StartNew();
            // Processes messages for a fixed 500 ms, sleeping 10 ms between passes, whether or not
            // anything is pending.
            while (w.ElapsedMilliseconds < 500)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        static Color Pixel(Form f, Point p)
        {
            using (Bitmap b = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(b))
            {
                // Converts the form point to screen coordinates and copies that single pixel from
                // the screen. Any window covering the point would change the result.
                g.CopyFromScreen(f.PointToScreen(p), Point.Empty, new Size(1, 1));
                return b.GetPixel(0, 0);
            }
        }

        static Point Centre(Rectangle r)
        {
            // Uses integer halves: a rectangle at (170, 5) sized 25 by 20 gives (182, 15).
            return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
        }

        [Fact]
        public void PaintsBorderCornersTitleAndBackground()
        {
            UiThread.Run(() =>
            {
                Skin f = Open();
                f.BackColor = Color.FromArgb(40, 90, 160);
                f.FormColor = Color.FromArgb(250, 200, 0);
                Pump();
                // The corners (0, 0) and (199, 119) are expected to be Fuchsia, the top and left
                // edges FormColor, and the interior BackColor.
                Assert.Equal(Color.Fuchsia.ToArgb(), Pixel(f, new Point(0, 0)).ToArgb());
                Assert.Equal(Color.Fuchsia.ToArgb(), Pixel(f, new Point(199, 119)).ToArgb());
                Assert.Equal(f.FormColor.ToArgb(), Pixel(f, new Point(50, 0)).ToArgb());
                Assert.Equal(f.FormColor.ToArgb(), Pixel(f, new Point(0, 60)).ToArgb());
                Assert.Equal(f.BackColor.ToArgb(), Pixel(f, new Point(100, 80)).ToArgb());

                // 新标题立即画出，用 FormColor
                Func<bool> titleDrawn = () => Enumerable.Range(26, 60).Any(x => Enumerable.Range(5, 12).Any(y => Pixel(f, new Point(x, y)).ToArgb() == f.FormColor.ToArgb()));
                // Scans x 26 to 85 and y 5 to 16 for any FormColor pixel. None is expected with an
                // empty title, and after Text is set one must appear without a Pump in between.
                Assert.False(titleDrawn());
                f.Text = "WWWW";
                Assert.True(titleDrawn());

                // 背景图按 Stretch 铺满
                Bitmap green = new Bitmap(4, 4);
                using (Graphics g = Graphics.FromImage(green))
                {
                    g.Clear(Color.Green);
                }
                // A 4 by 4 green image stretched across the form should turn (150, 100) green
                // after the repaint.
                f.FormBackGround = green;
                f.FormBackGroundLayout = ImageLayout.Stretch;
                f.Invalidate();
                Pump();
                Assert.Equal(Color.Green.ToArgb(), Pixel(f, new Point(150, 100)).ToArgb());
                f.Close();
            });
        }

        [Fact]
        public void CloseButtonShowsHoverAndPressAndClosesOnRelease()
        {
            UiThread.Run(() =>
            {
                Skin f = Open();
                Point close = Centre(f.CloseRectangle);
                // Each state is recognised by the top-left pixel of its bitmap, so the check
                // relies on those pixels differing between the states.
                Assert.Equal(f.GetRB.CloseBitNormal.GetPixel(0, 0), Pixel(f, close));
                f.Move(close);
                Assert.Equal(f.GetRB.CloseBitMove.GetPixel(0, 0), Pixel(f, close));
                f.Move(new Point(50, 60));
                Assert.Equal(f.GetRB.CloseBitNormal.GetPixel(0, 0), Pixel(f, close));
                f.Press(close);
                Assert.Equal(f.GetRB.CloseBitDown.GetPixel(0, 0), Pixel(f, close));
                // Releasing over the close button closes the shown form, which the test detects
                // through IsDisposed.
                f.Release(close);
                Assert.True(f.IsDisposed);
            });
        }

        // 需要窗口管理器（openbox）；Mono 在最大化后仍读出 Normal，所以看窗体是否铺满屏幕
        [Fact]
        public void MaximiseAndMinimiseButtons()
        {
            UiThread.Run(() =>
            {
                Skin f = Open();
                // Press then release at the maximise button's centre; afterwards the form should
                // match the primary screen's working area.
                f.Press(Centre(f.MaxRectanle));
                f.Release(Centre(f.MaxRectanle));
                Pump();
                Assert.Equal(Screen.PrimaryScreen.WorkingArea.Size, f.Size);
                f.Close();

                f = Open();
                f.Press(Centre(f.MinRectanle));
                f.Release(Centre(f.MinRectanle));
                Pump();
                Assert.Equal(FormWindowState.Minimized, f.WindowState);
                f.Close();

                // 只有最小化按钮时，它也画在关闭按钮旁
                f = Open();
                // With MaximizeBox off and a repaint, the minimise image is expected at the centre
                // of MinRectanle.
                f.MaximizeBox = false;
                f.Invalidate();
                Pump();
                Assert.Equal(f.GetRB.MinBitNormal.GetPixel(0, 0), Pixel(f, Centre(f.MinRectanle)));
                f.Close();
            });
        }

        [Fact]
        public void EdgesAnswerResizeHitTestsAndTitleDoubleClickMaximises()
        {
            UiThread.Run(() =>
            {
                Skin f = Open();
                // 0x84 is WM_NCHITTEST. Each client point is converted to screen coordinates
                // before being packed.
                Func<int, int, int> hit = (x, y) => f.Send(0x84, f.PointToScreen(new Point(x, y)));
                // Points one pixel in from each corner should answer HTTOPLEFT, HTTOPRIGHT,
                // HTBOTTOMLEFT and HTBOTTOMRIGHT.
                Assert.Equal(new[] { 13, 14, 16, 17 }, new[] { hit(1, 1), hit(198, 1), hit(1, 118), hit(198, 118) });
                // The midpoints of the top, bottom, left and right edges should answer HTTOP,
                // HTBOTTOM, HTLEFT and HTRIGHT; the centre should answer HTCLIENT (1).
                Assert.Equal(new[] { 12, 15, 10, 11, 1 }, new[] { hit(100, 1), hit(100, 118), hit(1, 60), hit(198, 60), hit(100, 60) });

                // The WM_LBUTTONDBLCLK (0x203) message carries only Point.Empty, so the real
                // cursor is first placed at (60, 10) in the title bar.
                Cursor.Position = f.PointToScreen(new Point(60, 10));
                f.Send(0x203, Point.Empty);
                Pump();
                Assert.Equal(Screen.PrimaryScreen.WorkingArea.Size, f.Size);
                f.Close();
            });
        }

        [Fact]
        public void SkinMainCreatedAfterParentFormTakesItsSkin()
        {
            UiThread.Run(() =>
            {
                // Every skin property gets a non-default value, so the checks on child can tell
                // copied values from defaults. The image is compared by reference.
                SkinMain parent = new SkinMain
                {
                    FormBackGround = new Bitmap(2, 2),
                    BackColor = Color.Olive,
                    FormBorder = 7,
                    FormColor = Color.Navy,
                    FormBackGroundLayout = ImageLayout.Stretch,
                    IsParentForm = true
                };
                // IsParentForm 设为 false（设计器为子窗体这样写）的窗体不成为父窗体
                SkinMain other = new SkinMain { BackColor = Color.Red, IsParentForm = false };
                SkinMain child = new SkinMain();
                Assert.Same(parent.FormBackGround, child.FormBackGround);
                Assert.Equal(new object[] { Color.Olive, 7, Color.Navy, ImageLayout.Stretch },
                             new object[] { child.BackColor, child.FormBorder, child.FormColor, child.FormBackGroundLayout });
                parent.Dispose();
                other.Dispose();
                child.Dispose();
            });
        }
    }
}
