/*
 * Shows the 24 digital I/O states of one of seven slaves, picked in a combo box, from fixed-length
 * frames that arrive on a serial port. Grid_Loaded fills the combo box, scales the layout and,
 * when a global port name is set, opens the port. The DataReceived handler then reads one CR
 * LF-terminated frame per event and checks its length. It unpacks the three bytes that belong to
 * slave_num into Flag_IO_check and repaints the ellipses. Picking a slave rewrites the 24 labels
 * from label_contents and moves which bytes later frames are read from. Work done on the serial
 * thread reaches the controls only through Dispatcher.BeginInvoke.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO.Ports;
using System.Diagnostics;

namespace FGV_controller
{
    /// <summary>
    /// Window2.xaml の相互作用ロジック
    /// </summary>
    public partial class Window2 : Window
    {
        byte data_slave;
        /// <summary>
        /// A single port instance is configured and opened in Bluetooth_connect_start and closed by
        /// either close handler before the window closes.
        /// </summary>
        SerialPort serial = new SerialPort();
        SolidColorBrush SolidColorBrush_Ellipse_auto = new SolidColorBrush();
        /// <summary>
        /// Every ellipse shares one of these two brushes, so setting a brush's Color repaints all
        /// ellipses that use it at once.
        /// </summary>
        SolidColorBrush Ellipse_ON = new SolidColorBrush();
        SolidColorBrush Ellipse_OFF = new SolidColorBrush();
        /// <summary>
        /// Index 0..15 drives Ellipse_slave_x00..x15 and index 16..23 drives
        /// Ellipse_slave_y00..y07. Entries follow bit order, least significant bit first, across
        /// the slave's three bytes.
        /// </summary>
        bool[] Flag_IO_check = new bool[24];
        /// <summary>
        /// Written on the UI thread by the combo box and read on the serial thread to pick the
        /// frame bytes.
        /// </summary>
        int slave_num = 0;
        /// <summary>
        /// One row per combo box entry and 24 columns, in the same order as Flag_IO_check and
        /// Label_slave_0..23. Rows 0..4 hold 16 X names then 8 Y names; rows 5 and 6 hold 8 X names
        /// then 16 Y names.
        /// </summary>
        String [,] label_contents = new String[,] {
            { "X10", "X11", "X12", "X13", "X14", "X15", "X16", "X17", "X18", "X19", "X1A", "X1B", "X1C", "X1D", "X1E", "X1F",
              "Y10", "Y11", "Y12", "Y13", "Y14", "Y15", "Y16", "Y17" },
            { "X20", "X21", "X22", "X23", "X24", "X25", "X26", "X27", "X28", "X29", "X2A", "X2B", "X2C", "X2D", "X2E", "X2F",
              "Y20", "Y21", "Y22", "Y23", "Y24", "Y25", "Y26", "Y27" },
            { "X30", "X31", "X32", "X33", "X34", "X35", "X36", "X37", "X38", "X39", "X3A", "X3B", "X3C", "X3D", "X3E", "X3F",
              "Y30", "Y31", "Y32", "Y33", "Y34", "Y35", "Y36", "Y37" },
            { "X40", "X41", "X42", "X43", "X44", "X45", "X46", "X47", "X48", "X49", "X4A", "X4B", "X4C", "X4D", "X4E", "X4F",
              "Y40", "Y41", "Y42", "Y43", "Y44", "Y45", "Y46", "Y47" },
            { "X50", "X51", "X52", "X53", "X54", "X55", "X56", "X57", "X58", "X59", "X5A", "X5B", "X5C", "X5D", "X5E", "X5F",
              "Y50", "Y51", "Y52", "Y53", "Y54", "Y55", "Y56", "Y57" },
            { "X60", "X61", "X62", "X63", "X64", "X65", "X66", "X67", 
              "Y60", "Y61", "Y62", "Y63", "Y64", "Y65", "Y66", "Y67", "Y68", "Y69", "Y6A", "Y6B", "Y6C", "Y6D", "Y6E", "Y6F" },
            { "X70", "X71", "X72", "X73", "X74", "X75", "X76", "X77", 
              "Y70", "Y71", "Y72", "Y73", "Y74", "Y75", "Y76", "Y77", "Y78", "Y79", "Y7A", "Y7B", "Y7C", "Y7D", "Y7E", "Y7F" }
        };



        public Window2()
        {
            InitializeComponent();
        }

        private void Bluetooth_recieved(object sender, SerialDataReceivedEventArgs e)
        {
            // Each index equals the byte's position in the frame, so the slave offsets below can
            // index it directly.
            int[] receive_data = new int[500];
            int i = 0;

            if (serial.IsOpen == false)
                return;
            try
            {
                while (true)
                {
                    // ReadByte blocks for up to ReadTimeout (5000 ms). A TimeoutException, like a
                    // frame too long for the buffer, is caught below and shown as a link fault.
                    receive_data[i] = serial.ReadByte();
                    // After a CR the next byte is read at once. If it is not LF, both bytes stay
                    // as data and that second byte is not itself tested for CR.
                    if (receive_data[i] == 0x0D)
                    {
                        i++;
                        receive_data[i] = serial.ReadByte();
                        if (receive_data[i] == 0x0A)
                        {
                            // Bytes already buffered after the LF are dropped, so each event
                            // handles at most one frame and later frames must start fresh.
                            serial.DiscardInBuffer();
                            break;
                        }
                    }
                    i++;
                }
                // On break, i is the index of the LF, because the final i++ is skipped. Only 77
                // data bytes followed by CR at 77 and LF at 78 pass. For example, a CR at index 50
                // leaves i at 51 and shows the link error.
                if (i != 78)
                {
                    Label_error_bluetooth_win2.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Label_error_bluetooth_win2.Content = "！　AGVとの通信不良";
                        Label_error_bluetooth_win2.Visibility = Visibility.Visible;
                    }));
                    return;
                }
                Label_error_bluetooth_win2.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Label_error_bluetooth_win2.Visibility = Visibility.Hidden;
                }));

                // The brushes were created on the UI thread, so their colors are set through their
                // dispatcher. This restores the ON and OFF colors on every valid frame.
                Ellipse_ON.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Ellipse_ON.Color = Color.FromArgb(255, 0xf8, 0xb, 0x1);
                    Ellipse_OFF.Color = Color.FromArgb(255, 255, 255, 255);
                }));

                int Flag_number = 0;
                int Slavedata_number = 3;
                // Each slave owns three consecutive bytes starting at index 57. For example,
                // slave_num 0 reads bytes 57..59 and slave_num 2 reads bytes 63..65. The data ends
                // at index 76, so slave_num 6 has only bytes 75 and 76; its third byte would be
                // the CR at index 77 and reads as 0 instead.
                int Slavedata_first = (3 * slave_num) + 57;
                // Three bytes give the 24 flags. For example, a first byte of 0x05 sets flags 0
                // and 2 and clears flags 1 and 3..7.
                for (int s = 0; s < Slavedata_number; s++)
                {
                    data_slave = (byte)receive_data[Slavedata_first + s];
                    if (Slavedata_first + s == 77)
                        data_slave = 0;
                    if ((data_slave & 0x01) == 0x01)    //DI No.1 
                        Flag_IO_check[Flag_number++] = true;
                    else
                        Flag_IO_check[Flag_number++] = false;
                    if ((data_slave & 0x02) == 0x02)    //DI No.2 
                        Flag_IO_check[Flag_number++] = true;
                    else
                        Flag_IO_check[Flag_number++] = false;
                    if ((data_slave & 0x04) == 0x04)    //DI No.3 
                        Flag_IO_check[Flag_number++] = true;
                    else
                        Flag_IO_check[Flag_number++] = false;
                    if ((data_slave & 0x08) == 0x08)    //DI No.4 
                        Flag_IO_check[Flag_number++] = true;
                    else
                        Flag_IO_check[Flag_number++] = false;
                    if ((data_slave & 0x10) == 0x10)    //DI No.5 
                        Flag_IO_check[Flag_number++] = true;
                    else
                        Flag_IO_check[Flag_number++] = false;
                    if ((data_slave & 0x20) == 0x20)    //DI No.6 
                        Flag_IO_check[Flag_number++] = true;
                    else
                        Flag_IO_check[Flag_number++] = false;
                    if ((data_slave & 0x40) == 0x40)    //DI No.7 
                        Flag_IO_check[Flag_number++] = true;
                    else
                        Flag_IO_check[Flag_number++] = false;
                    if ((data_slave & 0x80) == 0x80)    //DI No.8 
                        Flag_IO_check[Flag_number++] = true;
                    else
                        Flag_IO_check[Flag_number++] = false;
                }
                // The counter restarts so the ellipses read the flags in the same order they were
                // written.
                Flag_number = 0;
                Ellipse_change(Ellipse_slave_x00, Flag_number++);
                Ellipse_change(Ellipse_slave_x01, Flag_number++);
                Ellipse_change(Ellipse_slave_x02, Flag_number++);
                Ellipse_change(Ellipse_slave_x03, Flag_number++);
                Ellipse_change(Ellipse_slave_x04, Flag_number++);
                Ellipse_change(Ellipse_slave_x05, Flag_number++);
                Ellipse_change(Ellipse_slave_x06, Flag_number++);
                Ellipse_change(Ellipse_slave_x07, Flag_number++);
                Ellipse_change(Ellipse_slave_x08, Flag_number++);
                Ellipse_change(Ellipse_slave_x09, Flag_number++);
                Ellipse_change(Ellipse_slave_x10, Flag_number++);
                Ellipse_change(Ellipse_slave_x11, Flag_number++);
                Ellipse_change(Ellipse_slave_x12, Flag_number++);
                Ellipse_change(Ellipse_slave_x13, Flag_number++);
                Ellipse_change(Ellipse_slave_x14, Flag_number++);
                Ellipse_change(Ellipse_slave_x15, Flag_number++);

                // Flags 16..23 come from the slave's third byte and go to the Y ellipses.
                Ellipse_change(Ellipse_slave_y00, Flag_number++);
                Ellipse_change(Ellipse_slave_y01, Flag_number++);
                Ellipse_change(Ellipse_slave_y02, Flag_number++);
                Ellipse_change(Ellipse_slave_y03, Flag_number++);
                Ellipse_change(Ellipse_slave_y04, Flag_number++);
                Ellipse_change(Ellipse_slave_y05, Flag_number++);
                Ellipse_change(Ellipse_slave_y06, Flag_number++);
                Ellipse_change(Ellipse_slave_y07, Flag_number++);
            }catch(Exception ex)
            {
                // Any read failure, including a missing CR LF within 500 bytes, ends up here, and
                // this frame updates no ellipse.
                Debug.Print(ex.ToString()+" エラー.");
                // A port closed on purpose also ends the read here; that is no link fault.
                if (serial.IsOpen)
                    Label_error_bluetooth_win2.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Label_error_bluetooth_win2.Content = "！　AGVとの通信不良";
                        Label_error_bluetooth_win2.Visibility = Visibility.Visible;
                    }));
                return;
            }

        }

        private void Ellipse_change(Ellipse Ellipse_name, int Flag_number)
        {
            // The flag is tested on the calling thread, so the queued update uses the state at
            // call time even if a later frame changes the array.
            if (Flag_IO_check[Flag_number] == true)
                Ellipse_name.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Ellipse_name.Fill = Ellipse_ON;
                }));
            else
                Ellipse_name.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Ellipse_name.Fill = Ellipse_OFF;
                }));

        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Matrix mtx = new Matrix();
            // For example, a 400 x 640 window gives a 0.5 x 0.5 scale of the 800 x 1280 layout.
            mtx.Scale(this.Width / 800, this.Height / 1280);
            mtrans.Matrix = mtx;
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            // Seven entries, one per row of label_contents, so SelectedIndex always indexes a
            // valid row.
            ComboBox_slave.Items.Clear();
            string[] slave_no = { "Slave1", "Slave2", "Slave3", "Slave4", "Slave5", "Slave6", "Slave7" };
            foreach (string item in slave_no)
                ComboBox_slave.Items.Add(item);
            // Selecting the first entry raises SelectionChanged, which fills the labels for slave
            // 0 before any frame arrives.
            ComboBox_slave.SelectedIndex = 0;

            Label_AGV_name.Content = agv_controller_s_v2.GlobalVar.agvname_global;
            Label_error_bluetooth_win2.Visibility = Visibility.Hidden;

            Matrix mtx = new Matrix();
            // Width and Height are already device-independent, like the 800 x 1280 design
            // size, so the DPI scale does not enter the ratio.
            mtx.Scale(this.Width / 800, this.Height / 1280);
            mtrans.Matrix = mtx;
            // Removes the title bar, so the window is closed only through the close button
            // handlers.
            WindowStyle = WindowStyle.None;

            // Without a port name the window only shows labels, and the ellipses are never
            // updated.
            if (agv_controller_s_v2.GlobalVar.portname_global != null)
                Bluetooth_connect_start();


        }

        private void Bluetooth_connect_start()
        {
            serial.PortName = agv_controller_s_v2.GlobalVar.portname_global;
            serial.BaudRate = 57600;
            serial.Parity = Parity.None;
            serial.StopBits = StopBits.One;
            // RTS flow control is used; ReadByte in the handler still times out after ReadTimeout.
            serial.Handshake = Handshake.RequestToSend;
            serial.Encoding = System.Text.Encoding.UTF8;
            serial.NewLine = "\n";
            serial.ReadTimeout = 5000;
            serial.WriteTimeout = 5000;

            Label_error_bluetooth_win2.Visibility = Visibility.Hidden;
            try
            {
                // The handler is attached before Open so bytes arriving right after opening raise
                // the event. SerialPort raises it on a worker thread, which is why the handler
                // marshals every UI change.
                serial.DataReceived += new SerialDataReceivedEventHandler(Bluetooth_recieved);
                serial.Open();
            }
            catch
            {
                // A failure to open, such as an unknown or busy port name, shows a connection
                // error instead of the link fault text.
                Label_error_bluetooth_win2.Content = "！　接続エラー";
                Label_error_bluetooth_win2.Visibility = Visibility.Visible;
            }

        }
        private void ComboBox_slave_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Later frames read bytes 57 + 3 * slave_num onward, so the ellipses follow the new
            // slave from the next frame on.
            slave_num = ComboBox_slave.SelectedIndex;
            int y = 0;
            // For example, slave_num 5 puts X60..X67 on Label_slave_0..7 and Y60..Y6F on
            // Label_slave_8..23.
            Label_change(Label_slave_0, label_contents[slave_num, y++]);
            Label_change(Label_slave_1, label_contents[slave_num, y++]);
            Label_change(Label_slave_2, label_contents[slave_num, y++]);
            Label_change(Label_slave_3, label_contents[slave_num, y++]);
            Label_change(Label_slave_4, label_contents[slave_num, y++]);
            Label_change(Label_slave_5, label_contents[slave_num, y++]);
            Label_change(Label_slave_6, label_contents[slave_num, y++]);
            Label_change(Label_slave_7, label_contents[slave_num, y++]);
            Label_change(Label_slave_8, label_contents[slave_num, y++]);
            Label_change(Label_slave_9, label_contents[slave_num, y++]);
            Label_change(Label_slave_10, label_contents[slave_num, y++]);
            Label_change(Label_slave_11, label_contents[slave_num, y++]);
            Label_change(Label_slave_12, label_contents[slave_num, y++]);
            Label_change(Label_slave_13, label_contents[slave_num, y++]);
            Label_change(Label_slave_14, label_contents[slave_num, y++]);
            Label_change(Label_slave_15, label_contents[slave_num, y++]);

            Label_change(Label_slave_16, label_contents[slave_num, y++]);
            Label_change(Label_slave_17, label_contents[slave_num, y++]);
            Label_change(Label_slave_18, label_contents[slave_num, y++]);
            Label_change(Label_slave_19, label_contents[slave_num, y++]);
            Label_change(Label_slave_20, label_contents[slave_num, y++]);
            Label_change(Label_slave_21, label_contents[slave_num, y++]);
            Label_change(Label_slave_22, label_contents[slave_num, y++]);
            Label_change(Label_slave_23, label_contents[slave_num, y++]);
        }

        private void Label_change(Label Label_name, string Label_content)
        {
            // The update is queued rather than applied at once, even on the UI thread.
            Label_name.Dispatcher.BeginInvoke(new Action(() =>
            {
                Label_name.Content = Label_content;
            }));
        }

        private void Button_close_TouchDown(object sender, TouchEventArgs e)
        {

            // Closing the port first can make a read in progress throw, and the handler's catch
            // then skips the link error because the port is no longer open.
            if (serial.IsOpen == true)
                serial.Close();

            Close();
        }

        private void Button_close_Click(object sender, RoutedEventArgs e)
        {

            if (serial.IsOpen == true)
                serial.Close();

            Close();
        }

    }

}
