/*
 * Runs two repeating heartbeat coroutines for a multi-player room. One posts the room heartbeat
 * over HTTP every 3 seconds; the other sends a KLink heartbeat every 20 seconds. Each Start method
 * stores the coroutine handle that its matching End method stops. MutlLinking is a static flag
 * that other classes read to decide whether to forward device changes.
 */
using CloudInteractive;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CdMsg;

namespace MultPlayer
{
    public class MultPlayerHelper : MonoBehaviour
    {
        static MultPlayerHelper instance;
        /// <summary>
        /// 当前是否开启了多人模式
        /// </summary>
        public static bool MutlLinking;

        Coroutine multCoroutine;
        Coroutine klinkCoroutine;
        /// <summary>
        /// 获取单例.
        /// </summary>
        /// <returns>单例对象.</returns>
        public static MultPlayerHelper GetInstance()
        {
            if (instance == null)
            {
                instance = FindObjectOfType<MultPlayerHelper>();
            }
            return instance;
        }

        /// <summary>
        /// 开启多人模式心跳
        /// </summary>
        public void StartHeartBeat(string roomId, string userId, string psw, bool isOwner)
        {
            // isOwner is not passed on; the HTTP loop receives only the room, user and password.
            multCoroutine = StartCoroutine(ConnectBeatsCheck(roomId, userId, psw));
        }

        /// <summary>
        /// 关闭多人模式心跳
        /// </summary>
        public void EndHeartBeat()
        {
            // Stopping is skipped if no heartbeat was started, and the stored handle is not
            // cleared afterwards.
            if (multCoroutine != null)
            {
                StopCoroutine(multCoroutine);
            }
        }

        /// <summary>
        /// A single WaitForSeconds instance is reused for every iteration instead of one per wait.
        /// </summary>
        WaitForSeconds forSecondsHttp = new WaitForSeconds(3f);
        IEnumerator ConnectBeatsCheck(string roomId, string userId, string psw)
        {
            while (true)
            {
                // With an empty room id the loop keeps ticking but sends nothing; the response
                // callback is empty, so results are ignored.
                if (!string.IsNullOrEmpty(roomId))
                {
                    MultPlayerHttp.Heartbeat(userId, roomId, psw, (a) => { });
                }
                yield return forSecondsHttp;
            }
        }

        /// <summary>
        /// 开启klink心跳
        /// </summary>
        public void StartKlinkHeartBeat(string roomId, string userId, string psw, bool isOwner)
        {
            // Only the room id and owner flag reach the KLink loop; userId and psw are not used.
            klinkCoroutine = StartCoroutine(ConnectKlinkBeatsCheck(roomId, isOwner));
        }

        /// <summary>
        /// 关闭klink心跳
        /// </summary>
        public void EndKlinkHeartBeat()
        {
            if (klinkCoroutine != null)
            {
                StopCoroutine(klinkCoroutine);
            }
        }

        WaitForSeconds forSecondsKlink = new WaitForSeconds(20);
        IEnumerator ConnectKlinkBeatsCheck(string roomId, bool isOwner)
        {
            while (true)
            {
                if (!string.IsNullOrEmpty(roomId))
                {
                    KLink.GetInstance().SendHeartBeatMsg(roomId, isOwner);
                }
                yield return forSecondsKlink;
            }
        }
    }
}
