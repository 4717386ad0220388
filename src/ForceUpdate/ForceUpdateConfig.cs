/*
 * Compile-time constants for update requests: product name, language code, test and online base
 * addresses, a form-encoded content type, the POST method, and a channel name.
 */
namespace ForceUpdate {
    public class ForceUpdateConfig {
        public const string app_product_name    = "FENTARO_APP.LIVE.PC";
        public const string app_language        = "zh-CN";
        public const string request_test_url    = "https://test.api.example";
        public const string request_online_url  = "https://api.example";
        public const string request_contentType = "application/x-www-form-urlencoded";
        public const string request_method      = "POST";

        public const string app_channel = "FentaRo";
    }
}
