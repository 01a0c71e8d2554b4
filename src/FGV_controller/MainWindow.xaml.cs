/*
 * Runs a touch-screen panel that controls one vehicle at a time over a serial port. At load it
 * reads the vehicle list from AGVcom.txt, and choosing an entry opens that row's port and attaches
 * Bluetooth_recieved. Each status frame ends in CR LF and is decoded on the serial thread into
 * fields and bit flags. Their display and the enabling of the control buttons are queued to the UI
 * thread through the dispatcher. Buttons write four-character frames built as initletter, two
 * letters, endletter; hold-to-move buttons start a 200 ms timer that repeats the move frame until
 * a release writes <SS>. Touch presses need a second touch on Button_enable_sw, and touching1
 * keeps the mouse handlers from firing again after a touch.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using agv_controller_s_v2;
using Timer = System.Timers.Timer;

using System.Windows.Media.Animation;

namespace FGV_controller
{

    public partial class MainWindow : Window
    {
        /// <summary>
        /// Milliseconds the UI thread sleeps after writing the &lt;MM&gt; frame and before the port
        /// is closed or the page changes. The disconnect, reconnect, close and page-change paths
        /// all use it, and all of them block the window for this time.
        /// </summary>
        private const short MANUAL_CMD_WAIT_TIME = 500;
        /// <summary>
        /// Start and end characters wrapped around every outgoing two-letter command, so each write
        /// is exactly four characters, for example "&lt;FF&gt;" while a forward move repeats or
        /// "&lt;SS&gt;" on release.
        /// </summary>
        char initletter = '<';
        char endletter = '>';

        bool Flag_Bluetooth_connect_OK = false;

        /// <summary>
        /// Current-tag fields filled from frame bytes 0 to 5 in this order. tagnumber_x and
        /// tagnumber_y are turned into signed values between -128 and 127; the other four stay in 0
        /// to 255 and are shown as plain numbers.
        /// </summary>
        int tagnumber_dan;
        int tagnumber_ku;
        int tagnumber_ren;
        int tagnumber_ban;
        int tagnumber_x;
        int tagnumber_y;
        /// <summary>
        /// tagnumber_A is rebuilt from bytes 6 and 7 as tagnumber_A1 * 256 + tagnumber_A2, then
        /// divided by ten into float_A, so the shown value has one decimal.
        /// </summary>
        int tagnumber_A;
        int tagnumber_A1;
        int tagnumber_A2;
        /// <summary>
        /// Next-tag fields taken from frame bytes 8 to 11 and shown unchanged in the next-tag
        /// labels.
        /// </summary>
        int next_tagnumber_dan;
        int next_tagnumber_ku;
        int next_tagnumber_ren;
        int next_tagnumber_ban;
        /// <summary>
        /// Frame bytes 12 to 30 are stored in these fields in declaration order. Of them, voltage1
        /// and voltage2 are combined into voltage and shown; the others are kept as the raw byte
        /// values read.
        /// </summary>
        int linear_velocity_data;
        int bitdata13_reserve;
        int angular_velocity_data;
        int position_x_data1;
        int position_x_data2;
        int position_x;
        int position_y_data1;
        int position_y_data2;
        int position_y;
        int position_A_data1;
        int position_A_data2;
        int position_A;
        int JOB_ID_data1;
        int JOB_ID_data2;
        int JOB_ID;
        int ORDER_Type;
        int ORDER_content_1;
        int ORDER_content_2;
        int ORDER_content_3;
        int ORDER_content_4;
        int ORDER_content_5;
        /// <summary>
        /// The four status bytes sit at frame positions 31 to 34, matching their names. Each bit is
        /// tested with its own mask, and the tested bits set a flag and a lamp or a label.
        /// </summary>
        byte bitdata31;
        byte bitdata32;
        byte bitdata33;
        byte bitdata34;
        /// <summary>
        /// Built as voltage1 * 256 + voltage2, then shown divided by ten with one decimal.
        /// </summary>
        int voltage;
        int voltage1;
        int voltage2;
        float float_linear_velocity;
        float float_angular_velocity;
        float float_position_x;
        float float_position_y;
        float float_position_A;
        float float_voltage;
        float float_A;
        int tagnumber;
        int nexttagnumber;

        
        readonly string[] avairable_AGV_bluetooth_name = new string[255];
        bool[] Flag_avairable_AGV_bluetooth = new bool[6];
        /// <summary>
        /// Mirrors of status bits, rewritten on every frame that passes the length check. Flag_auto
        /// and Flag_manual decide which control buttons are enabled, and Flag_guide_ON with
        /// Flag_guide_OFF decide whether the diagonal buttons are shown.
        /// </summary>
        bool Flag_auto = false;
        bool Flag_manual = false;
        bool Flag_forceOP = false;
        bool Flag_drive_power_ON = false;
        bool Flag_guide_ON = false;
        bool Flag_guide_OFF = false;
        bool Flag_lift_up = false;
        bool Flag_lift_down = false;
        bool Flag_inside = false;
        bool Flag_outside = false;
        bool Flag_running_forward = false;
        bool Flag_running_back = false;
        bool Flag_running_left = false;
        bool Flag_running_right = false;
        bool Flag_running_ccw = false;
        bool Flag_running_cw = false;
        bool Flag_next_tag_stop_ON = false;
        bool Flag_dmtf = false;
        bool Flag_obs_enable = false;
        bool Flag_obs_disable = false;
        /// <summary>
        /// Speed level taken from bits 0x30 of bitdata33: 2, 1 or 0. When both bits are set, the
        /// value from the previous frame is kept.
        /// </summary>
        int speed = 0;
        bool Flag_op_on_server = false;
        bool Flag_safetymode_on = false;
        bool Flag_safetymode_off = false;
        bool Flag_semiguide_ON = false;
        bool State_guide_ON = false;
        bool State_semiguide_ON = false;
        bool State_guide_OFF = false;
        public static string portname_temp;

        /// <summary>
        /// Set when any of the 176 error bits in the last good frame is 1. It is reset to false at
        /// the start of each error pass.
        /// </summary>
        bool Flag_error = false;
        /// <summary>
        /// Copy of bit 0x80 of bitdata32. Most command handlers check it before writing. The
        /// disconnect, connect, reconnect, close and page-change paths send &lt;MM&gt; only while
        /// it is set.
        /// </summary>
        bool Flag_op_enable = false;

        /// <summary>
        /// The single port used for all traffic. Its settings are applied again each time a vehicle
        /// is connected or reconnected, and the port must be closed before PortName changes.
        /// </summary>
        readonly SerialPort serial = new SerialPort();
        /// <summary>
        /// Counters used by Grid_Loaded. i ends as the number of rows read from AGVcom.txt, and j
        /// walks those rows into the vehicle list. Bluetooth_recieved declares its own local i, so
        /// it does not touch this one.
        /// </summary>
        int i = 0;
        int j = 0;
        /// <summary>
        /// Up to seven rows read from AGVcom.txt. Column 0 is the name shown in the vehicle list
        /// and column 1 is the serial port name. Row 0 is the entry that SelectionChanged treats as
        /// having no connection.
        /// </summary>
        string[,] AGVnumber = new string[7, 3];
        string data;

        /// <summary>
        /// Repeat timers for the hold buttons. Grid_Loaded gives twelve of them a 200 ms interval
        /// and an Elapsed handler. Their handlers run on thread-pool threads, not on the UI thread,
        /// so they only call the port and never touch controls.
        /// </summary>
        readonly Timer timer_Button_forward = new Timer();
        readonly Timer timer_Button_back = new Timer();
        readonly Timer timer_Button_left = new Timer();
        readonly Timer timer_Button_right = new Timer();
        readonly Timer timer_Button_ccw = new Timer();
        readonly Timer timer_Button_cw = new Timer();
        readonly Timer timer_Button_liftup = new Timer();
        readonly Timer timer_Button_liftdown = new Timer();
        readonly Timer timer_Button_FumikaeAGV = new Timer();
        readonly Timer timer_Button_FumikaeYoko = new Timer();
        readonly Timer timer_Button_leftforward = new Timer();
        readonly Timer timer_Button_leftback = new Timer();
        readonly Timer timer_Button_rightforward = new Timer();
        readonly Timer timer_Button_rightback = new Timer();
        readonly Timer timer_Bluetooth_recieve = new Timer();
        readonly Timer timer_loop = new Timer();

        /// <summary>
        /// The 22 error bytes from frame positions 35 to 56. Each of their 176 bits becomes one
        /// flag in agv_error.er.
        /// </summary>
        readonly byte[] bitdata_error = new byte[22];
        public byte[] data_slave = new byte[21];

        /// <summary>
        /// Supplies the er flag array filled from bitdata_error and the error_name texts listed in
        /// ComboBox_error. Both are indexed from 0 to 175 by the error pass.
        /// </summary>
        AGV_error agv_error = new AGV_error();
        Window2 w2 = new Window2();

        int debug_timer = 0;

        readonly SolidColorBrush SolidColorBrush_Ellipse_auto = new SolidColorBrush();
        readonly DoubleAnimation doubleAnimation = new DoubleAnimation();

        /// <summary>
        /// Two brushes shared by every status ellipse. Their colours are set on each good frame,
        /// and the lamps are switched by assigning one brush or the other to Fill.
        /// </summary>
        readonly SolidColorBrush Ellipse_ON = new SolidColorBrush();
        readonly SolidColorBrush Ellipse_OFF = new SolidColorBrush();
        string string_now_tag_number;
        /// <summary>
        /// Set by every touch press and cleared by the move releases and by lifting the enable
        /// switch. The mouse-down and Click handlers check it, so the mouse events that follow a
        /// touch do not send the command a second time.
        /// </summary>
        bool touching1 = false;
        /// <summary>
        /// Index of the last vehicle entry the user confirmed, starting at 0. SelectionChanged
        /// compares against it so that restoring the old index after a cancel raises no new prompt.
        /// </summary>
        int agvnumber_bakup;

        public MainWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs on the port's receive thread each time data arrives. It reads single bytes until CR
        /// LF and checks the frame length, then decodes fixed byte positions into the fields. Every
        /// control change is queued with Dispatcher.BeginInvoke because controls may only be
        /// changed on the UI thread.
        /// </summary>
        private void Bluetooth_recieved(object sender, SerialDataReceivedEventArgs e)
        {
            // Room for 500 bytes. A stream with no CR LF inside that span indexes past the end and
            // lands in the catch below.
            int[] data_recv = new int[500];
            if (!serial.IsOpen)
            {

            }
            else
            {
                try
                {
                    int i = 0;

                    while (true)
                    {
                        // ReadByte blocks for at most the 5000 ms ReadTimeout set on connect. A
                        // silent link therefore throws after five seconds, and the catch shows the
                        // link message.
                        data_recv[i] = serial.ReadByte();
                        // A CR is stored, and the byte after it is read into the next slot. Only
                        // CR followed by LF ends the frame. A CR followed by anything else stays
                        // in the data along with that byte, and the scan goes on after it.
                        if (data_recv[i] == 13)
                        {
                            data_recv[++i] = serial.ReadByte();
                            if (data_recv[i] == 10)
                            {
                                // Bytes already queued behind this frame are dropped, so each
                                // event decodes the newest frame instead of working through a
                                // backlog. A following frame that has only partly arrived is
                                // dropped too, so the next read can start mid-frame and then fail
                                // the length check.
                                serial.DiscardInBuffer();
                                break;
                            }
                        }
                        i++;
                    }

                    // After the loop, i indexes the LF, so 78 means exactly 77 bytes came before
                    // CR LF. Any other length counts as a bad frame: the error list is hidden, the
                    // link message is shown, and i itself is written to the x label, for example
                    // 40 for a frame cut short.
                    if (i != 78)
                    {
                        ComboBox_error.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.ComboBox_error.Items.Clear();
                            this.ComboBox_error.Visibility = Visibility.Hidden;
                        }));
                        Label_error.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Label_error.Visibility = Visibility.Hidden;
                        }));
                        Label_error_bluetooth.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Label_error_bluetooth.Content = "！　AGVとの通信不良";
                            Label_error_bluetooth.Visibility = Visibility.Visible;
                        }));
                        Label_now_tag_xvalue.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Label_now_tag_xvalue.Content = i;
                        }));
                    }
                    else
                    {
                        // A frame of the right length hides the link message that an earlier bad
                        // frame or timeout may have shown.
                        Label_error_bluetooth.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Label_error_bluetooth.Visibility = Visibility.Hidden;
                        }));

                        //LED制御
                            Ellipse_ON.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // Both lamp brushes get their colours here on each good frame.
                                // Before the first good frame they keep their default colour.
                                Ellipse_ON.Color = Color.FromArgb(255, 255, 20, 147);
                                Ellipse_OFF.Color = Color.FromArgb(255, 255, 255, 255);
                            }));

                        // Decoding starts again at position 0 and walks the fixed layout up to
                        // position 56. Positions 57 to 76 of the 77 data bytes are not read.
                        i = 0;
                        tagnumber_dan = data_recv[i++];
                        tagnumber_ku = data_recv[i++];
                        tagnumber_ren = data_recv[i++];
                        tagnumber_ban = data_recv[i++];
                        tagnumber_x = data_recv[i++];
                        // Bytes above 127 are read as two's complement. For example, 200 becomes
                        // 200 - 256 = -56, 128 becomes -128, and 127 stays 127.
                        if (tagnumber_x > 127)
                        {
                            tagnumber_x -= 256;
                        }
                        tagnumber_y = data_recv[i++];
                        if (tagnumber_y > 127)
                        {
                            tagnumber_y -= 256;
                        }
                        tagnumber_A1 = data_recv[i++];
                        tagnumber_A2 = data_recv[i++];
                        // Next-tag bytes at positions 8 to 11, kept unsigned.
                        next_tagnumber_dan = data_recv[i++];
                        next_tagnumber_ku = data_recv[i++];
                        next_tagnumber_ren = data_recv[i++];
                        next_tagnumber_ban = data_recv[i++];
                        linear_velocity_data = data_recv[i++];
                        bitdata13_reserve = data_recv[i++];
                        angular_velocity_data = data_recv[i++];
                        position_x_data1 = data_recv[i++];
                        position_x_data2 = data_recv[i++];
                        position_y_data1 = data_recv[i++];
                        position_y_data2 = data_recv[i++];
                        position_A_data1 = data_recv[i++];
                        position_A_data2 = data_recv[i++];
                        JOB_ID_data1 = data_recv[i++];
                        JOB_ID_data2 = data_recv[i++];
                        ORDER_Type = data_recv[i++];
                        ORDER_content_1 = data_recv[i++];
                        ORDER_content_2 = data_recv[i++];
                        ORDER_content_3 = data_recv[i++];
                        ORDER_content_4 = data_recv[i++];
                        ORDER_content_5 = data_recv[i++];
                        voltage1 = data_recv[i++];
                        voltage2 = data_recv[i++];
                        // Positions 31 to 34; each status byte is named after its frame position.
                        bitdata31 = (byte)data_recv[i++];
                        bitdata32 = (byte)data_recv[i++];
                        bitdata33 = (byte)data_recv[i++];
                        bitdata34 = (byte)data_recv[i++];

                        // Positions 35 to 56. bitdata_error[n] holds frame byte 35 + n, and the
                        // error loop below relies on this offset.
                        bitdata_error[0] = (byte)data_recv[i++];
                        bitdata_error[1] = (byte)data_recv[i++];
                        bitdata_error[2] = (byte)data_recv[i++];
                        bitdata_error[3] = (byte)data_recv[i++];
                        bitdata_error[4] = (byte)data_recv[i++];
                        bitdata_error[5] = (byte)data_recv[i++];
                        bitdata_error[6] = (byte)data_recv[i++];
                        bitdata_error[7] = (byte)data_recv[i++];
                        bitdata_error[8] = (byte)data_recv[i++];
                        bitdata_error[9] = (byte)data_recv[i++];
                        bitdata_error[10] = (byte)data_recv[i++];
                        bitdata_error[11] = (byte)data_recv[i++];
                        bitdata_error[12] = (byte)data_recv[i++];
                        bitdata_error[13] = (byte)data_recv[i++];
                        bitdata_error[14] = (byte)data_recv[i++];
                        bitdata_error[15] = (byte)data_recv[i++];
                        bitdata_error[16] = (byte)data_recv[i++];
                        bitdata_error[17] = (byte)data_recv[i++];
                        bitdata_error[18] = (byte)data_recv[i++];
                        bitdata_error[19] = (byte)data_recv[i++];
                        bitdata_error[20] = (byte)data_recv[i++];
                        bitdata_error[21] = (byte)data_recv[i++];

                        // Each label gets its own queued update. The lambda reads the field when
                        // the UI thread runs it, not when it is queued, so it shows whatever the
                        // field holds at that moment.
                        Label_nowtag_dan.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Label_nowtag_dan.Content = tagnumber_dan.ToString();
                        }));
                        Label_nowtag_ku.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Label_nowtag_ku.Content = tagnumber_ku.ToString();
                        }));
                        Label_nowtag_ren.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Label_nowtag_ren.Content = tagnumber_ren.ToString();
                        }));
                        Label_nowtag_ban.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Label_nowtag_ban.Content = tagnumber_ban.ToString();
                        }));
                        //次の番ローラー番号を表示
                        Label_nexttag_dan.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Label_nexttag_dan.Content = next_tagnumber_dan.ToString();
                        }));
                        Label_nexttag_ku.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Label_nexttag_ku.Content = next_tagnumber_ku.ToString();
                        }));
                        Label_nexttag_ren.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Label_nexttag_ren.Content = next_tagnumber_ren.ToString();
                        }));
                        Label_nexttag_ban.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Label_nexttag_ban.Content = next_tagnumber_ban.ToString();
                        }));
                        //タグ座標表示
                        Label_now_tag_xvalue.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Label_now_tag_xvalue.Content = tagnumber_x.ToString();
                        }));
                        Label_now_tag_yvalue.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Label_now_tag_yvalue.Content = tagnumber_y.ToString();
                        }));

                        //float型に変換
                        tagnumber_A = tagnumber_A1*256+tagnumber_A2;
                        // Example: bytes 3 and 132 give 3 * 256 + 132 = 900, which is shown as
                        // "90.0".
                        float_A = tagnumber_A / 10.0f;
                        Label_now_tag_avalue1.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Label_now_tag_avalue1.Content = float_A.ToString("0.0");
                        }));

                        voltage = voltage1 * 256 + voltage2;
                        // Example: voltage bytes 0 and 245 give 245, which is shown as "24.5".
                        // Dividing by 10.0f keeps the tenth that an integer division would drop.
                        float_voltage = voltage/ 10.0f;
                        Label_voltage_value1.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Label_voltage_value1.Content = float_voltage.ToString("0.0");
                        }));

                        // From here on, each tested bit sets a flag and fills its ellipse with
                        // Ellipse_ON or Ellipse_OFF. The lamp therefore follows the bit of the
                        // latest good frame only.
                        if (0x80 == (bitdata31 & 0x80))
                        {
                            Flag_next_tag_stop_ON = true;
                            Ellipse_next_tag_stop.Dispatcher.BeginInvoke(new Action(() =>
                            {
                              this.Ellipse_next_tag_stop.Fill = Ellipse_ON;
                            }));
                        }
                        else
                        {
                            Flag_next_tag_stop_ON = false;
                            Ellipse_next_tag_stop.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_next_tag_stop.Fill = Ellipse_OFF;
                            }));
                        }

                        if (0x40 == (bitdata31 & 0x40))   // 0100　0000
                        {
                        }
                        else
                        {

                        }

                        if (0x20 == (bitdata31 & 0x20))   // 0010　0000
                        {
                            Flag_semiguide_ON = true;
                            Ellipse_semiguide.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_semiguide.Fill = Ellipse_ON;
                            }));
                        }
                        else
                        {
                            Flag_semiguide_ON = false;
                            Ellipse_semiguide.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_semiguide.Fill = Ellipse_OFF;
                            }));
                        }

                        if (0x10 == (bitdata31 & 0x10))   // 0001　0000
                        {
                            Flag_guide_OFF = true;
                            Ellipse_guide_OFF.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_guide_OFF.Fill = Ellipse_ON;
                            }));
                        }
                        else
                        {
                            Flag_guide_OFF = false;
                            Ellipse_guide_OFF.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_guide_OFF.Fill = Ellipse_OFF;
                            }));
                        }

                        if (0x08 == (bitdata31 & 0x08))   // 0000　1000
                        {
                            Flag_guide_ON = true;
                            Ellipse_guide_ON.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_guide_ON.Fill = Ellipse_ON;
                            }));
                        }
                        else
                        {
                            Flag_guide_ON = false;
                            Ellipse_guide_ON.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_guide_ON.Fill = Ellipse_OFF;
                            }));
                        }

                        if (0x04 == (bitdata31 & 0x04))   // 0000　0100
                        {
                            Flag_drive_power_ON = true;
                            Ellipse_drive_power_ON.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_drive_power_ON.Fill = Ellipse_ON;
                            }));
                        }
                        else
                        {
                            Flag_drive_power_ON = false;
                            Ellipse_drive_power_ON.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_drive_power_ON.Fill = Ellipse_OFF;
                            }));
                        }

                        // Bit 0x02 of bitdata31. The Flag_manual set here is read later in this
                        // same pass by the request label and the button gating, so this test must
                        // stay before both.
                        if (0x02 == (bitdata31 & 0x02))   // 0000　0010
                        {
                            Flag_manual = true;
                            Ellipse_manual.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_manual.Fill = Ellipse_ON;
                            }));
                        }
                        else
                        {
                            Flag_manual = false;
                            Ellipse_manual.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_manual.Fill = Ellipse_OFF;
                            }));
                        }

                        // Bit 0x01 of bitdata31. Together with Flag_manual, Flag_auto picks the
                        // button branch near the end of this pass.
                        if (0x01 == (bitdata31 & 0x01))   // 0000　0001
                        {
                            Flag_auto = true;
                            Ellipse_auto.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_auto.Fill = Ellipse_ON;
                            }));
                        }
                        else
                        {
                            Flag_auto = false;
                            Ellipse_manual.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_auto.Fill = Ellipse_OFF;
                            }));
                        }

                        // Bit 0x80 of bitdata32 sets Flag_op_enable. When it is set, the available
                        // label shows and the request label hides. When it is clear, the available
                        // label hides, and the request label shows only while manual mode is on.
                        if (0x80 == (bitdata32 & 0x80))
                        {

                            Flag_op_enable = true;
                            Label_available.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Label_available.Visibility = Visibility.Visible;
                            }));

                            Label_request.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Label_request.Visibility = Visibility.Hidden;
                            }));
                        }
                        else
                        {
                            Flag_op_enable = false;
                            Label_available.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Label_available.Visibility = Visibility.Hidden;
                            }));
                            Label_request.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Label_request.Visibility = Visibility.Hidden;
                            }));
                            // Both labels are hidden first and then the request label is shown
                            // again in manual mode. The queued calls run in the order they were
                            // queued, so the last one wins.
                            if (Flag_manual == true)
                            {
                                Label_request.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    this.Label_request.Visibility = Visibility.Visible;
                                }));
                            }
                        }

                        // Bit 0x40 shows or hides the server label. The update is queued through
                        // Label_available's dispatcher, which works because every control of this
                        // window shares one dispatcher.
                        if (0x40 == (bitdata32 & 0x40))
                        {//サーバーのOP中AGV
                            Flag_op_on_server = true;
                            Label_available.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Label_server_nowOP_AGV.Visibility = Visibility.Visible;
                            }));
                        }
                        else
                        {
                            Flag_op_on_server = false;
                            Label_available.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Label_server_nowOP_AGV.Visibility = Visibility.Hidden;
                            }));
                        }

                        if (0x20 == (bitdata32 & 0x20))   // 0010　0000
                        {

                        }
                        else
                        {

                        }
                        if (0x10 == (bitdata32 & 0x10))   // 0001　0000
                        {

                        }
                        else
                        {

                        }
                        if (0x08 == (bitdata32 & 0x08))   // 0000　1000
                        {

                        }
                        else
                        {

                        }
                        if (0x04 == (bitdata32 & 0x04))   // 0000　0100
                        {

                        }
                        else
                        {

                        }
                        // Bits 0x02 and 0x01 drive two separate lamps, so both can be lit or dark
                        // at the same time.
                        if (0x02 == (bitdata32 & 0x02))   // 0000　0010
                        {
                            Flag_lift_down = true;
                            Ellipse_liftdown.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_liftdown.Fill = Ellipse_ON;
                            }));
                        }
                        else
                        {
                            Flag_lift_down = false;
                            Ellipse_liftdown.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_liftdown.Fill = Ellipse_OFF;
                            }));
                        }
                        if (0x01 == (bitdata32 & 0x01))   // 0000　0001
                        {
                            Flag_lift_up = true;
                            Ellipse_liftup.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_liftup.Fill = Ellipse_ON;
                            }));
                        }
                        else
                        {
                            Flag_lift_up = false;
                            Ellipse_liftup.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_liftup.Fill = Ellipse_OFF;
                            }));
                        }
                        //障害物センサ
                        if (0x80 == (bitdata33 & 0x80))   // 1000　0000
                        {
                            // With bit 0x80 of bitdata33 set, the disable lamp lights; with it
                            // clear, the enable lamp lights. Exactly one of the two lamps is on,
                            // and the two flags always hold opposite values.
                            Flag_obs_disable = true;
                            Flag_obs_enable = false;
                            Ellipse_obs_enable.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_obs_enable.Fill = Ellipse_OFF;
                            }));
                            Ellipse_obs_disable.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_obs_disable.Fill = Ellipse_ON;
                            }));
                        }
                        else
                        {
                            Flag_obs_disable = false;
                            Flag_obs_enable = true;
                            Ellipse_obs_enable.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_obs_enable.Fill = Ellipse_ON;
                                
                            }));
                            Ellipse_obs_disable.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_obs_disable.Fill = Ellipse_OFF;
                            }));
                        }

                        if (0x40 == (bitdata33 & 0x40))   // 0100　0000
                        {

                        }
                        else
                        {

                        }
                        // The two speed bits are read together through mask 0x30. 0x20 gives speed
                        // 2 with both speed lamps lit, 0x10 gives 1 with only the middle lamp lit,
                        // and 0x00 gives 0 with only the low lamp lit. 0x30 turns both lamps off
                        // and leaves speed unchanged.
                        if (0x20 == (bitdata33 & 0x30)) //　0010　0000 
                        {//速度（中）
                            speed = 2;
                            Ellipse_speed_middle.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_speed_middle.Fill = Ellipse_ON;
                            }));
                            Ellipse_speed_low.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_speed_low.Fill = Ellipse_ON;
                            }));
                        }
                        else if (0x10 == (bitdata33 & 0x30))   // 0001　0000
                        {//速度（低）
                            speed = 1;
                            Ellipse_speed_middle.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_speed_middle.Fill = Ellipse_ON;
                            }));
                            Ellipse_speed_low.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_speed_low.Fill = Ellipse_OFF;
                            }));
                        }
                        else if ((bitdata33 & 0x30) == 0)   // 0000　0000
                        {//速度（高）
                            speed = 0;
                            Ellipse_speed_middle.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_speed_middle.Fill = Ellipse_OFF;
                            }));
                            Ellipse_speed_low.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_speed_low.Fill = Ellipse_ON;
                            }));
                        }
                        else
                        {

                            Ellipse_speed_middle.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_speed_middle.Fill = Ellipse_OFF;
                            }));
                            Ellipse_speed_low.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_speed_low.Fill = Ellipse_OFF;
                            }));

                        }
                        if (0x08 == (bitdata33 & 0x08))   // 0000　1000
                        {
                            // Bit 0x08 of bitdata33 sets the safety-mode pair. The two flags
                            // always differ, and the manual-mode gating below reads them to decide
                            // whether the sensor-disable button is enabled.
                            Flag_safetymode_on = true;
                            Flag_safetymode_off = false;
                            Ellipse_safetymode_on.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_safetymode_on.Fill = Ellipse_ON;
                            }));
                            Ellipse_safetymode_off.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_safetymode_off.Fill = Ellipse_OFF;
                            }));
                        }
                        else
                        {
                            Flag_safetymode_on = false;
                            Flag_safetymode_off = true;
                            Ellipse_safetymode_on.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_safetymode_on.Fill = Ellipse_OFF;
                            }));
                            Ellipse_safetymode_off.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Ellipse_safetymode_off.Fill = Ellipse_ON;
                            }));
                        }

                        if (0x04 == (bitdata33 & 0x04))   // 0000　0100
                        {

                        }
                        else
                        {

                        }
                        if (0x02 == (bitdata33 & 0x02))   // 0000　0010
                        {

                        }
                        else
                        {

                        }
                        if (0x01 == (bitdata33 & 0x01))   // 0000　0001
                        {//充電状態
                            // Bit 0x01 of bitdata33 shows or hides the charging label. Like the
                            // server label, it goes through Label_available's dispatcher.
                            Label_available.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Label_charging.Visibility = Visibility.Visible;
                            }));
                        }
                        else
                        {
                            Label_available.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Label_charging.Visibility = Visibility.Hidden;
                            }));
                        }

                        if (0x80 == (bitdata34 & 0x80))   // 1000　0000
                        {

                        }
                        else
                        {

                        }
                        if (0x40 == (bitdata34 & 0x40))   // 0100　0000
                        {

                        }
                        else
                        {

                        }
                        if (0x20 == (bitdata34 & 0x20))   // 0010　0000
                        {

                        }
                        else
                        {

                        }
                        if (0x10 == (bitdata34 & 0x10))   // 0001　0000
                        {

                        }
                        else
                        {

                        }
                        if (0x08 == (bitdata34 & 0x08))   // 0000　1000
                        {

                        }
                        else
                        {

                        }
                        if (0x04 == (bitdata34 & 0x04))   // 0000　0100
                        {

                        }
                        else
                        {

                        }
                        if (0x02 == (bitdata34 & 0x02))   // 0000　0010
                        {

                        }
                        else
                        {

                        }
                        if (0x01 == (bitdata34 & 0x01))   // 0000　0001
                        {

                        }
                        else
                        {

                        }


                        // Unpacks the 22 error bytes into 176 flags, least significant bit first,
                        // so flag index = byte number * 8 + bit number. For example,
                        // bitdata_error[1] = 0x04 sets er[10]. k runs over frame positions 35 to
                        // 56, and k - 35 is the byte number.
                        int tem_er1 = 0;
                        // Cleared before the scan, so it ends true only if some error bit of this
                        // frame is 1.
                        Flag_error = false;
                        for (int k = 35; k < 57; k++)
                        {
                            if (0x01 == (bitdata_error[k - 35] & 0x01))
                            {
                                agv_error.er[tem_er1++] = true;
                                Flag_error = true;
                            }
                            else
                            {
                                agv_error.er[tem_er1++] = false;
                            }
                            if (0x02 == (bitdata_error[k - 35] & 0x02))
                            {
                                agv_error.er[tem_er1++] = true;
                                Flag_error = true;
                            }
                            else
                            {
                                agv_error.er[tem_er1++] = false;
                            }
                            if (0x04 == (bitdata_error[k - 35] & 0x04))
                            {
                                agv_error.er[tem_er1++] = true;
                                Flag_error = true;
                            }
                            else
                            {
                                agv_error.er[tem_er1++] = false;
                            }
                            if (0x08 == (bitdata_error[k - 35] & 0x08))
                            {
                                agv_error.er[tem_er1++] = true;
                                Flag_error = true;
                            }
                            else
                            {
                                agv_error.er[tem_er1++] = false;
                            }
                            if (0x10 == (bitdata_error[k - 35] & 0x10))
                            {
                                agv_error.er[tem_er1++] = true;
                                Flag_error = true;
                            }
                            else
                            {
                                agv_error.er[tem_er1++] = false;
                            }
                            if (0x20 == (bitdata_error[k - 35] & 0x20))
                            {
                                agv_error.er[tem_er1++] = true;
                                Flag_error = true;
                            }
                            else
                            {
                                agv_error.er[tem_er1++] = false;
                            }
                            if (0x40 == (bitdata_error[k - 35] & 0x40))
                            {
                                agv_error.er[tem_er1++] = true;
                                Flag_error = true;
                            }
                            else
                            {
                                agv_error.er[tem_er1++] = false;
                            }
                            if (0x80 == (bitdata_error[k - 35] & 0x80))
                            {
                                agv_error.er[tem_er1++] = true;
                                Flag_error = true;
                            }
                            else
                            {
                                agv_error.er[tem_er1++] = false;
                            }
                        }
                        
                        //常にクリア
                        ComboBox_error.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Queued before either branch below, so the list is empty before it is
                            // refilled or hidden. Queued calls at the same priority run in order.
                            this.ComboBox_error.Items.Clear();
                        }));
                        //エラーがある場合のみ
                        if (Flag_error)
                        {
                            ComboBox_error.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // Adds error_name[n] for each set flag n, from 0 to 175 in order,
                                // so the list shows errors in bit order and not in the order they
                                // occurred.
                                for (int tem_er2 = 0; tem_er2 < 22 * 8; tem_er2++)
                                {
                                    if (agv_error.er[tem_er2])
                                    {
                                        this.ComboBox_error.Items.Add(agv_error.error_name[tem_er2]);
                                    }
                                }
                                ComboBox_error.Visibility = Visibility.Visible;
                            }));
                            Label_error.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // Shows the error label only when it is hidden and leaves it as it
                                // is when it is already visible.
                                if (this.Label_error.Visibility == Visibility.Hidden)
                                {
                                    this.Label_error.Visibility = Visibility.Visible;
                                }
                            }));
                        }
                        else
                        {
                            ComboBox_error.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.ComboBox_error.Items.Clear();
                                ComboBox_error.Visibility = Visibility.Hidden;
                            }));
                            Label_error.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Label_error.Visibility = Visibility.Hidden;
                            }));
                        }


                        // The buttons follow the mode bits of this frame. Manual on with auto off
                        // enables the manual controls; every other pair, including both set or
                        // both clear, takes the branch that disables them.
                        if (Flag_auto == false && Flag_manual == true)
                        {//マニュアル　OP　がONでオートでない時は手動操作の各ボタンをイネーブルにする。
                            Button_enable_sw.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_enable_sw.IsEnabled = true;
                            }));
                            Button_stop.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_stop.IsEnabled = true;
                                this.Button_stop.Visibility = Visibility.Visible;
                            }));
                            Button_forward.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_forward.IsEnabled = true;
                                this.Button_forward.Visibility = Visibility.Visible;
                            }));
                            Button_back.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_back.IsEnabled = true;
                                this.Button_back.Visibility = Visibility.Visible;
                            }));
                            Button_ccw.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_ccw.IsEnabled = true;
                                this.Button_ccw.Visibility = Visibility.Visible;
                            }));
                            Button_cw.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_cw.IsEnabled = true;
                                this.Button_cw.Visibility = Visibility.Visible;
                            }));
                            Button_stop.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_stop.IsEnabled = true;
                            }));
                            Button_drive.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_drive.IsEnabled = true;
                            }));
                            Button_errorclear.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_errorclear.IsEnabled = true;
                            }));
                            Button_orderclear.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_orderclear.IsEnabled = true;
                            }));
                            // The sensor-disable button is enabled only while safety mode is on.
                            // The sensor-enable button below is enabled in both cases.
                            if (Flag_safetymode_on == true && Flag_safetymode_off == false)
                            {//安全モードONの時はOFFボタンをイネーブル
                                Button_sensor_disable.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    this.Button_sensor_disable.IsEnabled = true;
                                }));
                            }
                            else
                            {//安全モードOFFの時はOFFボタンをディスイネーブル
                                Button_sensor_disable.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    this.Button_sensor_disable.IsEnabled = false;
                                }));
                            }
                            Button_sensor_enable.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_sensor_enable.IsEnabled = true;
                            }));

                            Button_guide.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_guide.IsEnabled = true;
                            }));
                            Button_nonguide.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_nonguide.IsEnabled = true;
                            }));
                            Button_semiguide.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_semiguide.IsEnabled = true;
                            }));
                            Button_charge_start.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_charge_start.IsEnabled = true;
                            }));
                            Button_charge_stop.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_charge_stop.IsEnabled = true;
                            }));
                            Button_safetymode_on.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_safetymode_on.IsEnabled = true;
                            }));
                            Button_safetymode_off.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_safetymode_off.IsEnabled = true;
                            }));
                            Button_lowspeed.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_lowspeed.IsEnabled = true;
                            }));
                            Button_midspeed.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_midspeed.IsEnabled = true;
                            }));

                            Button_liftup.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_liftup.IsEnabled = true;
                            }));
                            Button_liftdown.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_liftdown.IsEnabled = true;
                            }));
                            Button_tagstop.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_tagstop.IsEnabled = true;
                            }));

                            if (Flag_guide_OFF == true && Flag_guide_ON == false)
                            {
                                // The four diagonal buttons are shown only when guide-OFF is set
                                // and guide-ON is clear. With both bits set or both clear, they
                                // are hidden.
                                Button_leftforward.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    this.Button_leftforward.Visibility = Visibility.Visible;
                                }));
                                Button_leftback.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    this.Button_leftback.Visibility = Visibility.Visible;
                                }));
                                Button_rightback.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    this.Button_rightback.Visibility = Visibility.Visible;
                                }));
                                Button_rightforward.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    this.Button_rightforward.Visibility = Visibility.Visible;
                                }));
                            }
                            else
                            {
                                Button_leftforward.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    this.Button_leftforward.Visibility = Visibility.Hidden;
                                }));
                                Button_leftback.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    this.Button_leftback.Visibility = Visibility.Hidden;
                                }));
                                Button_rightback.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    this.Button_rightback.Visibility = Visibility.Hidden;
                                }));
                                Button_rightforward.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    this.Button_rightforward.Visibility = Visibility.Hidden;
                                }));
                            }
                        }
                        else
                        {//自動かOP　がoffならすべての手動操作ボタンをディスイネーブルにする。
                            // マニュアルモードのイネーブルボタンのイネーブルは残す

                            Button_enable_sw.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // The enable switch stays enabled in every mode, because every
                                // touch command checks AreAnyTouchesOver on it and its TouchUp
                                // stops the repeat timers.
                                this.Button_enable_sw.IsEnabled = true;
                            }));
                            Button_forward.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // Outside manual mode, the move buttons are hidden as well as
                                // disabled, so no new press can start a repeat timer.
                                this.Button_forward.IsEnabled = false;
                                this.Button_forward.Visibility = Visibility.Hidden;
                            }));
                            Button_back.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_back.IsEnabled = false;
                                this.Button_back.Visibility = Visibility.Hidden;
                            }));
                            Button_stop.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_stop.IsEnabled = false;
                                this.Button_stop.Visibility = Visibility.Hidden;
                            }));
                            Button_ccw.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_ccw.IsEnabled = false;
                                this.Button_ccw.Visibility = Visibility.Hidden;
                            }));
                            Button_cw.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_cw.IsEnabled = false;
                                this.Button_cw.Visibility = Visibility.Hidden;
                            }));
                            Button_stop.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_stop.IsEnabled = false;
                            }));
                            Button_drive.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_drive.IsEnabled = false;
                            }));
                            Button_errorclear.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_errorclear.IsEnabled = false;
                            }));
                            Button_orderclear.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_orderclear.IsEnabled = false;
                            }));
                            Button_sensor_disable.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_sensor_disable.IsEnabled = false;
                            }));
                            Button_sensor_enable.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_sensor_enable.IsEnabled = false;
                            }));
                            Button_guide.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_guide.IsEnabled = false;
                            }));
                            Button_nonguide.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_nonguide.IsEnabled = false;
                            }));
                            Button_semiguide.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_semiguide.IsEnabled = false;
                            }));
                            Button_charge_start.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_charge_start.IsEnabled = false;
                            }));
                            Button_charge_stop.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_charge_stop.IsEnabled = false;
                            }));
                            Button_safetymode_on.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_safetymode_on.IsEnabled = false;
                            }));
                            Button_safetymode_off.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_safetymode_off.IsEnabled = false;
                            }));
                            Button_lowspeed.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_lowspeed.IsEnabled = false;
                            }));
                            Button_midspeed.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_midspeed.IsEnabled = false;
                            }));
                            Button_liftup.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_liftup.IsEnabled = false;
                            }));
                            Button_liftdown.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_liftdown.IsEnabled = false;
                            }));
                            Button_tagstop.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_tagstop.IsEnabled = false;
                            }));
                            Button_leftforward.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_leftforward.Visibility = Visibility.Hidden;
                            }));
                            Button_leftback.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_leftback.Visibility = Visibility.Hidden;
                            }));
                            Button_rightback.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_rightback.Visibility = Visibility.Hidden;

                            }));
                            Button_rightforward.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Button_rightforward.Visibility = Visibility.Hidden;
                            }));
                        }
                    }
                }
                catch (Exception)
                {
                    // A read timeout or a frame too long for the buffer is a link fault. A port
                    // closed on purpose also ends the read here, and that is none.
                    if (serial.IsOpen)
                    {
                        Label_error_bluetooth.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Label_error_bluetooth.Content = "！　AGVとの通信不良";
                            Label_error_bluetooth.Visibility = Visibility.Visible;
                        }));
                    }
                }
            }
        }

        private delegate void ShowDataDelegate();

        /// <summary>
        /// Scales the fixed 800 x 1280 layout to the window through the mtrans matrix, each axis
        /// separately. A 400 x 640 window gives 0.5 on both axes, while a 1000 x 1280 window
        /// stretches x by 1.25 and leaves y at 1.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Matrix mr = new Matrix();
            mr.Scale(this.Width / 800.0, this.Height / 1280.0);
            mtrans.Matrix = mr;
        }

        /// <summary>
        /// Runs when the grid loads. It fills the vehicle list from AGVcom.txt, wires the twelve
        /// repeat timers, hides the status and error labels, scales the layout and removes the
        /// window frame. SelectionChanged and the reconnect path rely on the rows read here.
        /// </summary>
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            // The relative file name is resolved against the process's current directory. A
            // missing file makes this handler throw before any timer is wired.
            using (var sr = new StreamReader("AGVcom.txt"))
            {
                while (!sr.EndOfStream)
                {
                    var line = sr.ReadLine();
                    // Each line needs at least three comma-separated fields, or values[2] throws.
                    // AGVnumber has room for seven rows, so an eighth line indexes past its end.
                    var values = line.Split(',');

                    AGVnumber[i, 0] = values[0];//AGV1
                    AGVnumber[i, 1] = values[1];//COM10
                    AGVnumber[i, 2] = values[2];

                    i++;

                }
            }
            // 選択肢追加
            ComboBox_AGVnumber.Items.Clear();
            // Adds the names of rows 0 to i - 1 in file order, so list index n matches AGVnumber
            // row n. SelectionChanged depends on that match.
            while (true)
            {
                if (j == i)
                {
                    break;
                }
                ComboBox_AGVnumber.Items.Add(AGVnumber[j, 0]);
                j++;
            }
            // indexを0に設定
            if (ComboBox_AGVnumber.Items.Count > 0)
            {
                // Selecting index 0 raises SelectionChanged. agvnumber_bakup is also 0 at that
                // point, so no prompt appears and no port is opened.
                ComboBox_AGVnumber.SelectedIndex = 0;
            }

            //設定
            timer_Button_forward.Elapsed += new ElapsedEventHandler(Button_forward_Touching);
            // While its timer is enabled, each Elapsed handler writes its move frame every 200 ms.
            // AutoReset keeps its default of true, so the writes repeat until a release or stop
            // handler sets Enabled to false.
            timer_Button_forward.Interval = 200;
            timer_Button_back.Elapsed += new ElapsedEventHandler(Button_back_Touching);
            timer_Button_back.Interval = 200;
            timer_Button_cw.Elapsed += new ElapsedEventHandler(Button_cw_Touching);
            timer_Button_cw.Interval = 200;
            timer_Button_ccw.Elapsed += new ElapsedEventHandler(Button_ccw_Touching);
            timer_Button_ccw.Interval = 200;
            timer_Button_leftforward.Elapsed += new ElapsedEventHandler(this.Button_leftforward_Touching);
            timer_Button_leftforward.Interval = 200;
            timer_Button_leftback.Elapsed += new ElapsedEventHandler(this.Button_leftback_Touching);
            timer_Button_leftback.Interval = 200;
            timer_Button_rightforward.Elapsed += new ElapsedEventHandler(this.Button_rightforward_Touching);
            timer_Button_rightforward.Interval = 200;
            timer_Button_rightback.Elapsed += new ElapsedEventHandler(this.Button_rightback_Touching);
            timer_Button_rightback.Interval = 200;
            timer_Button_liftup.Elapsed += new ElapsedEventHandler(this.Button_liftup_Touching);
            timer_Button_liftup.Interval = 200;
            timer_Button_liftdown.Elapsed += new ElapsedEventHandler(this.Button_liftdown_Touching);
            timer_Button_liftdown.Interval = 200;
            timer_Button_FumikaeAGV.Elapsed += new ElapsedEventHandler(this.Button_FumikaeAGV_Touching);
            timer_Button_FumikaeAGV.Interval = 200;
            timer_Button_FumikaeYoko.Elapsed += new ElapsedEventHandler(this.Button_FumikaeYoko_Touching);
            timer_Button_FumikaeYoko.Interval = 200;

            Button_enable_sw.BorderThickness = new Thickness(2, 2, 2, 2);
            Label_error.Visibility = Visibility.Hidden;
            Label_error_bluetooth.Visibility = Visibility.Hidden;
            ComboBox_error.Visibility = Visibility.Hidden;

            // ウィンドウの倍率を変更
            Matrix mr = new Matrix();
            // The window size is already in device-independent units, like the 800x1280
            // layout, so the DPI factor does not enter the scale.
            mr.Scale(this.Width / 800.0, this.Height / 1280.0);
            mtrans.Matrix = mr;

            //フルスクリーン表示に変更
            this.WindowStyle = WindowStyle.None;

            //AGVの状態表示を非表示にする
            Label_request.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Label_request.Visibility = Visibility.Hidden;
            }));
            Label_available.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Label_available.Visibility = Visibility.Hidden;
            }));
            Label_server_nowOP_AGV.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Label_server_nowOP_AGV.Visibility = Visibility.Hidden;
            }));
            Label_charging.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Label_charging.Visibility = Visibility.Hidden;
            }));
        }

        /// <summary>
        /// Index 0 means disconnect and any other index means connect to that row. Both paths ask
        /// for confirmation first, and No puts the previous index back without touching the port.
        /// </summary>
        private void ComboBox_AGVnumber_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (ComboBox_AGVnumber.SelectedIndex == 0)
            {
                // This check also absorbs the event raised when a cancel restores the old index:
                // SelectedIndex then equals agvnumber_bakup and nothing happens.
                if (ComboBox_AGVnumber.SelectedIndex != agvnumber_bakup)
                {
                    //disconnected
                    MessageBoxResult result = System.Windows.MessageBox.Show("AGVとの接続を切断しますか？", "メッセージボックス", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    //result="Yes"or"No"
                    if (result == System.Windows.MessageBoxResult.No)
                    {
                        //cancel
                        ComboBox_AGVnumber.SelectedIndex = agvnumber_bakup;
                        // Setting SelectedIndex above raises this handler again before the return.
                        // That nested call stops at the agvnumber_bakup check.
                        return;
                    }
                    else
                    {
                        //OP Disable
                        if (serial.IsOpen)
                        {
                            // While the vehicle reports op enabled, <MM> is written and the UI
                            // thread sleeps for MANUAL_CMD_WAIT_TIME before the port closes.
                            if (Flag_op_enable)
                            {
                                ManualCmdSend();
                                this.Label_available.Visibility = Visibility.Hidden;
                                Thread.Sleep(MANUAL_CMD_WAIT_TIME);
                            }
                        }

                        timer_Bluetooth_recieve.Close();
                        serial.Close();
                        // The link and error displays are cleared here, because no further frame
                        // will arrive to refresh or hide them.
                        this.Label_error_bluetooth.Visibility = Visibility.Hidden;
                        this.Label_error.Visibility = Visibility.Hidden;
                        this.ComboBox_error.Items.Clear();
                        this.ComboBox_error.Visibility = Visibility.Hidden;

                        // Recorded only after a confirmed disconnect, so a cancelled one leaves
                        // the old index as the reference.
                        agvnumber_bakup = ComboBox_AGVnumber.SelectedIndex;

                    }
                }
            }
            else
            {
                // Another vehicle was picked. The user confirms by name, any open port is closed
                // (with <MM> and the wait first while op is enabled), and then the row's settings
                // are applied and the port is opened.
                if (ComboBox_AGVnumber.SelectedIndex != agvnumber_bakup)
                {
                    //connect確認
                    MessageBoxResult result = System.Windows.MessageBox.Show(AGVnumber[ComboBox_AGVnumber.SelectedIndex, 0] + "と接続しますか？", "メッセージボックス", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    //result="Yes"or"No"
                    if (result == System.Windows.MessageBoxResult.No)
                    {
                        //cancel
                        ComboBox_AGVnumber.SelectedIndex = agvnumber_bakup;
                        return;
                    }

                    if (serial.IsOpen)
                    {
                        if (Flag_op_enable)
                        {
                            ManualCmdSend();
                            Thread.Sleep(MANUAL_CMD_WAIT_TIME);
                        }
                        timer_Bluetooth_recieve.Close();
                        serial.Close();
                    }
                    // Column 1 of the chosen row is the port name. The same port name and the
                    // row's display name are also stored in GlobalVar.
                    serial.PortName = AGVnumber[ComboBox_AGVnumber.SelectedIndex, 1];
                    GlobalVar.portname_global = AGVnumber[ComboBox_AGVnumber.SelectedIndex, 1];
                    GlobalVar.agvname_global = AGVnumber[ComboBox_AGVnumber.SelectedIndex, 0];
                    // The link runs at 57600 baud, no parity and one stop bit, with the
                    // RequestToSend handshake. UTF8 turns each command string into bytes one
                    // character at a time for the ASCII letters used here. ReadTimeout bounds
                    // every ReadByte in the receive handler.
                    serial.BaudRate = 57600;
                    serial.Parity = System.IO.Ports.Parity.None;
                    serial.StopBits = System.IO.Ports.StopBits.One;
                    serial.Handshake = System.IO.Ports.Handshake.RequestToSend;
                    serial.Encoding = Encoding.UTF8;
                    serial.NewLine = "\n";
                    serial.ReadTimeout = 5000;
                    serial.WriteTimeout = 5000;
                    Label_error_bluetooth.Visibility = Visibility.Hidden;
                    try
                    {
                        // The handler from an earlier connection is removed first, so it is
                        // attached only once however often a vehicle is chosen.
                        serial.DataReceived -= new System.IO.Ports.SerialDataReceivedEventHandler(Bluetooth_recieved);
                        serial.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(Bluetooth_recieved);
                        serial.Open();
                    }
                    catch
                    {
                        // Open failed. The error list and label are hidden and the connect-error
                        // text is shown on the link label.
                        Label_error.Visibility = Visibility.Hidden;
                        ComboBox_error.Items.Clear();
                        ComboBox_error.Visibility = Visibility.Hidden;
                        Label_error_bluetooth.Content = "！　接続エラー";
                        Label_error_bluetooth.Visibility = Visibility.Visible;
                    }
                    // Set even when Open failed, so picking the same entry again brings no prompt;
                    // Bluetooth_reconnect is the path that tries that row again.
                    agvnumber_bakup = ComboBox_AGVnumber.SelectedIndex;

                }

            }
        }

        //foward
        private void Button_forward_TouchUp(object sender, TouchEventArgs e)
        {
            Button_forward_Release();
        }

        private void Button_forward_TouchLeave(object sender, TouchEventArgs e)
        {
            Button_forward_Release();
        }

        /// <summary>
        /// Shared by TouchUp and TouchLeave, so sliding a finger off the button ends the move just
        /// as lifting it does. The timer is disabled before &lt;SS&gt; is written. touching1 is
        /// cleared only while the port is open.
        /// </summary>
        private void Button_forward_Release()
        {
            timer_Button_forward.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
            {
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
                touching1 = false;
            };
        }

        private void Button_forward_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Mouse release stops the repeat and writes <SS> whether or not touching1 is set. It
            // does not clear touching1.
            timer_Button_forward.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
        }

        /// <summary>
        /// A mouse press starts the repeat only when no touch is in progress and op is enabled.
        /// Unlike a touch press, it needs no touch on the enable switch.
        /// </summary>
        private void Button_forward_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!touching1)
            {
                if (Flag_op_enable)
                {
                    timer_Button_forward.Enabled = true;
                }
            };
        }

        private void Button_forward_TouchDown(object sender, TouchEventArgs e)
        {
            // touching1 is set before the checks, so the mouse events that follow this touch are
            // ignored even when the enable switch is not touched and nothing starts.
            touching1 = true;
            // The enable switch must be touched at the same time as this button, so a single
            // finger on a move button does nothing.
            if (Button_enable_sw.AreAnyTouchesOver)
            {
                if (Flag_op_enable)
                {
                    timer_Button_forward.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Elapsed handler on a thread-pool thread. It writes &lt;FF&gt; every 200 ms while
        /// timer_Button_forward is enabled and writes nothing once the port is closed.
        /// </summary>
        private void Button_forward_Touching(object sender, EventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "FF" + endletter.ToString());
        }

        //Back
        private void Button_back_TouchDown(object sender, TouchEventArgs e)
        {
            // Backward move uses the same press logic as forward, with timer_Button_back and the
            // <BB> frame.
            touching1 = true;
            if (Button_enable_sw.AreAnyTouchesOver)
            {
                if (Flag_op_enable)
                {
                    timer_Button_back.Enabled = true;
                }
            }
        }

        private void Button_back_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!touching1)
            {
                if (Flag_op_enable)
                {
                    timer_Button_back.Enabled = true;
                }
            };
        }

        private void Button_back_TouchUp(object sender, TouchEventArgs e)
        {
            Button_back_Release();
        }

        private void Button_back_TouchLeave(object sender, TouchEventArgs e)
        {
            Button_back_Release();
        }

        private void Button_back_Release()
        {
            // Shared by TouchUp and TouchLeave. The back timer is stopped before <SS> is written,
            // so no <BB> is started after the <SS>.
            timer_Button_back.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
            {
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
                touching1 = false;
            };
        }

        private void Button_back_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Mouse release for the back button writes <SS> without looking at touching1.
            timer_Button_back.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
        }

        /// <summary>
        /// Repeats &lt;BB&gt; every 200 ms while timer_Button_back is enabled.
        /// </summary>
        private void Button_back_Touching(object sender, EventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "BB" + endletter.ToString());
        }


        //left_forward
        private void Button_leftforward_TouchUp(object sender, TouchEventArgs e)
        {
            Button_leftforward_Release();
        }

        private void Button_leftforward_TouchLeave(object sender, TouchEventArgs e)
        {
            Button_leftforward_Release();
        }

        private void Button_leftforward_Release()
        {
            // Releasing the left-forward button stops its timer and writes <SS>. It also clears
            // touching1, but only while the port is open.
            timer_Button_leftforward.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
            {
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
                touching1 = false;
            };
        }

        private void Button_leftforward_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            timer_Button_leftforward.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
        }

        private void Button_leftforward_TouchDown(object sender, TouchEventArgs e)
        {
            // This diagonal button is visible only while the last frame had guide-OFF set and
            // guide-ON clear. The press itself still needs the enable switch and Flag_op_enable.
            touching1 = true;
            if (Button_enable_sw.AreAnyTouchesOver)
            {
                if (Flag_op_enable)
                {
                    timer_Button_leftforward.Enabled = true;
                }
            }
        }

        private void Button_leftforward_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!touching1)
            {
                if (Flag_op_enable)
                {
                    timer_Button_leftforward.Enabled = true;
                }
            };
        }

        /// <summary>
        /// Repeats &lt;fl&gt; every 200 ms while timer_Button_leftforward runs.
        /// </summary>
        private void Button_leftforward_Touching(object sender, EventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "fl" + endletter.ToString());
        }

        //right_forward
        private void Button_rightforward_TouchUp(object sender, TouchEventArgs e)
        {
            Button_rightforward_Release();
        }

        private void Button_rightforward_TouchLeave(object sender, TouchEventArgs e)
        {
            Button_rightforward_Release();
        }

        private void Button_rightforward_Release()
        {
            // Stops timer_Button_rightforward, then writes <SS> and clears touching1 if the port
            // is open.
            timer_Button_rightforward.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
            {
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
                touching1 = false;
            };
        }

        private void Button_rightforward_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            timer_Button_rightforward.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
        }

        private void Button_rightforward_TouchDown(object sender, TouchEventArgs e)
        {
            // Same touch gating as the other hold buttons, applied to timer_Button_rightforward.
            touching1 = true;
            if (Button_enable_sw.AreAnyTouchesOver)
            {
                if (Flag_op_enable)
                {
                    timer_Button_rightforward.Enabled = true;
                }
            }
        }

        private void Button_rightforward_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!touching1)
            {
                if (Flag_op_enable)
                {
                    timer_Button_rightforward.Enabled = true;
                }
            };
        }

        /// <summary>
        /// Repeats &lt;fr&gt; every 200 ms while the right-forward timer is enabled.
        /// </summary>
        private void Button_rightforward_Touching(object sender, EventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "fr" + endletter.ToString());
        }

        //left_back
        private void Button_leftback_TouchDown(object sender, TouchEventArgs e)
        {
            // The left-back press starts timer_Button_leftback only with the enable switch touched
            // and op enabled. touching1 is set in any case.
            touching1 = true;
            if (Button_enable_sw.AreAnyTouchesOver)
            {
                if (Flag_op_enable)
                {
                    timer_Button_leftback.Enabled = true;
                }
            }
        }

        private void Button_leftback_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!touching1)
            {
                if (Flag_op_enable)
                {
                    timer_Button_leftback.Enabled = true;
                }
            };
        }

        private void Button_leftback_TouchUp(object sender, TouchEventArgs e)
        {
            Button_leftback_Release();
        }

        private void Button_leftback_TouchLeave(object sender, TouchEventArgs e)
        {
            Button_leftback_Release();
        }

        private void Button_leftback_Release()
        {
            // Stops the left-back repeat and writes <SS>.
            timer_Button_leftback.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
            {
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
                touching1 = false;
            };
        }

        private void Button_leftback_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            timer_Button_leftback.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
        }

        /// <summary>
        /// Repeats &lt;bl&gt; every 200 ms while held.
        /// </summary>
        private void Button_leftback_Touching(object sender, EventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "bl" + endletter.ToString());
        }

        //right_back
        private void Button_rightback_TouchDown(object sender, TouchEventArgs e)
        {
            // The right-back press follows the same rules as the other diagonals.
            touching1 = true;
            if (Button_enable_sw.AreAnyTouchesOver)
            {
                if (Flag_op_enable)
                {
                    timer_Button_rightback.Enabled = true;
                }
            }
        }

        private void Button_rightback_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!touching1)
            {
                if (Flag_op_enable)
                {
                    timer_Button_rightback.Enabled = true;
                }
            };
        }

        private void Button_rightback_TouchUp(object sender, TouchEventArgs e)
        {
            Button_rightback_Release();
        }

        private void Button_rightback_TouchLeave(object sender, TouchEventArgs e)
        {
            Button_rightback_Release();
        }

        private void Button_rightback_Release()
        {
            // Stops the right-back repeat and writes <SS>. touching1 stays set if the port is
            // closed.
            timer_Button_rightback.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
            {
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
                touching1 = false;
            };
        }

        private void Button_rightback_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            timer_Button_rightback.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
        }

        /// <summary>
        /// Repeats &lt;br&gt; every 200 ms while held.
        /// </summary>
        private void Button_rightback_Touching(object sender, EventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "br" + endletter.ToString());
        }

        //CW
        private void Button_cw_TouchUp(object sender, TouchEventArgs e)
        {
            Button_cw_Release();
        }

        private void Button_cw_TouchLeave(object sender, TouchEventArgs e)
        {
            Button_cw_Release();
        }

        private void Button_cw_Release()
        {
            // Stops the clockwise repeat and then writes <SS>.
            timer_Button_cw.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
            {
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
                touching1 = false;
            };
        }

        private void Button_cw_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            timer_Button_cw.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
        }

        private void Button_cw_TouchDown(object sender, TouchEventArgs e)
        {
            // The clockwise turn starts timer_Button_cw under the usual gating: enable switch
            // touched and op enabled.
            touching1 = true;
            if (Button_enable_sw.AreAnyTouchesOver)
            {
                if (Flag_op_enable)
                {
                    timer_Button_cw.Enabled = true;
                }
            }
        }

        private void Button_cw_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!touching1)
            {
                if (Flag_op_enable)
                {
                    timer_Button_cw.Enabled = true;
                }
            };
        }

        /// <summary>
        /// Repeats &lt;Tr&gt; every 200 ms while the cw timer runs.
        /// </summary>
        private void Button_cw_Touching(object sender, EventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "Tr" + endletter.ToString());
        }

        //CCW
        private void Button_ccw_TouchUp(object sender, TouchEventArgs e)
        {
            Button_ccw_Release();
        }

        private void Button_ccw_TouchLeave(object sender, TouchEventArgs e)
        {
            Button_ccw_Release();
        }

        private void Button_ccw_Release()
        {
            // Stops the counter-clockwise repeat and writes <SS>.
            timer_Button_ccw.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
            {
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
                touching1 = false;
            };
        }

        private void Button_ccw_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            timer_Button_ccw.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
        }

        private void Button_ccw_TouchDown(object sender, TouchEventArgs e)
        {
            // The counter-clockwise turn starts timer_Button_ccw under the same gating as the
            // clockwise turn.
            touching1 = true;
            if (Button_enable_sw.AreAnyTouchesOver)
            {
                if (Flag_op_enable)
                {
                    timer_Button_ccw.Enabled = true;
                }
            }
        }

        private void Button_ccw_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!touching1)
            {
                if (Flag_op_enable)
                {
                    timer_Button_ccw.Enabled = true;
                }
            };
        }

        /// <summary>
        /// Repeats &lt;Tl&gt; every 200 ms while the ccw timer runs.
        /// </summary>
        private void Button_ccw_Touching(object sender, EventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "Tl" + endletter.ToString());
        }

        //Liftup
        private void Button_liftup_TouchUp(object sender, TouchEventArgs e)
        {
            Button_liftup_Release();
        }

        private void Button_liftup_TouchLeave(object sender, TouchEventArgs e)
        {
            Button_liftup_Release();
        }

        private void Button_liftup_Release()
        {
            // The lift releases use the same <SS> frame as the moves. Lifting a finger therefore
            // writes <SS> for the lift as well.
            timer_Button_liftup.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
            {
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
                touching1 = false;
            };
        }

        private void Button_liftup_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            timer_Button_liftup.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
        }

        private void Button_liftup_TouchDown(object sender, TouchEventArgs e)
        {
            // Lift up is a hold button too. It repeats only while held with the enable switch
            // touched.
            touching1 = true;
            if (Button_enable_sw.AreAnyTouchesOver)
            {
                if (Flag_op_enable)
                {
                    timer_Button_liftup.Enabled = true;
                }
            }
        }

        private void Button_liftup_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!touching1)
            {
                if (Flag_op_enable)
                {
                    timer_Button_liftup.Enabled = true;
                }
            };
        }

        /// <summary>
        /// Repeats &lt;UU&gt; every 200 ms while timer_Button_liftup is enabled.
        /// </summary>
        private void Button_liftup_Touching(object sender, EventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "UU" + endletter.ToString());
        }

        //Liftdown
        private void Button_liftdown_TouchDown(object sender, TouchEventArgs e)
        {
            // Lift down is gated like lift up and uses timer_Button_liftdown.
            touching1 = true;
            if (Button_enable_sw.AreAnyTouchesOver)
            {
                if (Flag_op_enable)
                {
                    timer_Button_liftdown.Enabled = true;
                }
            }
        }

        private void Button_liftdown_TouchUp(object sender, TouchEventArgs e)
        {
            Button_liftdown_Release();
        }

        private void Button_liftdown_TouchLeave(object sender, TouchEventArgs e)
        {
            Button_liftdown_Release();
        }

        private void Button_liftdown_Release()
        {
            // Stops the lift-down repeat and writes <SS>.
            timer_Button_liftdown.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
            {
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
                touching1 = false;
            };
        }

        private void Button_liftdown_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            timer_Button_liftdown.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
        }

        private void Button_liftdown_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!touching1)
            {
                if (Flag_op_enable)
                {
                    timer_Button_liftdown.Enabled = true;
                }
            };
        }

        /// <summary>
        /// Repeats &lt;DD&gt; every 200 ms while held.
        /// </summary>
        private void Button_liftdown_Touching(object sender, EventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "DD" + endletter.ToString());
        }

        //Auto
        private void Button_auto_Down(object sender, RoutedEventArgs e)
        {
            // One-shot commands use a Down and Click pair. Down sets touching1 and writes only
            // with the enable switch touched; Click writes only while touching1 is clear. Either
            // way, <AA> goes out once, and only while op is enabled.
            touching1 = true;
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (Button_enable_sw.AreAnyTouchesOver)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "AA" + endletter.ToString());
                    }
                };
            };
        }

        /// <summary>
        /// touching1 stays true after a one-shot touch, because only the move releases and the
        /// enable switch's TouchUp clear it. Until one of them runs, this Click writes nothing.
        /// </summary>
        private void Button_auto_Click(object sender, RoutedEventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (!touching1)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "AA" + endletter.ToString());
                    }
                };
            };
        }

        //Manual
        private void Button_manual_Down(object sender, RoutedEventArgs e)
        {
            // Sends <MM> through ManualCmdSend. Unlike the other commands, it has no
            // Flag_op_enable check, so it is sent even while op is not enabled.
            touching1 = true;
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (Button_enable_sw.AreAnyTouchesOver)
                {
                    ManualCmdSend();
                }
            }
        }

        private void Button_manual_Click(object sender, RoutedEventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (!touching1)
                {
                    ManualCmdSend();
                };
            };
        }


        /// <summary>
        /// Writes &lt;MM&gt; without checking IsOpen. Every caller in this class checks that the
        /// port is open first.
        /// </summary>
        private void ManualCmdSend()
        {
            serial.Write(initletter.ToString() + "MM" + endletter.ToString());
        }

        //Guide
        private void Button_guide_Down(object sender, RoutedEventArgs e)
        {
            // Writes <GG> once per touch while the enable switch is touched and op is enabled.
            touching1 = true;
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (Button_enable_sw.AreAnyTouchesOver)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "GG" + endletter.ToString());
                    }
                };
            };
        }

        private void Button_guide_Click(object sender, RoutedEventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (!touching1)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "GG" + endletter.ToString());
                    }
                };
            };
        }

        //Nonguide
        private void Button_nonguide_Down(object sender, RoutedEventArgs e)
        {
            // Writes <NN> once under the same Down and Click rules as the guide button.
            touching1 = true;
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (Button_enable_sw.AreAnyTouchesOver)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "NN" + endletter.ToString());
                    }
                };
            };
        }

        private void Button_nonguide_Click(object sender, RoutedEventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (!touching1)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "NN" + endletter.ToString());
                    }
                };
            };
        }

        //Semiguide
        private void Button_semiguide_Down(object sender, RoutedEventArgs e)
        {
            // Writes <HH> once under the same rules.
            touching1 = true;
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (Button_enable_sw.AreAnyTouchesOver)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "HH" + endletter.ToString());
                    }
                };
            };
        }

        private void Button_semiguide_Click(object sender, RoutedEventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
            {

                if (!touching1)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "HH" + endletter.ToString());
                    }
                };

            };
        }

        /// <summary>
        /// Stop disables the twelve repeat timers wired in Grid_Loaded, then writes &lt;SS&gt;. It
        /// checks neither touching1, the enable switch nor Flag_op_enable, so it goes out whenever
        /// the port is open.
        /// </summary>
        private void Button_stop_Down(object sender, RoutedEventArgs e)
        {
            timer_Button_forward.Enabled = false;
            timer_Button_back.Enabled = false;
            timer_Button_ccw.Enabled = false;
            timer_Button_cw.Enabled = false;
            timer_Button_leftback.Enabled = false;
            timer_Button_leftforward.Enabled = false;
            timer_Button_rightback.Enabled = false;
            timer_Button_rightforward.Enabled = false;
            timer_Button_liftdown.Enabled = false;
            timer_Button_liftup.Enabled = false;
            timer_Button_FumikaeAGV.Enabled = false;
            timer_Button_FumikaeYoko.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
        }

        private void Button_tagstop_Down(object sender, RoutedEventArgs e)
        {
            // Writes <PP> once per touch with the enable switch held and op enabled.
            touching1 = true;
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (Button_enable_sw.AreAnyTouchesOver)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "PP" + endletter.ToString());
                    }
                };
            };
        }

        private void Button_tagstop_Click(object sender, RoutedEventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (!touching1)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "PP" + endletter.ToString());
                    }
                };
            };
        }


        private void Button_errorclear_Down(object sender, RoutedEventArgs e)
        {
            // Writes <EE> once. The button itself is enabled only in manual mode.
            touching1 = true;
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (Button_enable_sw.AreAnyTouchesOver)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "EE" + endletter.ToString());
                    }
                };
            };
        }

        private void Button_errorclear_Click(object sender, RoutedEventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (!touching1)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "EE" + endletter.ToString());
                    }
                };
            };
        }

        private void Button_orderclear_Down(object sender, RoutedEventArgs e)
        {
            // Writes <CC> once under the same touch gating.
            touching1 = true;
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (Button_enable_sw.AreAnyTouchesOver)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "CC" + endletter.ToString());
                    }
                };
            };
        }


        private void Button_orderclear_Click(object sender, RoutedEventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (!touching1)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "CC" + endletter.ToString());
                    }
                };
            };
        }

        //high_speed
        private void Button_highspeed_TouchDown(object sender, TouchEventArgs e)
        {
            // Writes <sh> once while the enable switch is touched and op is enabled.
            touching1 = true;
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (Button_enable_sw.AreAnyTouchesOver)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "sh" + endletter.ToString());
                    }
                };
            };
        }

        private void Button_highspeed_Click(object sender, RoutedEventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (!touching1)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "sh" + endletter.ToString());
                    }
                };
            };
        }

        //MidSpeed
        private void Button_midspeed_TouchDown(object sender, TouchEventArgs e)
        {
            // Writes <sm> once under the same rules.
            touching1 = true;
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (Button_enable_sw.AreAnyTouchesOver)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "sm" + endletter.ToString());
                    }
                };
            };
        }

        private void Button_midspeed_Click(object sender, RoutedEventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (!touching1)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "sm" + endletter.ToString());
                    }
                };
            };
        }

        //low_speed
        private void Button_lowspeed_TouchDown(object sender, TouchEventArgs e)
        {
            // Writes <sl> once under the same rules.
            touching1 = true;
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (Button_enable_sw.AreAnyTouchesOver)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "sl" + endletter.ToString());
                    }
                };
            };
        }

        private void Button_lowspeed_Click(object sender, RoutedEventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (!touching1)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "sl" + endletter.ToString());
                    }
                };
            };
        }

        //Sensor_disable
        private void Button_sensor_disable_TouchDown(object sender, TouchEventArgs e)
        {
            // Writes <sf> once. The frame gating enables this button only while safety mode is on.
            touching1 = true;
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (Button_enable_sw.AreAnyTouchesOver)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "sf" + endletter.ToString());
                    }
                };
            };
        }

        private void Button_sensor_disable_Click(object sender, RoutedEventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (!touching1)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "sf" + endletter.ToString());
                    }
                };
            };
        }

        //Sensor_Enable
        private void Button_sensor_enable_TouchDown(object sender, TouchEventArgs e)
        {
            // Writes <st> once. This button stays enabled in manual mode whatever the safety
            // state.
            touching1 = true;
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (Button_enable_sw.AreAnyTouchesOver)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "st" + endletter.ToString());
                    }
                };
            };
        }

        private void Button_sensor_enable_Click(object sender, RoutedEventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (!touching1)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "st" + endletter.ToString());
                    }
                };
            };
        }

        /// <summary>
        /// Close sends &lt;MM&gt; and waits while op is enabled, closes the port and shuts the
        /// application down. With the port already closed, it only shuts down.
        /// </summary>
        private void Button_close_TouchDown(object sender, TouchEventArgs e)
        {
            if (serial.IsOpen)
            {
                if (Flag_op_enable)
                {
                    ManualCmdSend();
                    Thread.Sleep(MANUAL_CMD_WAIT_TIME);
                }
                timer_Bluetooth_recieve.Close();
                serial.Close();
            }
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Mouse version of close with the same steps. It does not look at touching1 or the enable
        /// switch.
        /// </summary>
        private void Button_close_Click(object sender, RoutedEventArgs e)
        {
            if (serial.IsOpen)
            {
                if (Flag_op_enable)
                {
                    ManualCmdSend();
                    Thread.Sleep(MANUAL_CMD_WAIT_TIME);
                }
                timer_Bluetooth_recieve.Close();
                serial.Close();
            }
            Application.Current.Shutdown();
        }


        //drive
        private void Button_drive_TouchDown(object sender, TouchEventArgs e)
        {
            // Writes <pw> once while the enable switch is touched and op is enabled.
            touching1 = true;
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (Button_enable_sw.AreAnyTouchesOver)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "pw" + endletter.ToString());
                    }
                };
            };
        }

        private void Button_drive_Click(object sender, RoutedEventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (!touching1)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "pw" + endletter.ToString());
                    }
                };
            };
        }

        /// <summary>
        /// Lifting the enable switch stops all fourteen button timers and writes &lt;SS&gt; when
        /// the port is open and op is enabled. It always clears touching1, which lets the mouse
        /// handlers work again.
        /// </summary>
        private void Button_enable_sw_TouchUp(object sender, TouchEventArgs e)
        {
            //stop
            timer_Button_forward.Enabled = false;
            timer_Button_back.Enabled = false;
            timer_Button_ccw.Enabled = false;
            timer_Button_cw.Enabled = false;
            timer_Button_leftback.Enabled = false;
            timer_Button_leftforward.Enabled = false;
            timer_Button_rightback.Enabled = false;
            timer_Button_rightforward.Enabled = false;
            timer_Button_liftdown.Enabled = false;
            timer_Button_liftup.Enabled = false;
            timer_Button_left.Enabled = false;
            timer_Button_right.Enabled = false;
            timer_Button_FumikaeAGV.Enabled = false;
            timer_Button_FumikaeYoko.Enabled = false;
            if (serial.IsOpen)
            {
                if (Flag_op_enable)
                {
                    serial.Write(initletter.ToString() + "SS" + endletter.ToString());
                }
            }
            touching1 = false;
        }

        private void Button_FumikaeYoko_TouchDown(object sender, TouchEventArgs e)
        {
            // The FumikaeYoko press starts timer_Button_FumikaeYoko under the usual gating of
            // enable switch and op enabled.
            touching1 = true;
            if (Button_enable_sw.AreAnyTouchesOver)
            {
                if (Flag_op_enable)
                {
                    timer_Button_FumikaeYoko.Enabled = true;
                }
            }
        }

        private void Button_FumikaeYoko_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!touching1)
            {
                if (Flag_op_enable)
                {
                    timer_Button_FumikaeYoko.Enabled = true;
                }
            };
        }

        private void Button_FumikaeYoko_TouchUp(object sender, TouchEventArgs e)
        {
            Button_FumikaeYoko_Release();
        }

        private void Button_FumikaeYoko_TouchLeave(object sender, TouchEventArgs e)
        {
            Button_FumikaeYoko_Release();
        }

        private void Button_FumikaeYoko_Release()
        {
            // Stops the FumikaeYoko repeat and writes <SS>.
            timer_Button_FumikaeYoko.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
            {
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
                touching1 = false;
            };
        }

        private void Button_FumikaeYoko_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            timer_Button_FumikaeYoko.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
        }

        /// <summary>
        /// Repeats &lt;YY&gt; every 200 ms while held.
        /// </summary>
        private void Button_FumikaeYoko_Touching(object sender, EventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "YY" + endletter.ToString());
        }

        private void Button_FumikaeAGV_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A mouse press starts the FumikaeAGV repeat only when no touch is in progress and op
            // is enabled.
            if (!touching1)
            {
                if (Flag_op_enable)
                {
                    timer_Button_FumikaeAGV.Enabled = true;
                }
            };
        }

        private void Button_FumikaeAGV_TouchDown(object sender, TouchEventArgs e)
        {
            touching1 = true;
            if (Button_enable_sw.AreAnyTouchesOver)
            {
                if (Flag_op_enable)
                {
                    timer_Button_FumikaeAGV.Enabled = true;
                }
            }
        }

        private void Button_FumikaeAGV_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Mouse release stops the FumikaeAGV repeat and writes <SS> without checking
            // touching1.
            timer_Button_FumikaeAGV.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
        }

        private void Button_FumikaeAGV_TouchUp(object sender, TouchEventArgs e)
        {
            Button_FumikaeAGV_Release();
        }

        private void Button_FumikaeAGV_TouchLeave(object sender, TouchEventArgs e)
        {
            Button_FumikaeAGV_Release();
        }

        private void Button_FumikaeAGV_Release()
        {
            // Shared by TouchUp and TouchLeave. It stops the repeat and writes <SS>.
            timer_Button_FumikaeAGV.Enabled = false;
            if (!serial.IsOpen)
            {
            }
            else
            {
                serial.Write(initletter.ToString() + "SS" + endletter.ToString());
                touching1 = false;
            };
        }

        /// <summary>
        /// Repeats &lt;XX&gt; every 200 ms while held.
        /// </summary>
        private void Button_FumikaeAGV_Touching(object sender, EventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
                serial.Write(initletter.ToString() + "XX" + endletter.ToString());
        }

        /// <summary>
        /// Opens the error drop-down only while the enable switch is also touched. A touch without
        /// it closes the list.
        /// </summary>
        private void ComboBox_error_TouchUp(object sender, TouchEventArgs e)
        {
            if (Button_enable_sw.AreAnyTouchesOver)
            {
                this.ComboBox_error.IsDropDownOpen = true;
            }
            else
            {
                this.ComboBox_error.IsDropDownOpen = false;
            }
        }

        //charge_start
        private void Button_charge_start_Down(object sender, RoutedEventArgs e)
        {
            // Writes <re> once per touch with the enable switch held and op enabled.
            touching1 = true;
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (Button_enable_sw.AreAnyTouchesOver)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "re" + endletter.ToString());
                    }
                };
            };
        }

        private void Button_charge_start_Click(object sender, RoutedEventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (!touching1)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "re" + endletter.ToString());
                    }
                };
            };
        }

        //charge_stop
        private void Button_charge_stop_Down(object sender, RoutedEventArgs e)
        {
            // Writes <rt> once under the same rules.
            touching1 = true;
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (Button_enable_sw.AreAnyTouchesOver)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "rt" + endletter.ToString());
                    }
                };
            };
        }

        private void Button_charge_stop_Click(object sender, RoutedEventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (!touching1)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "rt" + endletter.ToString());
                    }
                };
            };
        }

        //safety_mode_on
        private void Button_safetymode_on_TouchDown(object sender, RoutedEventArgs e)
        {
            // Writes <mt> once under the same rules.
            touching1 = true;
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (Button_enable_sw.AreAnyTouchesOver)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "mt" + endletter.ToString());
                    }
                };
            };
        }

        private void Button_safetymode_on_Click(object sender, RoutedEventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (!touching1)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "mt" + endletter.ToString());
                    }
                };
            };
        }

        private void Button_safetymode_off_TouchDown(object sender, RoutedEventArgs e)
        {
            // Writes <mf> once under the same rules.
            touching1 = true;
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (Button_enable_sw.AreAnyTouchesOver)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "mf" + endletter.ToString());
                    }
                };
            };
        }

        private void Button_safetymode_off_Click(object sender, RoutedEventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (!touching1)
                {
                    if (Flag_op_enable)
                    {
                        serial.Write(initletter.ToString() + "mf" + endletter.ToString());
                    }
                };
            };
        }

        /// <summary>
        /// The page change runs only with the enable switch touched and op enabled. It releases op
        /// with &lt;MM&gt;, closes the port, clears the error list, shows the disconnected message
        /// and opens a new Window2 without waiting for it.
        /// </summary>
        private void Button_shiftpage_TouchDown(object sender, RoutedEventArgs e)
        {
            touching1 = true;
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (Button_enable_sw.AreAnyTouchesOver && Flag_op_enable)
                {
                    //OP Disable
                    if (serial.IsOpen)
                    {
                        // The outer condition already guarantees both checks here, so <MM> and the
                        // wait always happen on this path.
                        if (Flag_op_enable)
                        {
                            ManualCmdSend();
                            this.Label_available.Visibility = Visibility.Hidden;
                            Thread.Sleep(MANUAL_CMD_WAIT_TIME);
                        }
                    }
                    timer_Bluetooth_recieve.Close();
                    serial.Close();
                    this.ComboBox_error.Items.Clear();
                    this.ComboBox_error.Visibility = Visibility.Hidden;
                    Label_error_bluetooth.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Queued on the dispatcher, so the disconnected text appears after this
                        // handler returns.
                        this.Label_error_bluetooth.Content = "！　接続切断中";
                        Label_error_bluetooth.Visibility = Visibility.Visible;
                    }));
                    Window2 w2 = new Window2();

                    w2.Show();

                }
            }
        }

        /// <summary>
        /// Mouse version of the page change. It takes the same steps, but ShowDialog blocks this
        /// handler until Window2 closes.
        /// </summary>
        private void Button_shiftpage_Click(object sender, RoutedEventArgs e)
        {
            if (!serial.IsOpen)
            {
            }
            else
            {
                if (!touching1 && Flag_op_enable)
                {
                    //OP Disable
                    if (serial.IsOpen)
                    {
                        if (Flag_op_enable)
                        {
                            ManualCmdSend();
                            this.Label_available.Visibility = Visibility.Hidden;
                            Thread.Sleep(MANUAL_CMD_WAIT_TIME);
                        }
                    }
                    timer_Bluetooth_recieve.Close();
                    serial.Close();
                    this.ComboBox_error.Items.Clear();
                    this.ComboBox_error.Visibility = Visibility.Hidden;
                    Label_error_bluetooth.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.Label_error_bluetooth.Content = "！　接続切断中";
                        Label_error_bluetooth.Visibility = Visibility.Visible;
                    }));
                    // A new Window2 is created each time, so no state carries over from an earlier
                    // page change.
                    Window2 w2 = new Window2();
                    w2.ShowDialog();
                };
            };
        }

        private void Button_reconnect_TouchDown(object sender, RoutedEventArgs e)
        {
            // The touch path needs the enable switch. Neither path checks Flag_op_enable before
            // reconnecting.
            touching1 = true;
            if (Button_enable_sw.AreAnyTouchesOver)
            {
                Bluetooth_reconnect();
            }
        }

        private void Button_reconnect_Click(object sender, RoutedEventArgs e)
        {
            if (!touching1)
            {
                Bluetooth_reconnect();
            }
        }

        /// <summary>
        /// After confirmation, reopens the port of the selected row. Index 0 does nothing. The
        /// steps match the connect branch of SelectionChanged, including the port settings, but a
        /// failure shows its own reconnect-error text.
        /// </summary>
        private void Bluetooth_reconnect()
        {
            if (ComboBox_AGVnumber.SelectedIndex == 0)
            {

            }
            else
            {
                //connect確認
                MessageBoxResult result = System.Windows.MessageBox.Show(AGVnumber[ComboBox_AGVnumber.SelectedIndex, 0] + "と再接続しますか？", "メッセージボックス", MessageBoxButton.YesNo, MessageBoxImage.Question);
                //result="Yes"or"No"
                if (result == System.Windows.MessageBoxResult.No)
                {
                    //cancel
                    return;
                }

                if (serial.IsOpen)
                {
                    if (Flag_op_enable)
                    {
                        ManualCmdSend();
                        Thread.Sleep(MANUAL_CMD_WAIT_TIME);
                    }
                    timer_Bluetooth_recieve.Close();
                    serial.Close();
                }

                // Reapplies every setting, since this path can run after a page change closed the
                // port.
                serial.PortName = AGVnumber[ComboBox_AGVnumber.SelectedIndex, 1];
                GlobalVar.portname_global = AGVnumber[ComboBox_AGVnumber.SelectedIndex, 1];
                GlobalVar.agvname_global = AGVnumber[ComboBox_AGVnumber.SelectedIndex, 0];
                serial.BaudRate = 57600;
                serial.Parity = System.IO.Ports.Parity.None;
                serial.StopBits = System.IO.Ports.StopBits.One;
                serial.Handshake = System.IO.Ports.Handshake.RequestToSend;
                serial.Encoding = Encoding.UTF8;
                serial.NewLine = "\n";
                serial.ReadTimeout = 5000;
                serial.WriteTimeout = 5000;
                Label_error_bluetooth.Visibility = Visibility.Hidden;
                try
                {
                    serial.DataReceived -= new System.IO.Ports.SerialDataReceivedEventHandler(Bluetooth_recieved);
                    serial.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(Bluetooth_recieved);
                    serial.Open();
                }
                catch
                {
                    Label_error.Visibility = Visibility.Hidden;
                    ComboBox_error.Items.Clear();
                    ComboBox_error.Visibility = Visibility.Hidden;
                    Label_error_bluetooth.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.Label_error_bluetooth.Content = "！　再接続エラー";
                        Label_error_bluetooth.Visibility = Visibility.Visible;
                    }));
                }
                // The index is unchanged after a reconnect, so SelectionChanged still treats this
                // row as confirmed and shows no prompt.
                agvnumber_bakup = ComboBox_AGVnumber.SelectedIndex;

            }

        }

    }

}
