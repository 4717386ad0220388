/*
 * Packs cross-process requests into text and sends them to another top-level window as a
 * WM_COPYDATA message, or raises them locally through OnSendMsg when the global config does not
 * ask for a split process. DoProcessCall builds a newline-separated call string, and the two
 * message helpers pass raw text. All three end in SendData, which does not look up windows and
 * depends on the handle its caller passes. Each receiving window is found by its exact title
 * through FindWindow.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

namespace CdMsg
{
    public class ProcessSender : MonoBehaviour
    {
        static ProcessSender instance;
        const UInt16 IPC_VER = 1;
        const UInt16 IPC_CMD_GF_SOCKET = 1;
        const UInt16 IPC_SUB_GF_SOCKET_SEND = 1;
        const int IPC_SUB_GF_CLIENT_READY = 1;

        const int WM_SYSCOMMAND = 0x112;
        const int SC_RESTORE = 0xF120;
        public String receiver;
        IntPtr rcvWnd = IntPtr.Zero;
        IntPtr priveniaRcvWnd = IntPtr.Zero;
        const uint WM_COPYDATA = 0x004A;
        /// <summary>
        /// The handle for the receiver title is kept once a non-zero one is found; while the window
        /// is missing, every access searches again.
        /// </summary>
        public IntPtr RcvWnd
        {
            get
            {
                if (rcvWnd == IntPtr.Zero)
                {
                    rcvWnd = WindowsTools.FindWindow(null, receiver);
                }
                return rcvWnd;
            }
        }
        /// <summary>
        /// Unlike RcvWnd, this searches on every access, so each message costs a FindWindow call
        /// and a restarted receiver window is picked up.
        /// </summary>
        private IntPtr PriveniaRcvWnd
        {
            get
            {
                priveniaRcvWnd = WindowsTools.FindWindow(null, "PriveniaLiveForPriveniaYTechVirtualTool_7075BDC8-641D-4623-A893-F0FB31DD6A6B");
                return priveniaRcvWnd;
            }
        }

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, int wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// The first access takes whichever ProcessSender the scene holds and marks its GameObject
        /// to survive scene loads.
        /// </summary>
        public static ProcessSender Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = UnityEngine.Object.FindObjectOfType<ProcessSender>();
                    DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }

        const int IPC_CMD_GF_CONTROL = 0x0002;

        const int IPC_BUFFER = 10240;


        public MsgOperatorEvent OnSendMsg;

        public void DoProcessCall(FunCall call)
        {
            if (string.IsNullOrEmpty(call.className) || string.IsNullOrEmpty(call.MethodName))
            {
                return;
            }
            var msgTypeStr = MsgType.Call.ToString();
            String paramStr = "";
            if (call.parameters != null)
            {
                paramStr = Newtonsoft.Json.JsonConvert.SerializeObject(call.parameters);
            }
            // For MultPlayerManager.SetPlaybackDevice in namespace MultPlayer the text is
            // "CallMultPlayer\nMultPlayerManager\nSetPlaybackDevice\n" followed by the JSON
            // parameter array; nothing separates the message type name from the namespace.
            string str = msgTypeStr + call.Namespace + "\n" + call.className + "\n" + call.MethodName + "\n" + paramStr;

            if (Config.GlobalOtherConfig.IsSplit)
            {
                SendData(RcvWnd, (int)FucType.SendMessage, str);
            }
            else
            {
                OnSendMsg?.Invoke(str, MsgSource.Local);
            }
        }

        public bool DoProcessPriveniaMsg(string msg)
        {
            return SendData(PriveniaRcvWnd, (int)FucType.PriveniaRoomMsg, msg);
        }

        public bool DoProcessFentaroLiveMsg(string msg)
        {
            return SendData(PriveniaRcvWnd, (int)FucType.FentaroLiveAppMsg, msg);
        }

        private bool SendData(IntPtr rcvWnd, int msgType, String str)
        {
            // False is returned only here. Once the handle is non-zero the result is true even if
            // the send throws, and in that case the exception is logged.
            if (rcvWnd == IntPtr.Zero)
            {
                return false;
            }
            try
            {
                // The trailing "\0" gives the receiver a null-terminated UTF-8 string, and cbData
                // counts it: "ab" becomes 3 bytes.
                byte[] strByte = Encoding.UTF8.GetBytes(str + "\0");
                var data = Marshal.AllocHGlobal(2 * strByte.Length);
                Marshal.Copy(strByte, 0, data, strByte.Length);
                COPYDATASTRUCT cdata;
                cdata.lpData = data;
                // dwData carries the FucType value so the receiver can tell message kinds apart;
                // wParam carries this process's window handle.
                cdata.dwData = (IntPtr)msgType;
                cdata.cbData = strByte.Length;
                SendMessage(rcvWnd, WM_COPYDATA, (int)WindowsTools.ThisWnd, ref cdata);
                // SendMessage blocks until the receiver has handled WM_COPYDATA, so the buffer can
                // be freed as soon as it returns.
                Marshal.FreeHGlobal(data);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
            return true;
        }
    }
}
