// Stand-in for the AGV on its Bluetooth serial link (AGVの代役): FGV_controller が回線の先に見る AGV の代わりをする。
// 実機のファームウェアではない。小さな状態を持ち、200 ms ごとに状態フレームを送り、
// プログラムが書く "<XY>" コマンドを受けてその状態に反映する。
// 使い方: dotnet run --project stubs/AgvStandIn -- PORT
// コンソール入力: "e N" でエラーフラグ N (0-175)、"i N" でスレーブI/Oビット N を反転する。
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace AgvStandIn
{
    class Program
    {
        static readonly SerialPort serial = new SerialPort();
        static readonly AgvState agv = new AgvState();

        static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: AgvStandIn PORT");
                return;
            }
            // プログラムと同じ 57600 bps 8N1、RTS ハンドシェイク
            serial.PortName = args[0];
            serial.BaudRate = 57600;
            serial.DataBits = 8;
            serial.Parity = Parity.None;
            serial.StopBits = StopBits.One;
            serial.Handshake = Handshake.RequestToSend;
            serial.Open();
            Console.WriteLine(args[0] + " を開きました。");

            new Thread(Command_receive) { IsBackground = true }.Start();
            using (Timer timer_frame = new Timer(Frame_send, null, 0, 200))
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 2 && int.TryParse(words[1], out int number) && agv.Toggle(words[0], number))
                    {
                        Console.WriteLine(line.Trim() + " を反転しました。");
                    }
                    else if (words.Length > 0)
                    {
                        Console.WriteLine("e N (0-175) か i N (0-159) を入力してください。");
                    }
                }
                // 標準入力が閉じても送信は続ける
                Thread.Sleep(Timeout.Infinite);
            }
        }

        static void Frame_send(object state)
        {
            byte[] frame = agv.Frame();
            try
            {
                serial.Write(frame, 0, frame.Length);
            }
            catch (Exception ex)
            {
                Console.WriteLine("送信エラー: " + ex.Message);
            }
        }

        /// <summary>
        /// "&lt;" + 2文字 + "&gt;" を1コマンドとして読み、表示して状態に反映する。
        /// </summary>
        static void Command_receive()
        {
            StringBuilder command = null;
            while (true)
            {
                int data = serial.ReadByte();
                if (data == '<')
                {
                    command = new StringBuilder();
                }
                else if (data == '>' && command != null)
                {
                    Console.WriteLine("受信: <" + command + ">");
                    agv.Apply(command.ToString());
                    command = null;
                }
                else if (command != null)
                {
                    command.Append((char)data);
                }
            }
        }
    }

    /// <summary>
    /// 代役AGVの状態。フレームの配置は MainWindow.Bluetooth_recieved と Window2 が読む形に合わせる:
    /// 77 データバイト (0-76) の後に CR LF。
    /// </summary>
    class AgvState
    {
        const int ERROR_COUNT = 176;
        const int IO_COUNT = 20 * 8;

        readonly object lock_state = new object();
        readonly byte[] now_tag = { 1, 1, 1, 1 };
        readonly byte[] next_tag = { 1, 1, 1, 2 };
        int tag_x = 0;
        int tag_y = 0;
        int tag_angle10 = 0;
        int voltage10 = 245;
        int linear_velocity = 0;
        int angular_velocity = 0;
        bool Flag_auto = true;
        bool Flag_manual = false;
        bool Flag_permission = false;
        bool Flag_drive_power_ON = true;
        bool Flag_next_tag_stop_ON = false;
        char guide = 'G';            // G: ガイド, N: 非ガイド, H: セミガイド
        bool Flag_lift_up = false;
        bool Flag_lift_down = true;
        bool Flag_obs_disable = false;
        int speed = 0;               // 0: 高, 1: 低, 2: 中
        bool Flag_safetymode_on = false;
        bool Flag_charging = false;
        readonly byte[] bitdata_error = new byte[22];   // フレーム 35-56
        readonly byte[] data_slave = new byte[20];      // フレーム 57-76 (3バイトずつスレーブ1から)

        public byte[] Frame()
        {
            byte[] frame = new byte[79];
            lock (lock_state)
            {
                Array.Copy(now_tag, 0, frame, 0, 4);
                frame[4] = (byte)(sbyte)tag_x;
                frame[5] = (byte)(sbyte)tag_y;
                frame[6] = (byte)(tag_angle10 >> 8);
                frame[7] = (byte)tag_angle10;
                Array.Copy(next_tag, 0, frame, 8, 4);
                frame[12] = (byte)linear_velocity;
                frame[14] = (byte)angular_velocity;
                frame[29] = (byte)(voltage10 >> 8);
                frame[30] = (byte)voltage10;
                frame[31] = (byte)((Flag_next_tag_stop_ON ? 0x80 : 0) | (guide == 'H' ? 0x20 : 0) | (guide == 'N' ? 0x10 : 0)
                    | (guide == 'G' ? 0x08 : 0) | (Flag_drive_power_ON ? 0x04 : 0) | (Flag_manual ? 0x02 : 0) | (Flag_auto ? 0x01 : 0));
                frame[32] = (byte)((Flag_permission ? 0x80 : 0) | (Flag_lift_down ? 0x02 : 0) | (Flag_lift_up ? 0x01 : 0));
                frame[33] = (byte)((Flag_obs_disable ? 0x80 : 0) | (speed == 2 ? 0x20 : speed == 1 ? 0x10 : 0)
                    | (Flag_safetymode_on ? 0x08 : 0) | (Flag_charging ? 0x01 : 0));
                Array.Copy(bitdata_error, 0, frame, 35, 22);
                Array.Copy(data_slave, 0, frame, 57, 20);
            }
            frame[77] = 0x0D;
            frame[78] = 0x0A;
            return frame;
        }

        public void Apply(string command)
        {
            lock (lock_state)
            {
                switch (command)
                {
                    case "MM":
                        // 手動要求: 操作権がなければ与えて手動に、あれば返す
                        if (Flag_permission)
                        {
                            Flag_permission = false;
                        }
                        else
                        {
                            Flag_permission = true;
                            Flag_manual = true;
                            Flag_auto = false;
                        }
                        break;
                    case "AA": Flag_auto = true; Flag_manual = false; break;
                    case "GG": guide = 'G'; break;
                    case "NN": guide = 'N'; break;
                    case "HH": guide = 'H'; break;
                    case "UU": Flag_lift_up = true; Flag_lift_down = false; break;
                    case "DD": Flag_lift_up = false; Flag_lift_down = true; break;
                    case "FF": Move(1, 0); break;
                    case "BB": Move(-1, 0); break;
                    case "fl": Move(1, 1); break;
                    case "fr": Move(1, -1); break;
                    case "bl": Move(-1, 1); break;
                    case "br": Move(-1, -1); break;
                    case "Tr": Turn(-10); break;
                    case "Tl": Turn(10); break;
                    case "SS": linear_velocity = 0; angular_velocity = 0; break;
                    case "sh": speed = 0; break;
                    case "sl": speed = 1; break;
                    case "sm": speed = 2; break;
                    case "sf": Flag_obs_disable = true; break;
                    case "st": Flag_obs_disable = false; break;
                    case "mt": Flag_safetymode_on = true; break;
                    case "mf": Flag_safetymode_on = false; break;
                    case "pw": Flag_drive_power_ON = !Flag_drive_power_ON; break;
                    case "re": Flag_charging = true; break;
                    case "rt": Flag_charging = false; break;
                    case "PP": Flag_next_tag_stop_ON = !Flag_next_tag_stop_ON; break;
                    case "EE": Array.Clear(bitdata_error, 0, bitdata_error.Length); break;
                }
            }
        }

        // タグからのずれ x, y は符号付き1バイト
        void Move(int dx, int dy)
        {
            tag_x = Math.Clamp(tag_x + dx, -128, 127);
            tag_y = Math.Clamp(tag_y + dy, -128, 127);
            linear_velocity = new[] { 30, 10, 20 }[speed];   // 高, 低, 中
        }

        // 角度は0.1度単位、0-359.9度
        void Turn(int d_angle10)
        {
            tag_angle10 = (tag_angle10 + d_angle10 + 3600) % 3600;
            angular_velocity = 10;
        }

        /// <summary>
        /// "e N": エラーフラグ N はバイト 35+N/8 のビット N%8。"i N": スレーブI/Oビット N はバイト 57+N/8 のビット N%8。
        /// </summary>
        public bool Toggle(string kind, int number)
        {
            byte[] bytes = kind == "e" ? bitdata_error : kind == "i" ? data_slave : null;
            int count = kind == "e" ? ERROR_COUNT : IO_COUNT;
            if (bytes == null || number < 0 || number >= count)
            {
                return false;
            }
            lock (lock_state)
            {
                bytes[number / 8] ^= (byte)(1 << (number % 8));
            }
            return true;
        }
    }
}
