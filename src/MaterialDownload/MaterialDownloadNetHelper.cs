/*
 * Posts form-encoded requests to a material service and hands the parsed results back to Unity's
 * main thread. In MaterialDownloadNetHelper, InitBaseParams fills a shared set of user, token,
 * version and device fields, and UpdateDetailParameters adds kpn, subBiz and optional ids.
 * SendHttpInfo writes both sets into the request body before it returns and reads the reply
 * asynchronously. GetTotalInfo requests brief listings and the public GetDetailInfoResponse
 * requests details for given ids. Private parsers turn the JSON into MaterialDownloadBriefInfo or
 * MaterialDownloadDetailInfo and pass it, or null on failure, through Loom.QueueOnMainThread.
 * MDRequestHelper offers the same transport and parsing for callers that supply their own URL and
 * parameters.
 */
using UnityEngine;
using LitJson;
using System.Text;
using System;
using System.Net;
using System.IO;
using System.Collections.Generic;

namespace MaterialDownload
{
    public class MaterialDownloadNetHelper
    {
        private static MaterialDownloadNetHelper m_NetHelper;
        /// <summary>
        /// Created on first call and reused afterwards; both parameter dictionaries belong to this
        /// one object, so every request built through it shares them.
        /// </summary>
        public static MaterialDownloadNetHelper Instance()
        {
            if (m_NetHelper == null)
            {
                m_NetHelper = new MaterialDownloadNetHelper();
            }
            return m_NetHelper;
        }

        /// <summary>
        /// In test mode the live PC type goes to one staging host and every other type to a second
        /// host. Outside test mode all types go to the production host.
        /// </summary>
        private string GetRequestUrl(ObsaTo.MaterialKpnType kpnType)
        {
            if (AppManager.MDManager.IsTestMode())
            {
                if (kpnType == ObsaTo.MaterialKpnType.FENTARO_APP_LIVE_PC)
                {
                    return "http://material-staging.example";

                }
                else
                {
                    return "http://material-staging2.example";
                }
            }
            else
            {
                return "https://material-api.example";
            }
        }

        /// <summary>
        /// Empty rather than null when no user data is present, so InitBaseParams can skip the
        /// field.
        /// </summary>
        public string UserId
        {
            get
            {
                string userId = string.Empty;
                if (Login.UserData.Data != null && Login.UserData.Data.user != null)
                {
                    userId = Login.UserData.Data.user.id;
                }
                return userId;
            }
        }

        /// <summary>
        /// Same rule as UserId, and it also stays empty when the user exists but has no token.
        /// </summary>
        public string ApiSt
        {
            get
            {
                string apiSt = string.Empty;
                if (Login.UserData.Data != null && Login.UserData.Data.user != null && Login.UserData.Data.user.stToken != null)
                {
                    apiSt = Login.UserData.Data.user.stToken;
                }
                return apiSt;
            }
        }

        /// <summary>
        /// Clears and rebuilds the shared base set on every call, so values from an earlier request
        /// never carry over. userId, the token and appver are added only when known; the client,
        /// device, language and platform fields are always added.
        /// </summary>
        private void InitBaseParams(string groupName)
        {
            baseParameters.Clear();
            if (!String.IsNullOrEmpty(UserId))
            {
                baseParameters.Add("userId", UserId);
            }
            // The session token goes under one of two keys chosen by AppVar.IsNewPriveniaLive, and
            // it is only sent when a token exists.
            if (!String.IsNullOrEmpty(ApiSt))
            {
                if (AppVar.IsNewPriveniaLive)
                {
                    baseParameters.Add("fenrelin.live.mate_st", ApiSt);
                }
                else
                {
                    baseParameters.Add("fentaro.midground.api_st", ApiSt);
                }
            }
            if (AppManager.AppVersion.CurrentAppVersion != null)
            {
                baseParameters.Add("appver", AppManager.AppVersion.CurrentAppVersion.AppVersionStr);
            }
            
            baseParameters.Add("c", "FentaRo");
            // Unity's SystemInfo.deviceUniqueIdentifier identifies this machine to the service.
            baseParameters.Add("did", SystemInfo.deviceUniqueIdentifier);
            baseParameters.Add("language", "zh-CN");
            baseParameters.Add("kpf", "WINDOWS_PC");
        }

        #region GetTotalInfo

        /// <summary>
        /// Both dictionaries must be filled before SendHttpInfo, which serialises them
        /// synchronously. Passing null ids leaves the ids field out, and the callback later
        /// receives a MaterialDownloadBriefInfo or null.
        /// </summary>
        public void GetTotalInfo(string groupName, ObsaTo.MaterialKpnType kpnType, Action<System.Object> totalInfoCallBack)
        {
            InitBaseParams(groupName);
            UpdateDetailParameters(kpnType, null);
            SendHttpInfo(GetRequestUrl(kpnType) + "/rest/zt/material/briefs", baseParameters, detailParameters, GetTotalInfoResponse, totalInfoCallBack);
        }

        #endregion

        /// <summary>
        /// Clears, then refills the set. ids is sent only when non-empty, and kpn with subBiz only
        /// for the two known types, so any other kpn type sends neither.
        /// </summary>
        private void UpdateDetailParameters(ObsaTo.MaterialKpnType kpnType, string ids)
        {
            detailParameters.Clear();
            if (!String.IsNullOrEmpty(ids))
            {
                detailParameters.Add("ids", ids);
            }
            if (kpnType == ObsaTo.MaterialKpnType.FENTARO_APP_LIVE_PC)
            {
                detailParameters.Add("kpn", "FENTARO_APP.LIVE.PC");
                detailParameters.Add("subBiz", "VIRTUAL_LIVE");
            }
            else if (kpnType == ObsaTo.MaterialKpnType.FENTARO_APP)
            {
                detailParameters.Add("kpn", "FENTARO_APP");
                detailParameters.Add("subBiz", "VUP_AR_GIFT");
            }
        }

        #region GetDetailInfoResponse

        /// <summary>
        /// Builds an array literal from ids: each id is followed by a comma, and the last character
        /// is removed before the closing bracket, so 3 and 7 become "[3,7]". With no ids the
        /// removed character is the opening bracket, leaving "]".
        /// </summary>
        public void GetDetailInfoResponse(Action<System.Object> detailInfoCallBack, ObsaTo.MaterialKpnType kpnType, params int[] ids)
        {
            StringBuilder idsStr = new StringBuilder();
            idsStr.Append("[");
            foreach (int id in ids)
            {
                idsStr.Append(id.ToString());
                idsStr.Append(",");
            }
            idsStr.Remove(idsStr.Length - 1, 1);
            idsStr.Append("]");

            UpdateDetailParameters(kpnType, idsStr.ToString());
            InitBaseParams(null);

            SendHttpInfo(GetRequestUrl(kpnType) + "/rest/zt/material/multi", baseParameters, detailParameters, GetDetailInfoResponse, detailInfoCallBack);
        }

        /// <summary>
        /// Runs on the response thread. An empty reply or a parse error becomes a null result, so
        /// callers must handle null; unlike the brief parser, it checks no success flag.
        /// </summary>
        private void GetDetailInfoResponse(Action<System.Object> detailInfoCallBack, string response)
        {

            try
            {
                if (!String.IsNullOrEmpty(response))
                {
                    MaterialDownloadDetailInfo detailInfo = JsonMapper.ToObject<MaterialDownloadDetailInfo>(response);
                    Loom.QueueOnMainThread(detailInfoCallBack, detailInfo);
                }
                else
                {
                    Loom.QueueOnMainThread(detailInfoCallBack, null);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.ToString());
                Loom.QueueOnMainThread(detailInfoCallBack, null);
            }
        }

        #endregion

        #region GetTotalInfoResponse

        /// <summary>
        /// Delivers the brief info only when IsSuccess is true, and only after Init has run on it.
        /// A failed status, an empty reply or an exception all deliver null.
        /// </summary>
        private void GetTotalInfoResponse(Action<System.Object> totalInfoCallBack, string response)
        {
            try
            {
                if (!String.IsNullOrEmpty(response))
                {
                    var briefInfo = JsonMapper.ToObject<MaterialDownloadBriefInfo>(response);
                    if (briefInfo.IsSuccess())
                    {
                        briefInfo.Init();
                        Loom.QueueOnMainThread(totalInfoCallBack, briefInfo);
                    }
                    else
                    {
                        Loom.QueueOnMainThread(totalInfoCallBack, null);
                    }
                }
                else
                {
                    Loom.QueueOnMainThread(totalInfoCallBack, null);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.ToString());
                Loom.QueueOnMainThread(totalInfoCallBack, null);
            }
        }

        #endregion

        /// <summary>
        /// Shared request state, rebuilt by InitBaseParams and UpdateDetailParameters before each
        /// send and read only while SendHttpInfo builds the body.
        /// </summary>
        Dictionary<string, string> baseParameters = new Dictionary<string, string>();
        Dictionary<string, string> detailParameters = new Dictionary<string, string>();
        /// <summary>
        /// callback is one of the parsers and callback2 the caller's handler, which the parser
        /// receives as its first argument. An unreachable network, a thrown exception and a failed
        /// response all call callback with null. The unreachable case does so synchronously, before
        /// any request is made.
        /// </summary>
        public void SendHttpInfo(string url, Dictionary<string, string> parameters,
            Dictionary<string, string> extParameters, Action<Action<System.Object>, string> callback, Action<System.Object> callback2)
        {
            try
            {
                if (!GameUtils.NetReachable())
                {
                    Debug.LogError("SendHttpInfo fail net not reachable");
                    callback(callback2, null);
                    return;
                }
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                if (request != null)
                {
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    // The using statement covers only the if that follows, so the body stream is
                    // closed once the parameters are written and before BeginGetResponse.
                    using (Stream requestStream = request.GetRequestStream())
                    if (parameters != null && parameters.Count > 0)
                    {
                        StringBuilder requestParams = new StringBuilder();
                        // index only ever moves from 0 to 1; it decides whether the next pair
                        // needs a leading "&".
                        int index = 0;
                        foreach (string key in parameters.Keys)
                        {
                            if (index > 0)
                            {
                                // Values are form-encoded, so "&", "=", "+" and non-ASCII
                                // characters reach the server as they are.
                                requestParams.AppendFormat("&{0}={1}", key, WebUtility.UrlEncode(parameters[key]));
                            }
                            else
                            {
                                requestParams.AppendFormat("{0}={1}", key, WebUtility.UrlEncode(parameters[key]));
                                index++;
                            }
                        }
                        // Extra parameters are appended only inside this block, so they are sent
                        // only when the base set is non-empty.
                        if (extParameters != null && extParameters.Count > 0)
                        {
                            foreach (string key in extParameters.Keys)
                            {
                                if (index > 0)
                                {
                                    requestParams.AppendFormat("&{0}={1}", key, WebUtility.UrlEncode(extParameters[key]));
                                }
                                else
                                {
                                    requestParams.AppendFormat("{0}={1}", key, WebUtility.UrlEncode(extParameters[key]));
                                    index++;
                                }
                            }
                        }
                        // WebUtility.UrlEncode produces only ASCII characters, so ASCII encoding
                        // keeps every byte of the encoded values.
                        byte[] requestBytes = Encoding.ASCII.GetBytes(requestParams.ToString());
                        requestStream.Write(requestBytes, 0, requestBytes.Length);
                        // Only parameter names are logged, so the token value does not appear in
                        // the log.
                        Debug.Log("MaterialDownloadManager SendMessage request url:" + url + "," + "params:" + string.Join(",", new List<string>(parameters.Keys).ToArray()));
                    }

                    // This callback runs off the main thread, which is why the parsers pass
                    // results on through Loom.QueueOnMainThread.
                    request.BeginGetResponse(delegate (IAsyncResult responseResult)
                    {
                        try
                        {
                            // The request travels as the async state and is recovered here to end
                            // the call. EndGetResponse throws on error statuses, and the catch
                            // turns that into a null result.
                            HttpWebRequest webRequest = responseResult.AsyncState as HttpWebRequest;
                            HttpWebResponse response = webRequest.EndGetResponse(responseResult) as HttpWebResponse;
                            Stream responseStream = response.GetResponseStream();
                            StreamReader streamReader = new StreamReader(responseStream, Encoding.UTF8);
                            string responseText = streamReader.ReadToEnd();
                            streamReader.Close();
                            response.Close();
                            callback(callback2, responseText);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError(ex.ToString());
                            callback(callback2, null);
                        }

                    }, request);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.ToString());
                callback(callback2, null);
            }
        }
    }

    /// <summary>
    /// Uses the same POST transport as MaterialDownloadNetHelper, but the caller supplies the URL
    /// and both parameter sets, so it keeps no shared request state.
    /// </summary>
    public class MDRequestHelper
    {
        private static MDRequestHelper m_NetHelper;
        public static MDRequestHelper Instance()
        {
            if (m_NetHelper == null)
            {
                m_NetHelper = new MDRequestHelper();
            }
            return m_NetHelper;
        }

        #region GetDetailInfoResponse

        /// <summary>
        /// Parses the reply as detail info; the caller's callback gets the result, or null, on the
        /// main thread.
        /// </summary>
        public void SendDetailHttpInfo(string url, Dictionary<string, string> parameters, Dictionary<string, string> extParameters,  Action<System.Object> callback)
        {
            SendHttpInfo(url ,parameters, extParameters, GetDetailInfoResponse,callback);
        }

        #endregion

        #region GetTotalInfoResponse

        /// <summary>
        /// Parses the reply as brief info, delivering it only when IsSuccess holds and null
        /// otherwise.
        /// </summary>
        public void SendBriefHttpInfo(string url, Dictionary<string, string> parameters, Dictionary<string, string> extParameters, Action<System.Object> callback)
        {
            SendHttpInfo(url, parameters, extParameters, GetTotalInfoResponse, callback);
        }

        #endregion

        private void GetDetailInfoResponse(Action<System.Object> detailInfoCallBack, string response)
        {

            try
            {
                if (!string.IsNullOrEmpty(response))
                {
                    MaterialDownloadDetailInfo detailInfo = JsonMapper.ToObject<MaterialDownloadDetailInfo>(response);
                    Loom.QueueOnMainThread(detailInfoCallBack, detailInfo);
                }
                else
                {
                    Loom.QueueOnMainThread(detailInfoCallBack, null);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.ToString());
                Loom.QueueOnMainThread(detailInfoCallBack, null);
            }
        }

        private void GetTotalInfoResponse(Action<System.Object> totalInfoCallBack, string response)
        {
            try
            {
                if (!string.IsNullOrEmpty(response))
                {
                    var briefInfo = JsonMapper.ToObject<MaterialDownloadBriefInfo>(response);
                    if (briefInfo.IsSuccess())
                    {
                        briefInfo.Init();
                        Loom.QueueOnMainThread(totalInfoCallBack, briefInfo);
                    }
                    else
                    {
                        Loom.QueueOnMainThread(totalInfoCallBack, null);
                    }
                }
                else
                {
                    Loom.QueueOnMainThread(totalInfoCallBack, null);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.ToString());
                Loom.QueueOnMainThread(totalInfoCallBack, null);
            }
        }

        /// <summary>
        /// Behaves like MaterialDownloadNetHelper.SendHttpInfo, except that an unreachable network
        /// calls back with null without logging.
        /// </summary>
        public void SendHttpInfo(string url, Dictionary<string, string> parameters,
            Dictionary<string, string> extParameters, Action<Action<System.Object>, string> callback, Action<System.Object> callback2)
        {
            try
            {
                if (!GameUtils.NetReachable())
                {
                    callback(callback2, null);
                    return;
                }
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                if (request != null)
                {
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    // As in the other helper, the stream is closed after the body is written and
                    // before the response is requested.
                    using (Stream requestStream = request.GetRequestStream())
                    if (parameters != null && parameters.Count > 0)
                    {
                        StringBuilder requestParams = new StringBuilder();
                        int index = 0;
                        foreach (string key in parameters.Keys)
                        {
                            if (index > 0)
                            {
                                requestParams.AppendFormat("&{0}={1}", key, WebUtility.UrlEncode(parameters[key]));
                            }
                            else
                            {
                                requestParams.AppendFormat("{0}={1}", key, WebUtility.UrlEncode(parameters[key]));
                                index++;
                            }
                        }
                        if (extParameters != null && extParameters.Count > 0)
                        {
                            foreach (string key in extParameters.Keys)
                            {
                                if (index > 0)
                                {
                                    requestParams.AppendFormat("&{0}={1}", key, WebUtility.UrlEncode(extParameters[key]));
                                }
                                else
                                {
                                    requestParams.AppendFormat("{0}={1}", key, WebUtility.UrlEncode(extParameters[key]));
                                    index++;
                                }
                            }
                        }
                        byte[] requestBytes = Encoding.ASCII.GetBytes(requestParams.ToString());
                        requestStream.Write(requestBytes, 0, requestBytes.Length);
                        Debug.Log("MaterialDownloadManager SendMessage request url:" + url + "," + "params:" + string.Join(",", new List<string>(parameters.Keys).ToArray()));
                    }

                    // The reply is read on a background thread; the parsers move the result to the
                    // main thread.
                    request.BeginGetResponse(delegate (IAsyncResult responseResult)
                    {
                        try
                        {
                            HttpWebRequest webRequest = responseResult.AsyncState as HttpWebRequest;
                            HttpWebResponse response = webRequest.EndGetResponse(responseResult) as HttpWebResponse;
                            Stream responseStream = response.GetResponseStream();
                            StreamReader streamReader = new StreamReader(responseStream, Encoding.UTF8);
                            string responseText = streamReader.ReadToEnd();
                            streamReader.Close();
                            response.Close();
                            callback(callback2, responseText);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError(ex.ToString());
                            callback(callback2, null);
                        }

                    }, request);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.ToString());
                callback(callback2, null);
            }
        }
    }
}
