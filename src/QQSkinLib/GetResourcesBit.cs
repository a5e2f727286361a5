/*
 * Loads twelve title-bar button images (normal, hover and pressed for close, maximise, restore and
 * minimise) as public Bitmap fields. The field initializers fill them from SkinMain.GetResource,
 * so creating one instance loads all twelve.
 */
using System.Drawing;

namespace QQSkinLib
{
    /// <summary>
    /// 标题按钮的图片，取自嵌入的资源 Resources
    /// </summary>
    public class GetResourcesBit
    {
        #region 关闭按钮
        public Bitmap CloseBitNormal = Load("CloseBitNormal.png");
        public Bitmap CloseBitMove = Load("CloseBitMove.png");
        public Bitmap CloseBitDown = Load("CloseBitDown.png");
        #endregion

        #region 最大化按钮
        public Bitmap MaxBitNormal = Load("MaxBitNormal.png");
        public Bitmap MaxBitMove = Load("MaxBitMove.png");
        public Bitmap MaxBitDown = Load("MaxBitDown.png");
        #endregion

        #region 还原按钮（最大化时）
        public Bitmap SunBitNormal = Load("SunBitNormal.png");
        public Bitmap SunBitMove = Load("SunBitMove.png");
        public Bitmap SunBitDown = Load("SunBitDown.png");
        #endregion

        #region 最小化按钮
        public Bitmap MinBitNormal = Load("MinBitNormal.png");
        public Bitmap MinBitMove = Load("MinBitMove.png");
        public Bitmap MinBitDown = Load("MinBitDown.png");
        #endregion

        /// <summary>
        /// Wraps the resource named in the call in a new Bitmap. Every field initializer calls
        /// this, so it runs twelve times for each instance created.
        /// </summary>
        static Bitmap Load(string ResourceName)
        {
            return new Bitmap(SkinMain.GetResource(ResourceName));
        }
    }
}
