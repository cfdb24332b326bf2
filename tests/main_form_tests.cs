/*
 * Drives main_form directly with xUnit, with no message loop, so the tests call the timer handler
 * themselves through pump. Serial tests act as the device on the other end of a pseudo-terminal
 * pair: read_frame takes the form's requests and reply answers them. Messages the form would show
 * are collected in said instead of blocking in a dialog. Tests that need no port feed frames
 * straight into receive or set cdc fields.
 */
using MiniExcelLibs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static 便携固件升级工具.dev_cmd_type;

namespace 便携固件升级工具
{
    // 串口测试用 tests/run.sh 建立的伪终端对：程序端 TEST_PORT_APP，本测试扮演设备，在 TEST_PORT_DEV
    public class main_form_tests
    {
        /// <summary>
        /// Static, so the device end is opened once and shared by every test in the class.
        /// </summary>
        static SerialPort device;
        /// <summary>
        /// xUnit makes a new instance per test, so each test starts with an empty list.
        /// </summary>
        List<string> said = new List<string>();

        main_form make(bool open)
        {
            main_form form = new main_form();
            form.message = text => { said.Add(text); return DialogResult.OK; };
            if (open)
            {
                if (device == null)
                {
                    device = new SerialPort(Environment.GetEnvironmentVariable("TEST_PORT_DEV"), 115200);
                    device.ReadTimeout = 5000;
                    device.Open();
                }
                // Drops bytes left over from earlier tests so read_frame sees only this test's
                // frames.
                device.DiscardInBuffer();
                form.cmb_port.Text = Environment.GetEnvironmentVariable("TEST_PORT_APP");
                // The form's timer starts but never ticks without a message loop; bytes are read
                // only in pump.
                form.btn_open_Click(null, null);
            }
            return form;
        }

        static byte[] frame(dev_cmd_type cmd, params byte[] data)
        {
            return new byte[] { (byte)cmd, (byte)data.Length, (byte)(data.Length >> 8) }.Concat(data).ToArray();
        }

        static byte[] read_frame()
        {
            byte[] head = Enumerable.Range(0, 3).Select(i => (byte)device.ReadByte()).ToArray();
            // The payload length comes from header bytes 1 and 2; each ReadByte throws after the 5
            // s timeout if nothing comes.
            return head.Concat(Enumerable.Range(0, head[1] + (head[2] << 8)).Select(i => (byte)device.ReadByte())).ToArray();
        }

        static void reply(dev_cmd_type cmd, params byte[] data)
        {
            device.Write(frame(cmd, data), 0, data.Length + 3);
        }

        // 轮询程序的端口，直到条件成立
        static void pump(main_form form, Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Gives up after 5 s without failing; the assertions that follow report the failure.
            while (!done() && watch.ElapsedMilliseconds < 5000)
            {
                form.timer_read_Tick(null, EventArgs.Empty);
                // Gives the pseudo-terminal time to deliver bytes between polls.
                Thread.Sleep(5);
            }
        }

        static string row(main_form form, dev_cmd_type type)
        {
            return form.list_value.Items[type.ToString()].SubItems[1].Text;
        }

        [Fact]
        public void window_shows_each_notified_value()
        {
            main_form form = make(false);
            // Setting a cdc field is enough to update its row; no frame is involved.
            form.cdc.boot_ver = "V1.0";
            form.cdc.dev_info = new byte[] { 0x01, 0xAB };
            Assert.Equal("V1.0", row(form, OTA_CMD_GET_BOOT_VER));
            Assert.Equal("01 AB", row(form, DEV_CMD_GET_INFO));
            // A value that was never set shows as an empty string.
            Assert.Equal("", row(form, HIS_CMD_GET_ITEM_CNT));
        }

        [Fact]
        public void command_goes_out_and_replies_reach_rows()
        {
            main_form form = make(true);
            form.cmb_cmd.SelectedItem = DEV_CMD_SET_CFG_ALL;
            form.txt_payload.Text = "01 0a";
            form.btn_send_Click(null, null);
            // Expects DEV_CMD_SET_CFG_ALL's code 0x38, length 2, 0 and the two parsed bytes.
            Assert.Equal(new byte[] { 0x38, 2, 0, 0x01, 0x0A }, read_frame());
            reply(OTA_CMD_GET_BOOT_VER, Encoding.UTF8.GetBytes("V2"));
            // The two replies may arrive in one read, which exercises frame splitting in receive.
            reply(DEV_CMD_SET_CFG_ALL, 1);
            // Waits for the second reply's row, so the first has been decoded by then too.
            pump(form, () => row(form, OTA_CMD_REFRESH_OP_RESULT) != "");
            Assert.Equal("V2", row(form, OTA_CMD_GET_BOOT_VER));
            Assert.Equal("True", row(form, OTA_CMD_REFRESH_OP_RESULT));
        }

        [Fact]
        public void split_frame_lands_once()
        {
            main_form form = make(false);
            int count = 0;
            form.cdc.handler += type => count++;
            byte[] first = frame(OTA_CMD_GET_VBATT, Encoding.UTF8.GetBytes("3.9V"));
            // Header plus one of four payload bytes is not a full frame, so the handler is not
            // called.
            form.receive(first.Take(4).ToArray());
            Assert.Equal(0, count);
            // The rest of the first frame and a whole second frame in one chunk yield two decodes.
            form.receive(first.Skip(4).Concat(frame(DEV_CMD_GET_SNAP, 7)).ToArray());
            Assert.Equal(2, count);
            Assert.Equal("3.9V", row(form, OTA_CMD_GET_VBATT));
            Assert.Equal("07", row(form, DEV_CMD_GET_SNAP));
        }

        [Fact]
        public void replies_decode_by_kind()
        {
            main_form form = make(false);
            // Any non-zero first byte reads as true, so 2 gives True.
            form.receive(frame(OTA_CMD_GET_VERIFY_RESULT, 2));
            // Two little-endian numbers, 1 and 256.
            form.receive(frame(FIL_CMD_GET_DISK_INFO, 1, 0, 0, 0, 0, 1, 0, 0));
            form.receive(frame(FIL_CMD_GET_LIST, Encoding.UTF8.GetBytes("a.txt\0b")));
            Assert.Equal("True", row(form, OTA_CMD_GET_VERIFY_RESULT));
            Assert.Equal("1, 256", row(form, FIL_CMD_GET_DISK_INFO));
            Assert.Equal("a.txt, b", row(form, FIL_CMD_GET_LIST));
            // 设置指令只有首字节为 1 才算成功
            form.receive(frame(SEN_CMD_SET_CAL0, 2));
            Assert.Equal("False", row(form, OTA_CMD_REFRESH_OP_RESULT));
            form.receive(frame(SEN_CMD_SET_CAL0, 1));
            Assert.Equal("True", row(form, OTA_CMD_REFRESH_OP_RESULT));
        }

        [Fact]
        public void history_reply_goes_to_kind_last_asked()
        {
            main_form form = make(true);
            dev_cmd_type[] kinds = { HIS_CMD_GET_ALARM_ITEM, HIS_CMD_GET_ERROR_ITEM, HIS_CMD_GET_CAL_ITEM, HIS_CMD_GET_RUN_ITEM };
            // With no history asked for yet, the reply is dropped from every row.
            form.receive(frame(HIS_CMD_GET_ALARM_ITEM, 0xA1));
            Assert.All(kinds, kind => Assert.Equal("", row(form, kind)));
            form.cmb_cmd.SelectedItem = HIS_CMD_GET_CAL_ITEM;
            form.btn_send_Click(null, null);
            // Consumes the request so it does not stay in the device's input.
            read_frame();
            form.receive(frame(HIS_CMD_GET_CAL_ITEM, 0xC1));
            Assert.Equal(new[] { "", "", "C1", "" }, kinds.Select(kind => row(form, kind)));
        }

        [Fact]
        public void refused_open_send_and_upgrade_say_why()
        {
            main_form form = make(false);
            form.cmb_port.Text = "/nonexistent/port";
            // The failed open leaves the port null, so the send and the upgrade below both report
            // it.
            form.btn_open_Click(null, null);
            form.btn_send_Click(null, null);
            form.upgrade(new byte[10]);
            Assert.StartsWith("端口打开失败", said[0]);
            Assert.Equal(new[] { "端口未打开", "端口未打开" }, said.Skip(1));
            form = make(true);
            form.txt_payload.Text = "01 zz";
            // A bad token stops before anything is written, so the device end stays empty.
            form.btn_send_Click(null, null);
            Thread.Sleep(100);
            Assert.Equal("数据不是十六进制字节: 01 zz", said.Last());
            Assert.Equal(0, device.BytesToRead);
        }

        // 本测试扮演设备：应答每一步，step_fails 那一步答 0
        List<byte[]> run_upgrade(byte[] image, dev_cmd_type step_fails)
        {
            main_form form = make(true);
            List<byte[]> frames = new List<byte[]>();
            form.upgrade(image);
            // Runs until the form reports either completion or failure.
            while (said.Count == 0)
            {
                frames.Add(read_frame());
                // Echoes the step's code with 1, or 0 for the chosen step; decode treats it as a
                // set-command result.
                reply((dev_cmd_type)frames.Last()[0], (byte)(frames.Last()[0] == (byte)step_fails ? 0 : 1));
                // Waits until the form sends its next step or shows a message.
                pump(form, () => device.BytesToRead > 0 || said.Count > 0);
            }
            return frames;
        }

        [Fact]
        public void upgrade_sends_image_step_by_step()
        {
            byte[] image = Enumerable.Range(0, 600).Select(i => (byte)(i * 7)).ToArray();
            // DEV_CMD_GET_INFO is never an upgrade step, so no step fails.
            List<byte[]> frames = run_upgrade(image, DEV_CMD_GET_INFO);
            // 600 bytes need three data packets of 256, 256 and 88 bytes.
            dev_cmd_type[] steps = { OTA_CMD_SET_BIN_INFO, OTA_CMD_SET_ERASE, OTA_CMD_SET_SEND_DATA, OTA_CMD_SET_SEND_DATA, OTA_CMD_SET_SEND_DATA, OTA_CMD_SET_VERIFY_PROG, OTA_CMD_SET_PROG, OTA_CMD_SET_REBOOT };
            Assert.Equal(steps.Select(s => (byte)s), frames.Select(f => f[0]));
            uint sum = (uint)image.Sum(b => b);
            // The info payload is the length 600 and then the byte sum, both little-endian.
            Assert.Equal(BitConverter.GetBytes(600u).Concat(BitConverter.GetBytes(sum)), frames[0].Skip(3));
            byte[] sent = new byte[600];
            foreach (byte[] f in frames.Where(f => f[0] == (byte)OTA_CMD_SET_SEND_DATA))
            {
                // Each data frame carries its offset in bytes 3 to 6 and the image bytes from byte
                // 7.
                Array.Copy(f, 7, sent, BitConverter.ToInt32(f, 3), f.Length - 7);
            }
            Assert.Equal(image, sent);
            Assert.Equal(new[] { "升级完成" }, said);
        }

        [Fact]
        public void upgrade_stops_at_failed_step()
        {
            List<byte[]> frames = run_upgrade(new byte[300], OTA_CMD_SET_ERASE);
            // Only info and erase are sent; the form stops after erase's 0.
            Assert.Equal(2, frames.Count);
            Assert.Equal(new[] { "升级失败: OTA_CMD_SET_ERASE" }, said);
            Thread.Sleep(100);
            // Nothing more is written after the failure.
            Assert.Equal(0, device.BytesToRead);
        }

        [Fact]
        public void export_writes_rows_to_xlsx()
        {
            main_form form = make(false);
            form.cdc.boot_ver = "V1";
            form.cdc.dev_cfg = new byte[] { 0x01, 0x02 };
            form.cdc.his_cnt = new uint[] { 3 };
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            form.export(path);
            // Without a header row, MiniExcel keys each row by column letter; this maps the
            // command name in A to the value in B.
            var rows = MiniExcel.Query(path).Cast<IDictionary<string, object>>().ToDictionary(r => (string)r["A"], r => r["B"]);
            Assert.Equal("数值", rows["命令"]);
            Assert.Equal(form.list_value.Items.Count + 1, rows.Count);
            Assert.Equal("V1", rows["OTA_CMD_GET_BOOT_VER"]);
            Assert.Equal("01 02", rows["DEV_CMD_GET_CFG_ALL"]);
            // Stays the string "3" because column B was set to text before the values were
            // written.
            Assert.Equal("3", rows["HIS_CMD_GET_ITEM_CNT"]);
        }
    }
}
