/*
 * Keeps the latest data read back from a device and tells the user interface when any of it
 * changes; it also starts the main window. Each cdc_instance setter stores its value and then
 * calls the handler delegate with the dev_cmd_type code naming what changed, and the subscriber
 * reads the matching property in response. gas_unit and gas_type number measurement units and gas
 * kinds by declaration order. dev_cmd_type gives one-byte command codes grouped by area: firmware
 * update, device, sensor, history records and file system.
 */
using System;
using System.Windows.Forms;

namespace 便携固件升级工具
{
    /// <summary>
    /// One slot per command reply. The value is passed to no one directly; it is only reachable
    /// through the property, after the notification.
    /// </summary>
    internal class cdc_instance
    {
        /// <summary>
        /// Receives the command code whose data just changed. The new value is not passed, so the
        /// subscriber must read the matching property itself.
        /// </summary>
        public delegate void refresh_handler(dev_cmd_type type);

        /// <summary>
        /// Public multicast delegate field. Assigning with = replaces any earlier subscriber, while
        /// += adds another. While it is null, every setter only stores its value.
        /// </summary>
        public refresh_handler handler = null;

        // ---------------------------------------------- 升级指令数据 ----------------------------------------------
        private string s_boot_ver;
        private string s_ota_info;
        private string s_app_info;
        private string s_font_info;
        private string s_res_info;
        private bool s_verify = false;
        private string s_vbat;
        private string s_encrypt_key;
        private bool s_ota_result = false;
        /// <summary>
        /// Every setter in this class stores first and notifies second, so a handler that reads the
        /// property sees the new value. The handler runs synchronously on whatever thread made the
        /// assignment. It fires even when the same value is assigned again.
        /// </summary>
        public string boot_ver {  get { return s_boot_ver; } set { s_boot_ver = value;if(handler != null) { handler(dev_cmd_type.OTA_CMD_GET_BOOT_VER); }; } }
        public string ota_info { get { return s_ota_info; } set { s_ota_info = value; if (handler != null) { handler(dev_cmd_type.OTA_CMD_GET_OTA_INFO); }; } }
        public string app_info { get { return s_app_info; } set { s_app_info = value; if (handler != null) { handler(dev_cmd_type.OTA_CMD_GET_APP_INFO); }; } }
        public string font_info { get { return s_font_info; } set { s_font_info = value; if (handler != null) { handler(dev_cmd_type.OTA_CMD_GET_FONT_INFO); }; } }
        public string res_info { get { return s_res_info; } set { s_res_info = value; if (handler != null) { handler(dev_cmd_type.OTA_CMD_GET_RES_INFO); }; } }
        /// <summary>
        /// Starts false before any reply arrives, which is the same value a negative verification
        /// result would set.
        /// </summary>
        public bool verify { get { return s_verify; } set { s_verify = value; if (handler != null) { handler(dev_cmd_type.OTA_CMD_GET_VERIFY_RESULT); }; } }
        public string vbat { get { return s_vbat; } set { s_vbat = value; if (handler != null) { handler(dev_cmd_type.OTA_CMD_GET_VBATT); }; } }
        public string encrypt_key { get { return s_encrypt_key; } set { s_encrypt_key = value; if (handler != null) { handler(dev_cmd_type.OTA_CMD_GET_ENCRYPT_KEY); }; } }
        /// <summary>
        /// Like verify, this flag starts false, so a read before the first notification cannot be
        /// told apart from a false result.
        /// </summary>
        public bool ota_result { get { return s_ota_result; } set { s_ota_result = value; if (handler != null) { handler(dev_cmd_type.OTA_CMD_GET_OTA_RESULT); }; } }

        // ---------------------------------------------- 升级操作结果 ----------------------------------------------
        private bool s_op_result = false;
        /// <summary>
        /// A single flag and a single notification code, OTA_CMD_REFRESH_OP_RESULT, carry the
        /// outcome of any operation. The subscriber therefore has to know which request it is
        /// waiting on to interpret the flag.
        /// </summary>
        public bool op_result { get { return s_op_result; } set { s_op_result = value; if (handler != null) { handler(dev_cmd_type.OTA_CMD_REFRESH_OP_RESULT); }; } }

        // ---------------------------------------------- 读写设备相关 ----------------------------------------------
        private byte[] s_dev_info = null;
        private string s_dev_state;
        private string s_sen_state;
        private string s_alarm_state;
        private byte[] s_dev_cfg = null;
        private byte[] s_sen_cfg = null;
        public byte[] dev_info { get { return s_dev_info; } set { s_dev_info = value; if (handler != null) { handler(dev_cmd_type.DEV_CMD_GET_INFO); }; } }
        public string dev_state { get { return s_dev_state; } set { s_dev_state = value; if (handler != null) { handler(dev_cmd_type.DEV_CMD_GET_DEV_STATE); }; } }
        public string sen_state { get { return s_sen_state; } set { s_sen_state = value; if (handler != null) { handler(dev_cmd_type.DEV_CMD_GET_SEN_STATE); }; } }
        public string alarm_state { get { return s_alarm_state; } set { s_alarm_state  = value; if (handler != null) { handler(dev_cmd_type.DEV_CMD_GET_ALARM_STATE); }; } }
        /// <summary>
        /// The two configuration buffers notify under different codes: dev_cfg raises
        /// DEV_CMD_GET_CFG_ALL, and sen_cfg raises SEN_CMD_GET_CFG_ALL.
        /// </summary>
        public byte[] dev_cfg { get { return s_dev_cfg; } set { s_dev_cfg = value; if (handler != null) { handler(dev_cmd_type.DEV_CMD_GET_CFG_ALL); }; } }
        public byte[] sen_cfg { get { return s_sen_cfg; } set { s_sen_cfg = value; if (handler != null) { handler(dev_cmd_type.SEN_CMD_GET_CFG_ALL); }; } }
        // ---------------------------------------------- 历史记录相关 ----------------------------------------------
        private uint[] s_his_cnt = null;
        private byte[] s_his_item = null;
        /// <summary>
        /// Notifies with HIS_CMD_GET_ITEM_CNT. The array's length and layout are set by whoever
        /// assigns it; nothing here checks them.
        /// </summary>
        public uint[] his_cnt { get { return s_his_cnt; } set { s_his_cnt = value; if (handler != null) { handler(dev_cmd_type.HIS_CMD_GET_ITEM_CNT); }; } }
        /// <summary>
        /// One buffer serves all four record kinds. A single assignment raises four notifications,
        /// in the order alarm, error, calibration, run. Each handler call sees the same bytes and
        /// must decide for itself whether they belong to its kind.
        /// </summary>
        public byte[] his_item { get { return s_his_item; } set { s_his_item = value; if (handler != null) { handler(dev_cmd_type.HIS_CMD_GET_ALARM_ITEM); handler(dev_cmd_type.HIS_CMD_GET_ERROR_ITEM); handler(dev_cmd_type.HIS_CMD_GET_CAL_ITEM); handler(dev_cmd_type.HIS_CMD_GET_RUN_ITEM); }; } }
        
        // ---------------------------------------------- 文件系统相关 ----------------------------------------------
        private string[] s_file_list = null;
        private string[] s_file_info = null;
        private byte[] s_file_data = null;
        private uint[] s_disk_info = null;
        /// <summary>
        /// Each file-system property raises its own FIL_CMD_GET_* code. file_list and file_info are
        /// string arrays, while file_data stays raw bytes.
        /// </summary>
        public string[] file_list { get { return s_file_list; } set { s_file_list = value; if (handler != null) { handler(dev_cmd_type.FIL_CMD_GET_LIST); }; } }
        public string[] file_info { get { return s_file_info; } set { s_file_info = value; if (handler != null) { handler(dev_cmd_type.FIL_CMD_GET_FILE_INFO); }; } }
        public byte[] file_data {  get { return s_file_data; } set { s_file_data = value; if (handler != null) { handler(dev_cmd_type.FIL_CMD_GET_FILE_DATA); }; } }
        public uint[] disk_info { get { return s_disk_info; } set { s_disk_info = value; if (handler != null) { handler(dev_cmd_type.FIL_CMD_GET_DISK_INFO); }; } }
        // ---------------------------------------------- 快照相关 ----------------------------------------------
        private byte[] s_snap_raw = null;
        /// <summary>
        /// Raw snapshot bytes, announced with DEV_CMD_GET_SNAP.
        /// </summary>
        public byte[] snap_raw { get { return s_snap_raw; } set { s_snap_raw = value; if (handler != null) { handler(dev_cmd_type.DEV_CMD_GET_SNAP); }; } }
    }

    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The STAThread attribute on Main gives the UI thread the single-threaded apartment
            // that Windows Forms and COM objects such as the Excel interfaces need. These two
            // settings must run before any window is created, so they precede Application.Run.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Blocks while pumping messages until main_form closes. Main returns, and the process
            // ends, after that.
            Application.Run(new main_form());
        }
    }

    /// <summary>
    /// Members count up from 0 in declaration order (PPM = 0 through KPPM = 5). GAS_UNIT_MAX is 6,
    /// the number of units before it.
    /// </summary>
    public enum gas_unit
    {
        GAS_UNIT_PPM,                /**< ppm. */
        GAS_UNIT_VOL,                /**< vol% */
        GAS_UNIT_LEL,                /**< %LEL */
        GAS_UNIT_MGM3,               /**< mg/m3 */
        GAS_UNIT_UMOLMOL,            /**< umol/mol */
        GAS_UNIT_KPPM,               /**< kppm */
        GAS_UNIT_MAX                 /**< max */
    }

    public enum gas_type
    {
        /// <summary>
        /// Only UNKNOWN is pinned to 0; each later member takes the previous value plus one. For
        /// example, CO = 1, H2S = 2 and O2 = 20. Inserting or reordering a member shifts the value
        /// of every member after it.
        /// </summary>
        GAS_TYPE_UNKNOWN = 0,        /**< UNKNOWN. */
        GAS_TYPE_CO,                 /**< CO. */
        GAS_TYPE_H2S,                /**< H2S. */
        GAS_TYPE_SO2,                /**< SO2. */
        GAS_TYPE_NO2,                /**< NO2. */
        GAS_TYPE_CL2,                /**< Cl2. */
        GAS_TYPE_CLO2,               /**< ClO2. */
        GAS_TYPE_HCN,                /**< HCN. */
        GAS_TYPE_PH3,                /**< PH3. */
        GAS_TYPE_H2,                 /**< H2. */
        GAS_TYPE_CO2,                /**< CO2. */
        GAS_TYPE_HF,                 /**< HF. */
        GAS_TYPE_NO,                 /**< NO. */
        GAS_TYPE_NH3,                /**< NH3. */
        GAS_TYPE_HCL,                /**< HCl. */
        GAS_TYPE_CH4O,               /**< CH4O. */
        GAS_TYPE_C7H8,               /**< C7H8. */
        GAS_TYPE_BR2,                /**< Br2. */
        GAS_TYPE_COCL2,              /**< COCl2. */
        GAS_TYPE_O3,                 /**< O3. */
        GAS_TYPE_O2,                 /**< O2. */
        GAS_TYPE_CH4,                /**< CH4. */
        GAS_TYPE_EX,                 /**< EX. */
        GAS_TYPE_ETO,                /**< ETO. */
        GAS_TYPE_CH2CHCL,            /**< CH2CHCl. */
        GAS_TYPE_N2H4,               /**< N2H4. */
        GAS_TYPE_CH2CHCN,            /**< CH2CHCN. */
        GAS_TYPE_CHOOH,              /**< CHOOH. */
        GAS_TYPE_HBR,                /**< HBr. */
        GAS_TYPE_CH2O,               /**< CH2O. */
        GAS_TYPE_CH4S,               /**< CH4S. */
        GAS_TYPE_CH3OH,              /**< CH3OH. */
        GAS_TYPE_C2H5OH,             /**< C2H5OH. */
        GAS_TYPE_C4H8,               /**< C4H8. */
        GAS_TYPE_C2H3CL,             /**< C2H3CL. */
        GAS_TYPE_C2H4,               /**< C2H4. */
        GAS_TYPE_C3H6,               /**< C3H6. */
        GAS_TYPE_C4H6O2,             /**< C4H6O2. */
        GAS_TYPE_C3H8O,              /**< C3H8O. */
        GAS_TYPE_C2H4O,              /**< C2H4O. */
        GAS_TYPE_C2H2,               /**< C2H2. */
        GAS_TYPE_CS2,                /**< CS2. */
        GAS_TYPE_C4H6,               /**< C4H6. */
        GAS_TYPE_COS,                /**< COS. */
        GAS_TYPE_C2H6S,              /**< C2H6S. */
        GAS_TYPE_C4H8S,              /**< C4H8S. */
        GAS_TYPE_C2H5OCL,            /**< C2H5OCL. */
        GAS_TYPE_SIH4,               /**< SIH4. */
        GAS_TYPE_F2,                 /**< F2. */
        GAS_TYPE_CHCL3,              /**< CHCL3. */
        GAS_TYPE_ASH3,               /**< ASH3. */
        GAS_TYPE_C3F3N3,             /**< C3F3N3. */
        GAS_TYPE_CCL4,               /**< CCL4. */
        GAS_TYPE_WF6,                /**< WF6. */
        GAS_TYPE_SNCL4,              /**< SNCL4. */
        GAS_TYPE_SO2F2,              /**< SO2F2. */
        GAS_TYPE_CH3SH,              /**< CH3SH. */
        GAS_TYPE_CH3NH2,             /**< CH3NH2. */
        GAS_TYPE_C4H9SH,             /**< C4H9SH. */
        GAS_TYPE_ASF3,               /**< ASF3. */
        GAS_TYPE_ASCL3,              /**< ASCL3. */
        GAS_TYPE_GEH4,               /**< GEH4. */
        GAS_TYPE_H2O2,               /**< H2O2. */
        GAS_TYPE_TICL4,              /**< TICL4. */
        GAS_TYPE_VOC,                /**< VOC. */
        GAS_TYPE_SF6,                /**< SF6. */
        /// <summary>
        /// The five user slots take values 66 to 70, which puts GAS_TYPE_MAX at 71.
        /// </summary>
        GAS_TYPE_USER1,              /**< USER1. */
        GAS_TYPE_USER2,              /**< USER2. */
        GAS_TYPE_USER3,              /**< USER3. */
        GAS_TYPE_USER4,              /**< USER4. */
        GAS_TYPE_USER5,              /**< USER5. */
        /// <summary>
        /// Count marker rather than a gas type; valid types are below it.
        /// </summary>
        GAS_TYPE_MAX
    }

    // 定义命令类型
    public enum dev_cmd_type : byte
    {
        /// <summary>
        /// Backed by byte, so each code fits in one byte. The high nibble groups the codes: 0x0 and
        /// 0x1 are firmware-update gets and sets, 0x2 and 0x3 device, 0x4 and 0x5 sensor, 0x6 and
        /// 0x7 history, and 0x8 and 0x9 files. cdc_instance reuses the get codes as its
        /// notification keys.
        /// </summary>
        OTA_CMD_GET_BOOT_VER = 0x00,             // 获取固件版本
        OTA_CMD_GET_OTA_INFO = 0x01,             // 获取升级固件信息
        OTA_CMD_GET_APP_INFO = 0x02,             // 应用程序信息
        OTA_CMD_GET_FONT_INFO = 0x03,            // 字库信息
        OTA_CMD_GET_RES_INFO = 0x04,             // 资源信息
        OTA_CMD_GET_VERIFY_RESULT = 0x05,        // 固件校验结果
        OTA_CMD_GET_VBATT = 0x06,                // 电池电压
        OTA_CMD_GET_ENCRYPT_KEY = 0x07,          // 密钥
        OTA_CMD_GET_OTA_RESULT = 0x08,           // 获取升级结果

        OTA_CMD_SET_BIN_INFO = 0x10,             // 设置待升级固件信息
        OTA_CMD_SET_ERASE = 0x11,                // 擦写升级存储
        OTA_CMD_SET_SEND_DATA = 0x12,            // 设置升级数据包
        OTA_CMD_SET_VERIFY_DATA = 0x13,          // 设置校验数据包
        OTA_CMD_SET_PROG = 0x14,                 // 编程
        OTA_CMD_SET_VERIFY_PROG = 0x15,          // 校验升级
        /// <summary>
        /// Also serves as the notification key for cdc_instance.op_result.
        /// </summary>
        OTA_CMD_REFRESH_OP_RESULT = 0x16,        // 刷新传输结果
        /// <summary>
        /// No member uses 0x17 to 0x19, so reboot sits apart from the other update codes.
        /// </summary>
        OTA_CMD_SET_REBOOT = 0x1A,               // 重启系统

        DEV_CMD_GET_INFO = 0x20,                 // 获取设备信息
        DEV_CMD_GET_DEV_STATE = 0x21,            // 获取设备状态
        DEV_CMD_GET_SEN_STATE = 0x22,            // 获取传感器状态
        DEV_CMD_GET_ALARM_STATE = 0x23,          // 获取报警状态
        DEV_CMD_GET_CFG_ALL = 0x24,              // 获取设备配置
        DEV_CMD_GET_SNAP = 0x25,                 // 获取数据快照

        DEV_CMD_SET_DEV_ID = 0x30,               // 设置设备ID
        DEV_CMD_SET_DATE_TIME = 0x31,            // 设置时间日期
        DEV_CMD_SET_PUMP_SPEED = 0x32,           // 设置采样泵速度
        DEV_CMD_SET_PUMP_OFF = 0x33,             // 关闭采样泵
        DEV_CMD_SET_PUMP_ON = 0x34,              // 打开采样泵
        DEV_CMD_SET_ACC_PARAM = 0x35,            // 加速度参数
        DEV_CMD_SET_ACC_STEP_CLR = 0x36,         // 加速度阈值
        DEV_CMD_SET_BLE_PARAM = 0x37,            // 蓝牙参数
        DEV_CMD_SET_CFG_ALL = 0x38,              // 设置设备参数
        DEV_CMD_SET_KEY_VALUE = 0x39,            // 按键模拟

        /// <summary>
        /// Sensor configuration is read at 0x40, while the sensor set commands start at 0x50.
        /// </summary>
        SEN_CMD_GET_CFG_ALL = 0x40,              // 获取传感器配置
        SEN_CMD_SET_CFG_ALL = 0x50,              // 设置传感器参数
        SEN_CMD_SET_PORT_PARAM = 0x51,           // 设置单个传感器端口
        SEN_CMD_SET_CAL0 = 0x52,                 // 气体校准
        SEN_CMD_SET_CAL1 = 0x53,                 // 零点校准
        SEN_CMD_SET_CAL2 = 0x54,                 // 用户补偿
        SEN_CMD_SET_CAL3 = 0x55,                 // 恢复出厂

        /// <summary>
        /// The four record reads, 0x61 to 0x64, are all raised together by a single his_item
        /// assignment. The matching clear commands sit 0x10 higher, at 0x70 to 0x73.
        /// </summary>
        HIS_CMD_GET_ITEM_CNT = 0x60,             // 获取记录条数
        HIS_CMD_GET_ALARM_ITEM = 0x61,           // 获取报警记录
        HIS_CMD_GET_ERROR_ITEM = 0x62,           // 获取故障记录
        HIS_CMD_GET_CAL_ITEM = 0x63,             // 获取校准记录
        HIS_CMD_GET_RUN_ITEM = 0x64,             // 获取运行记录
        HIS_CMD_SET_ALARM_CLR = 0x70,            // 清空报警记录
        HIS_CMD_SET_ERROR_CLR = 0x71,            // 清空故障记录
        HIS_CMD_SET_CAL_CLR = 0x72,              // 清空校准记录
        HIS_CMD_SET_RUN_CLR = 0x73,              // 清空运行记录

        FIL_CMD_GET_DISK_INFO = 0x80,            // 存储器信息
        FIL_CMD_GET_LIST = 0x81,                 // 获取目录列表
        FIL_CMD_GET_FILE_INFO = 0x82,            // 获取文件信息
        FIL_CMD_GET_FILE_DATA = 0x83,            // 获取文件数据
        FIL_CMD_SET_FILE_NEW = 0x90,             // 新建文件
        FIL_CMD_SET_FILE_DATA = 0x91,            // 传输文件数据
        FIL_CMD_SET_FILE_DEL = 0x92,             // 删除文件或文件夹
        FIL_CMD_SET_DISK_FORMAT = 0x93           // 格式化存储器
    }
}
