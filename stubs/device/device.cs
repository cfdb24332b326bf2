// 便携气体检测仪的替身（stand-in for the gas detector）：打开给定的串口路径，按 main_form 的帧格式
// （1 字节命令码，2 字节小端长度，负载）应答每一帧。读取指令用这里保存的值，设置指令按规则改变它们。
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using 便携固件升级工具;
using static 便携固件升级工具.dev_cmd_type;

static class device
{
    static SerialPort port;
    static uint[] his_cnt = { 3, 1, 2, 5 };    // 报警、故障、校准、运行
    static byte[] image = new byte[0];
    static uint bin_len, bin_sum;
    static bool verified = false;
    static byte ota_result = 0;
    static Dictionary<dev_cmd_type, byte[]> values = new Dictionary<dev_cmd_type, byte[]>
    {
        { OTA_CMD_GET_BOOT_VER, text("BOOT V1.0.3") },
        { OTA_CMD_GET_OTA_INFO, text("OTA 0 bytes") },
        { OTA_CMD_GET_APP_INFO, text("APP V2.1.0") },
        { OTA_CMD_GET_FONT_INFO, text("FONT GB2312") },
        { OTA_CMD_GET_RES_INFO, text("RES V1.2") },
        { OTA_CMD_GET_VERIFY_RESULT, new byte[] { 1 } },
        { OTA_CMD_GET_VBATT, text("3.95V") },
        { OTA_CMD_GET_ENCRYPT_KEY, text("00112233") },
        { DEV_CMD_GET_INFO, new byte[] { 0x47, 0x44, 0x01, 0x04 } },
        { DEV_CMD_GET_DEV_STATE, text("正常") },
        { DEV_CMD_GET_SEN_STATE, text("CO:0 ppm") },
        { DEV_CMD_GET_ALARM_STATE, text("无报警") },
        { DEV_CMD_GET_CFG_ALL, new byte[] { 0, 0 } },
        { DEV_CMD_GET_SNAP, new byte[] { 0x10, 0x20, 0x30 } },
        { SEN_CMD_GET_CFG_ALL, new byte[] { 1, (byte)gas_type.GAS_TYPE_CO, (byte)gas_unit.GAS_UNIT_PPM } },
        { HIS_CMD_GET_ALARM_ITEM, new byte[] { 0xA1 } },
        { HIS_CMD_GET_ERROR_ITEM, new byte[] { 0xE1 } },
        { HIS_CMD_GET_CAL_ITEM, new byte[] { 0xC1 } },
        { HIS_CMD_GET_RUN_ITEM, new byte[] { 0xB1 } },
        { FIL_CMD_GET_DISK_INFO, numbers(4096, 1024) },
        { FIL_CMD_GET_LIST, text("log.txt\0cfg.bin") },
        { FIL_CMD_GET_FILE_INFO, text("log.txt\0" + "128") },
        { FIL_CMD_GET_FILE_DATA, text("hello") },
    };

    static byte[] text(string s) { return Encoding.UTF8.GetBytes(s); }
    static byte[] numbers(params uint[] n) { return n.SelectMany(BitConverter.GetBytes).ToArray(); }
    static uint sum(byte[] data) { uint s = 0; foreach (byte b in data) s += b; return s; }

    static void Main(string[] args)
    {
        port = new SerialPort(args[0], 115200, Parity.None, 8, StopBits.One);
        port.Open();
        List<byte> rx = new List<byte>();
        while (true)
        {
            rx.Add((byte)port.ReadByte());
            if (rx.Count >= 3 && rx.Count == 3 + rx[1] + (rx[2] << 8))
            {
                answer((dev_cmd_type)rx[0], rx.Skip(3).ToArray());
                rx.Clear();
            }
        }
    }

    static void reply(dev_cmd_type cmd, byte[] data)
    {
        byte[] frame = new byte[] { (byte)cmd, (byte)data.Length, (byte)(data.Length >> 8) }.Concat(data).ToArray();
        port.Write(frame, 0, frame.Length);
    }

    static void answer(dev_cmd_type cmd, byte[] data)
    {
        bool ok = Enum.IsDefined(typeof(dev_cmd_type), cmd);    // 未知命令应答 0，其余设置指令应答 1
        switch (cmd)
        {
            case DEV_CMD_SET_CFG_ALL: values[DEV_CMD_GET_CFG_ALL] = data; break;
            case SEN_CMD_SET_CFG_ALL: values[SEN_CMD_GET_CFG_ALL] = data; break;
            case HIS_CMD_SET_ALARM_CLR:
            case HIS_CMD_SET_ERROR_CLR:
            case HIS_CMD_SET_CAL_CLR:
            case HIS_CMD_SET_RUN_CLR: his_cnt[cmd - HIS_CMD_SET_ALARM_CLR] = 0; break;
            case HIS_CMD_GET_ITEM_CNT: reply(cmd, numbers(his_cnt)); return;
            case OTA_CMD_GET_OTA_RESULT: reply(cmd, new byte[] { ota_result }); return;
            // 升级：信息记下长度和校验和，擦除清空缓冲，数据按偏移写入，校验比对长度和校验和，编程在校验通过后才成功
            case OTA_CMD_SET_BIN_INFO:
                bin_len = BitConverter.ToUInt32(data, 0);
                bin_sum = BitConverter.ToUInt32(data, 4);
                break;
            case OTA_CMD_SET_ERASE:
                image = new byte[bin_len];
                verified = false;
                ota_result = 0;
                break;
            case OTA_CMD_SET_SEND_DATA:
                uint offset = BitConverter.ToUInt32(data, 0);
                ok = offset + data.Length - 4 <= image.Length;
                if (ok)
                {
                    Array.Copy(data, 4, image, offset, data.Length - 4);
                }
                break;
            case OTA_CMD_SET_VERIFY_PROG:
                verified = ok = image.Length == bin_len && sum(image) == bin_sum;
                break;
            case OTA_CMD_SET_PROG:
                ok = verified;
                ota_result = (byte)(verified ? 1 : 0);
                break;
            default:
                if (values.ContainsKey(cmd))
                {
                    reply(cmd, values[cmd]);
                    return;
                }
                break;
        }
        reply(cmd, new byte[] { (byte)(ok ? 1 : 0) });
    }
}
