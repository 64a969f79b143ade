using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace TR3CFManager.Properties
{
    /// <summary>
    /// リソースを参照するためのクラスです。
    /// </summary>
    internal class Resources
    {
        private static ResourceManager _resMgr;
        private static CultureInfo _resCulture;

        internal Resources()
        {
        }

        /// <summary>
        /// このクラスで使用するリソースマネージャを取得します。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (_resMgr == null)
                {
                    _resMgr = new ResourceManager("TR3CFManager.Properties.Resources", typeof(Resources).Assembly);
                }
                return _resMgr;
            }
        }

        /// <summary>
        /// リソース参照時のカルチャを取得または設定します。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get
            {
                return _resCulture;
            }
            set
            {
                _resCulture = value;
            }
        }
    }
}
