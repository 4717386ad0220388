/*
 * Compile-time string constants for a multipart POST upload request: product name, staging and
 * live targets, content-type and boundary prefixes, a referer, and one replacement pair.
 */
using Google.Protobuf;
using UnityEngine;

namespace Main.BugLog
{
    public class FentaRoServerReportConfig
    {
        public const string app_product_name = "FENTARO_APP.LIVE.PC";
        public const string request_test_url = "https://api-staging.example/rest/pc-client/live/mate/file/upload";
        public const string request_online_url = "https://api.example/rest/pc-client/live/mate/file/upload";
        public const string request_pre_contentType = "multipart/form-data;charset=UTF-8; boundary=----";
        public const string request_pre_boundary = "----WebKitFormBoundarytDuint";
        public const string request_referer = "https://component.example/docs/weblogger-demo/";
        public const string request_method = "POST";
        /// <summary>
        /// Equals the name of BI.ElementPackage's paramsReplaceXXX field; replace_new_value is the
        /// text paired with it.
        /// </summary>
        public const string replace_old_value = "paramsReplaceXXX";
        public const string replace_new_value = "host-name";
    }
}
