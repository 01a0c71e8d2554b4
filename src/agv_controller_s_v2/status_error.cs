/*
 * Holds process-wide static values in GlobalVar and, in AGV_error, a fixed table of 176 error
 * labels paired by index with 176 boolean flags. The AGV_error constructor fills the label table
 * once. Callers then set entries of er and call set_all_error_name, which walks both arrays in
 * step and joins the labels whose flag is true into string_error_all. The two arrays and the loop
 * bound all use the literal 176, so they must change together. Nothing in the class resets the
 * flags, so string_error_all reflects whatever er holds at the time of the call.
 */
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace agv_controller_s_v2
{
    /// <summary>
    /// Each static field here is a single copy shared by every caller in the process, with no
    /// locking, so a value written from one place is seen everywhere else.
    /// </summary>
    static public class GlobalVar
    {
        /// <summary>
        /// Both strings are null until something assigns them, because static reference fields
        /// default to null.
        /// </summary>
        static public string portname_global;
        static public string agvname_global;
        private static int _globalValue;
        /// <summary>
        /// Plain pass-through to _globalValue with no validation or change notification; it reads 0
        /// until first set.
        /// </summary>
        public static int GlobalValue
        {
            get { return _globalValue; }
            set { _globalValue = value; }
        }
    }


    class AGV_error
    {
        /// <summary>
        /// Rebuilt from scratch on each set_all_error_name call, and null until the first call.
        /// </summary>
        public string string_error_all;
        /// <summary>
        /// error_name[i] is the label for the condition whose flag is er[i]; the constructor fills
        /// every slot.
        /// </summary>
        public string[] error_name = new string[176];
        /// <summary>
        /// Parallel to error_name and read at the same index in set_all_error_name. All entries
        /// start false, and only a true entry makes its label appear in string_error_all.
        /// </summary>
        public bool[] er = new bool[176];

        /// <summary>
        /// Assigns the 176 labels in order, so a label's array index is simply its position in the
        /// list.
        /// </summary>
        public AGV_error()
        {
            // i advances once per assignment, so inserting or removing a line shifts every later
            // label away from its er index. The list has exactly 176 entries and leaves i at 176;
            // one extra assignment would throw IndexOutOfRangeException.
            int i = 0;
            error_name[i++] =           "非常停止";
            error_name[i++] ="前障害物センサ防護領域検知";
            error_name[i++] ="後障害物センサ防護領域検知";
            // Placeholder labels hold their slots so that the named entries after them keep their
            // fixed indices.
            error_name[i++] =       "reserve35-34";
            error_name[i++] =        "reserve35-5";
            error_name[i++] =        "reserve35-6";
            error_name[i++] =      "エッジセンサ作動";
            error_name[i++] =        "reserve35-8";
            error_name[i++] =       "地上非常停止";
            error_name[i++] =    "バーコード読み落とし";
            error_name[i++] =   "バーコード内部異常"; 
            error_name[i++] =  "バーコード解析不良"; 
            error_name[i++] =  "バーコードリーダー応答なし"; 
            error_name[i++] = "バーコードリーダーデータ異常"; 
            error_name[i++] = "停止位置ずれ発生"; 
            error_name[i++] = "バーコード上以外で起動"; 
            error_name[i++] = "指示異常"; 
            error_name[i++] = "停止バーコード読取不良"; 
            error_name[i++] = "準備バーコード読取異常"; 
            error_name[i++] = "ENC値オーバーカウント"; 
            error_name[i++] = "地上心音異常"; 
            error_name[i++] = "Ethernet通信異常"; 
            error_name[i++] = "旋回エラー"; 
            error_name[i++] = "補正タイムアップ"; 
            error_name[i++] = "磁気逸脱"; 
            error_name[i++] = "reserve38-2"; 
            error_name[i++] = "reserve38-3"; 
            error_name[i++] = "reserve38-4"; 
            error_name[i++] = "reserve38-5"; 
            error_name[i++] = "reserve38-6"; 
            error_name[i++] = "reserve38-7"; 
            error_name[i++] = "バッテリー異常"; 
            error_name[i++] = "前側移載不良"; 
            error_name[i++] = "後側移載不良"; 
            error_name[i++] = "reserve39-3"; 
            error_name[i++] = "reserve39-4"; 
            error_name[i++] = "reserve39-5"; 
            error_name[i++] = "reserve39-6"; 
            error_name[i++] = "reserve39-7"; 
            error_name[i++] = "reserve39-8"; 
            error_name[i++] = "reserve40-1"; 
            error_name[i++] = "reserve40-2"; 
            error_name[i++] = "reserve40-3"; 
            error_name[i++] = "reserve40-4"; 
            error_name[i++] = "reserve40-5"; 
            error_name[i++] = "reserve40-6"; 
            error_name[i++] = "reserve40-7"; 
            error_name[i++] = "reserve40-8"; 
            error_name[i++] = "キャスタ整列異常"; 
            error_name[i++] = "reserve41-2"; 
            error_name[i++] = "reserve41-3"; 
            error_name[i++] = "reserve41-4"; 
            error_name[i++] = "前リフトセンサ異常"; 
            error_name[i++] = "後リフトセンサ異常"; 
            error_name[i++] = "前リフト動作異常"; 
            error_name[i++] = "後リフト動作異常"; 
            error_name[i++] = "前ガイドピンセンサ異常"; 
            error_name[i++] = "後ガイドピンセンサ異常"; 
            error_name[i++] = "reserve42-3"; 
            error_name[i++] = "reserve42-4"; 
            error_name[i++] = "reserve42-5"; 
            error_name[i++] = "reserve42-6"; 
            error_name[i++] = "reserve42-7"; 
            error_name[i++] = "reserve42-8"; 
            // Each motor-driver block takes 16 slots: 11 named conditions, then 5 placeholders.
            // For example, driver 1 occupies indices 64 through 79 and driver 2 starts at 80.
            error_name[i++] = "モータドライバ1 PWM指令異常"; 
            error_name[i++] = "モータドライバ1 保存データ異常"; 
            error_name[i++] = "モータドライバ1 ハード異常"; 
            error_name[i++] = "モータドライバ1 システム異常"; 
            error_name[i++] = "モータドライバ1 低電圧異常"; 
            error_name[i++] = "モータドライバ1 過電圧異常"; 
            error_name[i++] = "モータドライバ1 過電流異常"; 
            error_name[i++] = "モータドライバ1 ホールセンサ異常"; 
            error_name[i++] = "モータドライバ1 過速度異常"; 
            error_name[i++] = "モータドライバ1 過負荷異常"; 
            error_name[i++] = "モータドライバ1 過熱異常"; 
            error_name[i++] = "reserve44-4"; 
            error_name[i++] = "reserve44-5"; 
            error_name[i++] = "reserve44-6"; 
            error_name[i++] = "reserve44-7"; 
            error_name[i++] = "reserve44-8"; 
            error_name[i++] = "モータドライバ2 PWM指令異常"; 
            error_name[i++] = "モータドライバ2 保存データ異常"; 
            error_name[i++] = "モータドライバ2 ハード異常"; 
            error_name[i++] = "モータドライバ2 システム異常"; 
            error_name[i++] = "モータドライバ2 低電圧異常"; 
            error_name[i++] = "モータドライバ2 過電圧異常"; 
            error_name[i++] = "モータドライバ2 過電流異常"; 
            error_name[i++] = "モータドライバ2 ホールセンサ異常"; 
            error_name[i++] = "モータドライバ2 過速度異常"; 
            error_name[i++] = "モータドライバ2 過負荷異常"; 
            error_name[i++] = "モータドライバ2 過熱異常"; 
            error_name[i++] = "reserve46-4"; 
            error_name[i++] = "reserve46-5"; 
            error_name[i++] = "reserve46-6"; 
            error_name[i++] = "reserve46-7"; 
            error_name[i++] = "reserve46-8"; 
            error_name[i++] = "モータドライバ3 PWM指令異常"; 
            error_name[i++] = "モータドライバ3 保存データ異常"; 
            error_name[i++] = "モータドライバ3 ハード異常"; 
            error_name[i++] = "モータドライバ3 システム異常"; 
            error_name[i++] = "モータドライバ3 低電圧異常"; 
            error_name[i++] = "モータドライバ3 過電圧異常"; 
            error_name[i++] = "モータドライバ3 過電流異常"; 
            error_name[i++] = "モータドライバ3 ホールセンサ異常"; 
            error_name[i++] = "モータドライバ3 過速度異常"; 
            error_name[i++] = "モータドライバ3 過負荷異常"; 
            error_name[i++] = "モータドライバ3 過熱異常"; 
            error_name[i++] = "reserve48-4"; 
            error_name[i++] = "reserve48-5"; 
            error_name[i++] = "reserve48-6"; 
            error_name[i++] = "reserve48-7"; 
            error_name[i++] = "reserve48-8"; 
            error_name[i++] = "モータドライバ4 PWM指令異常"; 
            error_name[i++] = "モータドライバ4 保存データ異常"; 
            error_name[i++] = "モータドライバ4 ハード異常"; 
            error_name[i++] = "モータドライバ4 システム異常"; 
            error_name[i++] = "モータドライバ4 低電圧異常"; 
            error_name[i++] = "モータドライバ4 過電圧異常"; 
            error_name[i++] = "モータドライバ4 過電流異常"; 
            error_name[i++] = "モータドライバ4 ホールセンサ異常"; 
            error_name[i++] = "モータドライバ4 過速度異常"; 
            error_name[i++] = "モータドライバ4 過負荷異常"; 
            error_name[i++] = "モータドライバ4 過熱異常"; 
            error_name[i++] = "reserve50-4"; 
            error_name[i++] = "reserve50-5"; 
            error_name[i++] = "reserve50-6"; 
            error_name[i++] = "reserve50-7"; 
            error_name[i++] = "reserve50-8"; 
            // Slave communication labels start at index 128, so SLAVE NO.10 sits at 137.
            error_name[i++] = "SLAVE NO.1 通信異常"; 
            error_name[i++] = "SLAVE NO.2 通信異常"; 
            error_name[i++] = "SLAVE NO.3 通信異常"; 
            error_name[i++] = "SLAVE NO.4 通信異常"; 
            error_name[i++] = "SLAVE NO.5 通信異常"; 
            error_name[i++] = "SLAVE NO.6 通信異常"; 
            error_name[i++] = "SLAVE NO.7 通信異常"; 
            error_name[i++] = "SLAVE NO.8 通信異常"; 
            error_name[i++] = "SLAVE NO.9 通信異常"; 
            error_name[i++] = "SLAVE NO.10 通信異常"; 
            error_name[i++] = "reserve52-3"; 
            error_name[i++] = "reserve52-4"; 
            error_name[i++] = "reserve52-5"; 
            error_name[i++] = "reserve52-6"; 
            error_name[i++] = "reserve52-7"; 
            error_name[i++] = "reserve52-8"; 
            error_name[i++] = "DRIVE NO.1 通信異常"; 
            error_name[i++] = "DRIVE NO.2 通信異常"; 
            error_name[i++] = "DRIVE NO.3 通信異常"; 
            error_name[i++] = "DRIVE NO.4 通信異常"; 
            error_name[i++] = "reserve53-5"; 
            error_name[i++] = "reserve53-6"; 
            error_name[i++] = "reserve53-7"; 
            error_name[i++] = "reserve53-8"; 
            error_name[i++] = "reserve54-1"; 
            error_name[i++] = "reserve54-2"; 
            error_name[i++] = "reserve54-3"; 
            error_name[i++] = "reserve54-4"; 
            error_name[i++] = "reserve54-5"; 
            error_name[i++] = "reserve54-6"; 
            error_name[i++] = "reserve54-7"; 
            error_name[i++] = "reserve54-8"; 
            error_name[i++] = "reserve55-1"; 
            // Index 161, the first label after the run of placeholders from 144 through 160.
            error_name[i++] = "電池残量極小"; 
            error_name[i++] = "長時間LRF作動"; 
            error_name[i++] = "St.以外での長時間停止"; 
            error_name[i++] = "バーコード読取チャタリング発生"; 
            error_name[i++] = "磁気読取チャタリング発生"; 
            error_name[i++] = "LRF検出チャタリング発生"; 
            error_name[i++] = "指示距離と実走行距離乖離大"; 
            error_name[i++] = "DRIVE NO.1 電流大"; 
            error_name[i++] = "DRIVE NO.2 電流大"; 
            error_name[i++] = "DRIVE NO.3 電流大"; 
            error_name[i++] = "DRIVE NO.4 電流大"; 
            error_name[i++] = "reserve56-5"; 
            error_name[i++] = "reserve56-6"; 
            error_name[i++] = "reserve56-7"; 
            // Last slot, index 175, which fills both arrays exactly.
            error_name[i++] = "reserve56-8"; 
        }


        /// <summary>
        /// Scans er from index 0 upward and appends the matching error_name label for each true
        /// flag, so labels appear in table order, not in the order the flags were set.
        /// </summary>
        public void set_all_error_name()
        {
            // Reset before the loop so that flags cleared since the last call drop out. The result
            // starts with a single null character rather than being empty, and that character
            // stays at the front of every result.
            string_error_all = "\0";
            // The bound matches both array lengths, so every flag is checked exactly once.
            for (int j = 0; j < 176; j++)
            {
                if (er[j])
                {
                    // Each label gets a trailing ", ", so the output ends with a separator. For
                    // example, if only er[0] and er[9] are true, the result is the starting
                    // character, then error_name[0], ", ", error_name[9], ", ". With no flags set,
                    // it is just the starting character.
                    string_error_all = string_error_all + error_name[j] + ", ";
                }
            }


        }



    }

}
