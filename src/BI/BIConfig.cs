using UnityEngine;


namespace BI
{
    /// <summary>
    /// BI配置信息
    /// </summary>
    public class BIConfig
    {
        /// <summary>
        /// 产品标示
        /// </summary>
        public const string app_product_name = "FENTARO_APP.LIVE.PC";

        /// <summary>
        /// 内部发布渠道
        /// </summary>
        public const string app_channel = "FentaRo";

        /// <summary>
        /// 语言
        /// </summary>
        public const string app_language = "zh-CN";

        /// <summary>
        /// 平台
        /// </summary>
        public const Platform app_platform = Platform.WINDOWS_PC;

        /// <summary>
        /// 客户端版本信息的数值
        /// </summary>
        public const int app_version_code = 1;

        /// <summary>
        /// 请求url
        /// </summary>
        public const string request_url = "https://log-sdk.example/rest/wd/common/log/collect/misc2";

        /// <summary>
        /// 请求头
        /// </summary>
        public const string request_pre_contentType = "multipart/form-data; boundary=----";

        /// <summary>
        /// 请求头
        /// </summary>
        public const string request_pre_boundary = "----WebKitFormBoundarytDuint";

        /// <summary>
        /// 请求头
        /// </summary>
        public const string request_referer = "https://component.example/docs/weblogger-demo/";

        /// <summary>
        /// 请求头
        /// </summary>
        public const string request_method = "POST";

        /// <summary>
        /// 请求头
        /// </summary>
        public const string request_content_disposition = "Content-Disposition: form-data; ";

        /// <summary>
        /// Joined after request_content_disposition to name each multipart form part, e.g.
        /// Content-Disposition: form-data; name="common".
        /// </summary>
        public const string common_json_name = "name=\"common\"";

        public const string logs_json_name = "name=\"logs\"";
        public const string time_zone = "GMT+08:00"; //时区
        /// <summary>
        /// Placeholder field name in the serialized event JSON, paired with replace_new_value; must
        /// match the ElementPackage member name exactly or the rename finds nothing.
        /// </summary>
        public const string replace_old_value = "paramsReplaceXXX";
        public const string replace_new_value = "params";

        //心跳埋点间隔（秒）
        public const int heart_beat_frequency = 120;

        //人脸检测埋点心跳间隔（秒）
        public const int check_face_heart_beat_frequency = 60;

        //运行环境检测埋点心跳间隔（秒）
        public const int check_env_heart_beat_frequency = 600;

        /// <summary>
        /// 未登录状态下的用户id
        /// </summary>
        public const string default_userId = "UnLoginUser";
    }
}
