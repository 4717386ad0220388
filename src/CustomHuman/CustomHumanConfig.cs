/*
 * Static path fragments and file names for custom human assets, with male variants for the head
 * FBX, eye UV mapping and root folder. Fragments carry their own slashes for plain concatenation,
 * e.g. root_path + fbx_path gives "/Welteria/fbx/". The fields are public static, not const, so
 * any code can reassign them.
 */
namespace CustomHuman
{
    public class CustomHumanConfig
    {
        public static string psd_file_name = "psdData.json";
        public static string body_fbx_dir_name = "/psd_2d_res/";
        public static string face_fbx_name = "/head.fbx";
        public static string face_fbx_name_male = "/head_male.fbx";
        public static string body_png_dir_name = "/body/";

        public static string face_png_folder = "face/";
        public static string face_png_name = "/face.png";

        public static string eye_uv_map_path = "unity_fbx_uv_mapping.txt";
        public static string eye_uv_map_path_male = "unity_fbx_uv_mapping_male.txt";
        public static string eye_uv_dir_name = "/eyes_uv/";

        public static string template_json = "/TemplateRole.json";
        public static string template_icon = "/icon.png";

        public static string root_path = "/Welteria/";
        public static string root_path_male = "/Welteria_male/";
        public static string fbx_path = "fbx/";
        public static string tex_path = "tex/";
        public static string fbx_pianlian_path = "fbx/welteria_res/";
        /// <summary>
        /// Equals fbx_pianlian_path + "eyes_uv/", the same folder eye_uv_dir_name names with
        /// slashes.
        /// </summary>
        public static string eye_uv_path = "fbx/welteria_res/eyes_uv/";
    }
}
