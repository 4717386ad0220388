using Google.Protobuf;
using UnityEngine;

namespace BI
{
    public class IdentityPackage
    {
        public string device_id;
        /// <summary>
        /// 主站uid
        /// </summary>
        public string user_id;
    }
    public class AppPackage
    {
        /// <summary>
        /// platform 平台
        /// </summary>
        public Platform platform;
        /// <summary>
        /// 语言
        /// </summary>
        public string language;
        /// <summary>
        /// 应用包标识
        /// </summary>
        public string channel;
        /// <summary>
        /// 应用版本号
        /// </summary>
        public string version_name;
        /// <summary>
        /// 应用内部版本号
        /// </summary>
        public int version_code;
        /// <summary>
        /// 包名
        /// </summary>
        public string package_name;
        /// <summary>
        /// 产品名称
        /// </summary>
        public string product_name;
    }
    /// <summary>
    /// Both packages start null and are not created here.
    /// </summary>
    public class CommonPackage
    {
         public AppPackage app_package;
         public IdentityPackage identity_package;
    }
    /// <summary>
    /// Plain fields with no defaults: common_package stays null and the numbers stay 0 until set.
    /// </summary>
    public class ReportEventBase
    {
        public long client_timestamp;
        public string time_zone;
        public CommonPackage common_package;
        public long client_increment_id;
    }
    public class ElementPackage
    {
        /// <summary>
        /// 点击行为、模块曝光等
        /// </summary>
        public string action;
        /// <summary>
        /// 区分界面上不同功能相同模块或按钮（唯一id)
        /// </summary>
        public string paramsReplaceXXX;
    }
}
