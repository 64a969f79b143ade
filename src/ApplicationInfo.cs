/*
 * Defines the option sets for this application's settings as numbered enums, and ApplicationInfo,
 * a plain holder that keeps one value of each alongside the timeout, log folder, RWID, block size,
 * ISO15693 option flags and UID. ApplicationInfo has no logic beyond its constructor, which fills
 * every field with a default. Its fields are public and unchecked, so any caller can change a
 * value to anything its type allows.
 */
using System;
using System.Windows.Forms;
using TR3SDNET2008Lib;

namespace TR3CFManager
{
    /// <summary>
    /// 初期表示を表す列挙定数です。
    /// </summary>
    public enum APL_ActivePage
    {
        /// <summary>受信データ一覧</summary>              
        Grid = 0,
        /// <summary>送受信ログ</summary>                
        Log = 1
    }

    /// <summary>
    /// リーダライタの種類を表す列挙定数です。
    /// </summary>
    public enum APL_RWType
    {
        /// <summary>固定リーダライタ</summary>     
        FixationOrModule = 0,
        /// <summary>携帯リーダライタ</summary>      
        TR3G001B = 1,
        /// <summary>携帯リーダライタ</summary>       
        TR3G003 = 2,
        /// <summary>
        /// CFRW is the only member here without a summary. Every member has an explicit number from
        /// 0 to 3, so a stored integer maps back to the member by value and not by position.
        /// </summary>
        CFRW = 3
    }

    /// <summary>
    /// データ書込みモードを表す列挙定数です。
    /// </summary>
    public enum APL_WriteMode
    {
        /// <summary>テキスト形式</summary>
        Text = 0,
        /// <summary>バイナリ形式</summary>         
        Binary = 1
    }

    /// <summary>
    /// ログ保存設定を表す列挙定数です。
    /// </summary>
    public enum APL_ActiveLog
    {
        /// <summary>しない</summary>          
        Disable = 0,
        /// <summary>する</summary>          
        Enable = 1
    }

    /// <summary>
    /// RWID埋め込みを表す列挙定数です。
    /// </summary>
    public enum APL_SendRWID
    {
        /// <summary>しない</summary>     
        Disable = 0,
        /// <summary>する</summary>      
        Enable = 1
    }

    /// <summary>
    /// 受信データの表示方法を表す列挙定数です。
    /// </summary>
    public enum APL_DispRespData
    {
        /// <summary>SJIS表示</summary>   
        SJIS = 0,
        /// <summary>HEX表示</summary>     
        HEX = 1
    }

    /// <summary>
    /// Inventory2応答の並びを表す列挙定数です。
    /// </summary>
    public enum APL_Inventory2RespSeq
    {
        /// <summary>RFタグ枚数、UID一覧</summary>        
        Count_UID = 0,
        /// <summary>UID一覧、RFタグ枚数(末尾)</summary>    
        UID_Count = 1
    }

    /// <summary>
    /// アプリケーション情報を格納するクラスです。
    /// </summary>
    public class ApplicationInfo
    {
        /// <summary>起動時のタブ表示</summary>
        public APL_ActivePage ActivePage;
        /// <summary>リーダライタの種類</summary>
        public APL_RWType RWType ;
        /// <summary>RF通信Cmdのタイムアウト時間</summary>
        public ushort CmdTimeout;
        /// <summary>データ書込みモード</summary>
        public APL_WriteMode WriteMode;
        /// <summary>ログの保存有無</summary>
        public APL_ActiveLog ActiveLog;
        /// <summary>ログの保存先ディレクトリ</summary>
        public string LogFolder;
        /// <summary>RWID埋め込み方式</summary>
        public APL_SendRWID SendRWID;
        /// <summary>RWID</summary>
        public byte RWID;                
        /// <summary>受信データの表示方法</summary>
        public APL_DispRespData DispRespData;
        /// <summary>Inventory2応答の並び</summary>
        public APL_Inventory2RespSeq Inventory2RespSeq;
        /// <summary>ブロックサイズ</summary>
        public TR3_BlockSize BlockSize;
        /// <summary>オプションフラグ</summary>
        public ISO15693Option OptionFlag;
        /// <summary>UID</summary>
        public string UID;


        /// <summary>
        /// ApplicationInfoクラスのコンストラクタ
        /// </summary>
        public ApplicationInfo()
        {
            // 初期値設定
            ActivePage        = APL_ActivePage.Log;
            // The defaults start on the Log tab and select FixationOrModule, the member numbered
            // 0.
            RWType            = APL_RWType.FixationOrModule;
            // CmdTimeout is a ushort, so it can only hold 0 to 65535; the default of 5000 fits in
            // that range.
            CmdTimeout        = 5000;
            WriteMode         = APL_WriteMode.Text;
            ActiveLog         = APL_ActiveLog.Disable;
            // The log folder defaults to the user's Personal folder. It is set even though
            // ActiveLog starts as Disable, so the path is ready if logging is turned on.
            LogFolder         = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            SendRWID          = APL_SendRWID.Disable;
            // RWID starts at 0 and is paired with SendRWID, which defaults to Disable.
            RWID              = 0x0;
            DispRespData      = APL_DispRespData.SJIS;
            Inventory2RespSeq = APL_Inventory2RespSeq.Count_UID;
            BlockSize         = TR3_BlockSize.PAGE;
            // Each ApplicationInfo creates its own ISO15693Option object, so two settings
            // instances do not share one option-flag object.
            OptionFlag        = new ISO15693Option();
            // UID starts as an empty string rather than null.
            UID               = "";
        }
    } // ApplicationInfoクラスはここまで
}
