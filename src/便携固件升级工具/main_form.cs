/*
 * A serial tool that sends command frames to a device, decodes its replies and shows one row per
 * reported command in a list. A 50 ms timer polls the open port into receive, which cuts the byte
 * stream into frames of a command code, a 2-byte little-endian length and a payload. decode stores
 * each payload in cdc, whose handler (refresh) rewrites the matching row. refresh also drives the
 * firmware upgrade: while image is set, every set-command result runs upgrade_next, which sends
 * the next step. Export copies the list into an Excel sheet.
 */
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualBasic;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using static 便携固件升级工具.dev_cmd_type;

namespace 便携固件升级工具
{
    public partial class main_form : Form
    {
        /// <summary>
        /// Holds the last decoded value per command; rows only change once handler is set to
        /// refresh at the end of the constructor.
        /// </summary>
        internal cdc_instance cdc = new cdc_instance();
        // 提示框，测试可替换
        internal Func<string, DialogResult> message = MessageBox.Show;
        /// <summary>
        /// Null until an open succeeds and reset to null when one fails, so send, upgrade and the
        /// timer all treat null as "not open".
        /// </summary>
        private SerialPort port = null;
        /// <summary>
        /// Keeps the bytes of an unfinished frame across timer ticks until the rest arrives.
        /// </summary>
        private List<byte> rx_buf = new List<byte>();
        /// <summary>
        /// Null means no history was asked for yet, so refresh drops every history reply.
        /// </summary>
        private dev_cmd_type? his_kind = null;     // 最后请求的历史记录类型
        // 升级状态：image 为 null 表示没有升级在进行
        private byte[] image = null;
        /// <summary>
        /// The step last sent by the upgrade; upgrade_next reads it to choose the following step.
        /// </summary>
        private dev_cmd_type up_cmd;
        /// <summary>
        /// Count of image bytes already sent in data packets.
        /// </summary>
        private int up_offset = 0;

        public main_form()
        {
            InitializeComponent();
            // The port list is read once, so ports that appear later are not offered.
            cmb_port.Items.AddRange(SerialPort.GetPortNames());
            foreach (dev_cmd_type type in Enum.GetValues(typeof(dev_cmd_type)))
            {
                cmb_cmd.Items.Add(type);
                // cdc_instance 通知的命令各占一行：读取指令（各段低半区）和传输结果
                if (((byte)type & 0x10) == 0 || type == OTA_CMD_REFRESH_OP_RESULT)
                {
                    // The row's key is the enum name, which refresh looks up; the empty subitem
                    // makes SubItems[1] exist.
                    list_value.Items.Add(type.ToString(), type.ToString(), -1).SubItems.Add("");
                }
            }
            cmb_cmd.SelectedIndex = 0;
            // Set after the rows exist, because refresh indexes rows by name.
            cdc.handler = refresh;
        }

        // ---------------------------------------------- 界面刷新 ----------------------------------------------
        private void refresh(dev_cmd_type type)
        {
            // 四种历史记录共用一个缓冲，只有最后请求的那种显示
            if (type >= HIS_CMD_GET_ALARM_ITEM && type <= HIS_CMD_GET_RUN_ITEM && type != his_kind)
            {
                // All four history kinds share cdc.his_item, so a reply for another kind would
                // show under the wrong row.
                return;
            }
            list_value.Items[type.ToString()].SubItems[1].Text = show(value_of(type));
            // Any set-command result counts as the answer to the current upgrade step; with no
            // upgrade running it only updates the row.
            if (type == OTA_CMD_REFRESH_OP_RESULT && image != null)
            {
                upgrade_next();
            }
        }

        private object value_of(dev_cmd_type type)
        {
            switch (type)
            {
                case OTA_CMD_GET_BOOT_VER: return cdc.boot_ver;
                case OTA_CMD_GET_OTA_INFO: return cdc.ota_info;
                case OTA_CMD_GET_APP_INFO: return cdc.app_info;
                case OTA_CMD_GET_FONT_INFO: return cdc.font_info;
                case OTA_CMD_GET_RES_INFO: return cdc.res_info;
                case OTA_CMD_GET_VERIFY_RESULT: return cdc.verify;
                case OTA_CMD_GET_VBATT: return cdc.vbat;
                case OTA_CMD_GET_ENCRYPT_KEY: return cdc.encrypt_key;
                case OTA_CMD_GET_OTA_RESULT: return cdc.ota_result;
                case OTA_CMD_REFRESH_OP_RESULT: return cdc.op_result;
                case DEV_CMD_GET_INFO: return cdc.dev_info;
                case DEV_CMD_GET_DEV_STATE: return cdc.dev_state;
                case DEV_CMD_GET_SEN_STATE: return cdc.sen_state;
                case DEV_CMD_GET_ALARM_STATE: return cdc.alarm_state;
                case DEV_CMD_GET_CFG_ALL: return cdc.dev_cfg;
                case DEV_CMD_GET_SNAP: return cdc.snap_raw;
                case SEN_CMD_GET_CFG_ALL: return cdc.sen_cfg;
                case HIS_CMD_GET_ITEM_CNT: return cdc.his_cnt;
                case FIL_CMD_GET_DISK_INFO: return cdc.disk_info;
                case FIL_CMD_GET_LIST: return cdc.file_list;
                case FIL_CMD_GET_FILE_INFO: return cdc.file_info;
                case FIL_CMD_GET_FILE_DATA: return cdc.file_data;
                // The four history kinds reach this default, since refresh has already filtered
                // them by his_kind.
                default: return cdc.his_item;    // 四种历史记录
            }
        }

        // 文本原样，bool 原样，byte[] 为十六进制，数组以 ", " 连接，null 为空
        private static string show(object value)
        {
            if (value is byte[])
            {
                // For example { 0x01, 0xAB } gives "01-AB" and then "01 AB".
                return BitConverter.ToString((byte[])value).Replace('-', ' ');
            }
            if (value is IEnumerable && !(value is string))
            {
                // Covers uint[] and string[]; { 1, 256 } gives "1, 256".
                return string.Join(", ", ((IEnumerable)value).Cast<object>());
            }
            return value == null ? "" : value.ToString();
        }

        // ---------------------------------------------- 设备连接 ----------------------------------------------
        internal void btn_open_Click(object sender, EventArgs e)
        {
            try
            {
                if (port != null)
                {
                    port.Close();    // 重新打开前关闭上一个端口
                }
                // A new port object on each open, at 115200 baud, 8 data bits, no parity and one
                // stop bit.
                port = new SerialPort(cmb_port.Text, 115200, Parity.None, 8, StopBits.One);
                port.Open();
                timer_read.Start();
            }
            catch (Exception ex)
            {
                port = null;
                message("端口打开失败: " + ex.Message);
            }
        }

        internal void btn_send_Click(object sender, EventArgs e)
        {
            byte[] payload;
            try
            {
                // A null separator array splits on white space, so "01 0a" gives { 0x01, 0x0A };
                // an empty box gives an empty payload, and a token that is not hex throws and is
                // reported.
                payload = txt_payload.Text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(s => Convert.ToByte(s, 16)).ToArray();
            }
            catch (Exception)
            {
                message("数据不是十六进制字节: " + txt_payload.Text);
                return;
            }
            send((dev_cmd_type)cmb_cmd.SelectedItem, payload);
        }

        // 帧：1 字节命令码，2 字节负载长度（小端），负载
        private bool send(dev_cmd_type cmd, byte[] payload)
        {
            if (port == null || !port.IsOpen)
            {
                message("端口未打开");
                return false;
            }
            // Records the requested history kind before writing, so the reply, which arrives
            // later, is accepted by refresh.
            if (cmd >= HIS_CMD_GET_ALARM_ITEM && cmd <= HIS_CMD_GET_RUN_ITEM)
            {
                his_kind = cmd;
            }
            // The length takes two bytes, low first: a 260-byte payload gives 0x04, 0x01.
            byte[] frame = new byte[] { (byte)cmd, (byte)payload.Length, (byte)(payload.Length >> 8) }.Concat(payload).ToArray();
            port.Write(frame, 0, frame.Length);
            return true;
        }

        // 轮询端口：Mono 不触发 DataReceived，定时器也让通知都在窗口线程
        internal void timer_read_Tick(object sender, EventArgs e)
        {
            if (port == null || !port.IsOpen || port.BytesToRead == 0)
            {
                return;
            }
            byte[] data = new byte[port.BytesToRead];
            // Read may return fewer bytes than asked for, so only count bytes are passed on.
            int count = port.Read(data, 0, data.Length);
            receive(data.Take(count).ToArray());
        }

        // 缓存收到的字节，凑齐一整帧才解码
        internal void receive(byte[] data)
        {
            rx_buf.AddRange(data);
            // Loops so several frames in one chunk are all decoded; a partial tail stays buffered.
            // With 4 of a 7-byte frame present, 4 < 3 + 4 and the loop waits.
            while (rx_buf.Count >= 3 && rx_buf.Count >= 3 + rx_buf[1] + (rx_buf[2] << 8))
            {
                int len = rx_buf[1] + (rx_buf[2] << 8);
                dev_cmd_type cmd = (dev_cmd_type)rx_buf[0];
                byte[] payload = rx_buf.Skip(3).Take(len).ToArray();
                // The frame is consumed before decoding so the buffer already starts at the next
                // frame.
                rx_buf.RemoveRange(0, 3 + len);
                decode(cmd, payload);
            }
        }

        private void decode(dev_cmd_type cmd, byte[] data)
        {
            // All three readings are made for every frame; each case uses one. numbers reads whole
            // 4-byte groups in machine byte order and drops leftover bytes: 1,0,0,0,0,1,0,0 gives
            // { 1, 256 }.
            string text = Encoding.UTF8.GetString(data);
            // Any non-zero first byte is true; an empty payload is false.
            bool flag = data.Length > 0 && data[0] != 0;
            uint[] numbers = Enumerable.Range(0, data.Length / 4).Select(i => BitConverter.ToUInt32(data, i * 4)).ToArray();
            switch (cmd)
            {
                case OTA_CMD_GET_BOOT_VER: cdc.boot_ver = text; break;
                case OTA_CMD_GET_OTA_INFO: cdc.ota_info = text; break;
                case OTA_CMD_GET_APP_INFO: cdc.app_info = text; break;
                case OTA_CMD_GET_FONT_INFO: cdc.font_info = text; break;
                case OTA_CMD_GET_RES_INFO: cdc.res_info = text; break;
                case OTA_CMD_GET_VBATT: cdc.vbat = text; break;
                case OTA_CMD_GET_ENCRYPT_KEY: cdc.encrypt_key = text; break;
                case DEV_CMD_GET_DEV_STATE: cdc.dev_state = text; break;
                case DEV_CMD_GET_SEN_STATE: cdc.sen_state = text; break;
                case DEV_CMD_GET_ALARM_STATE: cdc.alarm_state = text; break;
                case OTA_CMD_GET_VERIFY_RESULT: cdc.verify = flag; break;
                case OTA_CMD_GET_OTA_RESULT: cdc.ota_result = flag; break;
                case DEV_CMD_GET_INFO: cdc.dev_info = data; break;
                case DEV_CMD_GET_CFG_ALL: cdc.dev_cfg = data; break;
                case SEN_CMD_GET_CFG_ALL: cdc.sen_cfg = data; break;
                case DEV_CMD_GET_SNAP: cdc.snap_raw = data; break;
                case HIS_CMD_GET_ALARM_ITEM:
                case HIS_CMD_GET_ERROR_ITEM:
                case HIS_CMD_GET_CAL_ITEM:
                case HIS_CMD_GET_RUN_ITEM: cdc.his_item = data; break;
                case FIL_CMD_GET_FILE_DATA: cdc.file_data = data; break;
                case HIS_CMD_GET_ITEM_CNT: cdc.his_cnt = numbers; break;
                case FIL_CMD_GET_DISK_INFO: cdc.disk_info = numbers; break;
                // NUL separates names: "a.txt\0b" gives { "a.txt", "b" }.
                case FIL_CMD_GET_LIST: cdc.file_list = text.Split('\0'); break;
                case FIL_CMD_GET_FILE_INFO: cdc.file_info = text.Split('\0'); break;
                // Every other code, including unknown ones, lands here; only a first byte of
                // exactly 1 counts, so 2 is false.
                default: cdc.op_result = data.Length > 0 && data[0] == 1; break;    // 设置指令的结果
            }
        }

        // ---------------------------------------------- 固件升级 ----------------------------------------------
        private void btn_upgrade_Click(object sender, EventArgs e)
        {
            if (port == null || !port.IsOpen)
            {
                message("端口未打开");
                return;
            }
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "固件|*.bin";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                upgrade(File.ReadAllBytes(dlg.FileName));
            }
        }

        // 每步在上一步的 op_result 为 true 后发送：信息、擦除、数据、校验、编程、重启
        internal void upgrade(byte[] bin)
        {
            // A non-null image marks an upgrade in progress; calling again restarts from the first
            // step.
            image = bin;
            up_offset = 0;
            // Byte sum that wraps at 2^32; { 1, 2, 255 } gives 258. It is sent after the 4-byte
            // length.
            uint sum = 0;
            foreach (byte b in bin)
            {
                sum += b;
            }
            upgrade_send(OTA_CMD_SET_BIN_INFO, BitConverter.GetBytes((uint)bin.Length).Concat(BitConverter.GetBytes(sum)).ToArray());
        }

        private void upgrade_send(dev_cmd_type cmd, byte[] payload)
        {
            // Set before sending so the step is known when its result arrives.
            up_cmd = cmd;
            if (!send(cmd, payload))
            {
                // send has already shown why; clearing image ends the upgrade so later results are
                // not taken as steps.
                image = null;
            }
        }

        private void upgrade_next()
        {
            // A false result at any step, or any result to the reboot, ends the upgrade with a
            // message naming the last step.
            if (!cdc.op_result || up_cmd == OTA_CMD_SET_REBOOT)
            {
                image = null;
                message(cdc.op_result ? "升级完成" : "升级失败: " + up_cmd);
            }
            else if (up_cmd == OTA_CMD_SET_BIN_INFO)
            {
                // Erase always follows the info step, before the offset check below.
                upgrade_send(OTA_CMD_SET_ERASE, new byte[0]);
            }
            else if (up_offset < image.Length)
            {
                // 每包：偏移（小端）加最多 256 字节
                byte[] part = image.Skip(up_offset).Take(256).ToArray();
                // Each packet holds at most 260 bytes. For 600 bytes the offsets are 0, 256 and
                // 512, with 256, 256 and 88 bytes.
                byte[] payload = BitConverter.GetBytes((uint)up_offset).Concat(part).ToArray();
                up_offset += part.Length;
                upgrade_send(OTA_CMD_SET_SEND_DATA, payload);
            }
            else if (up_cmd == OTA_CMD_SET_ERASE || up_cmd == OTA_CMD_SET_SEND_DATA)
            {
                // Reached once every byte is sent, after the last data packet or right after erase
                // when the image is empty.
                upgrade_send(OTA_CMD_SET_VERIFY_PROG, new byte[0]);
            }
            else
            {
                // After verify comes program and after program comes reboot; up_offset already
                // equals the length here, so no data branch is taken.
                upgrade_send(up_cmd == OTA_CMD_SET_VERIFY_PROG ? OTA_CMD_SET_PROG : OTA_CMD_SET_REBOOT, new byte[0]);
            }
        }

        // ---------------------------------------------- 导出 Excel ----------------------------------------------
        private void btn_export_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Excel|*.xlsx";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                export(dlg.FileName);
            }
        }

        internal void export(string path)
        {
            // Late-bound creation by ProgID; no Application coclass is referenced.
            _Application excel = (_Application)Interaction.CreateObject("Excel.Application");
            // xlWBATWorksheet gives a workbook with one worksheet, which Worksheets below then
            // finds as the active workbook's first sheet.
            Workbook book = excel.Workbooks.Add(XlWBATemplate.xlWBATWorksheet);
            Worksheet sheet = (Worksheet)excel.Worksheets[1];
            // One header row plus one per list item.
            int rows = list_value.Items.Count + 1;
            // Must run before the values are written, since the format decides whether numeric
            // text is stored as text.
            sheet["B1", "B" + rows].NumberFormatLocal = "@";    // 数值列按文本保存，十六进制和数字不被转换
            // Row 1 holds the column titles; item rows start at row 2, and SubItems[0] is the
            // item's own text, the command name.
            for (int col = 0; col < list_value.Columns.Count; col++)
            {
                ((Range)sheet.Cells[1, col + 1]).Value2 = list_value.Columns[col].Text;
                for (int row = 0; row < list_value.Items.Count; row++)
                {
                    ((Range)sheet.Cells[row + 2, col + 1]).Value2 = list_value.Items[row].SubItems[col].Text;
                }
            }
            sheet["A1", "B" + rows].Columns.AutoFit();
            // Marking the workbook saved lets Quit close Excel without a save prompt; SaveCopyAs
            // writes the file while leaving the open workbook unchanged.
            book.Saved = true;
            book.SaveCopyAs(path);
            excel.Quit();
        }
    }
}
