/*
 * Builds Facebook GET requests, either to list albums, videos or the items named by fileInfo, or
 * to fetch one item's details, and returns the raw HttpResponse without parsing it. Each method
 * casts the generic token to string and returns null after logging if the result is null or empty.
 * Otherwise it picks a field list and gets a base URL from FacebookUtilities. It then appends
 * access_token, fields and, in one case, limit as a query string, and sends a GET after calling
 * TimeOutSet(10000). SearchFile can also follow a paging URL, while SearchFileTraverse builds the
 * same listing without limit or paging.
 */
using System;
using System.Collections.Generic;
using System.Text;

using HttpLib;

using Facebookdll.FacebookUrl;
using ToolHelper.SysLog;

namespace Facebookdll.FacebookOperation
{
    /// <summary>
    /// 搜索 Facebook 上的文件，包括图片，视频
    /// </summary>
    public sealed class FacebookSearchFiles
    {
        /// <summary>
        /// 共有函数，搜索Facebook 上的文件
        /// </summary>
        /// <typeparam name="T">Token</typeparam>
        /// <param name="t">传入的Token</param>
        /// <param name="fileInfo">搜索的文件</param>
        /// <param name="limit">返回结果中返回数据的大小</param>
        /// <param name="next_page_token">搜索的下一页的Token</param>
        /// <returns>搜索返回的HttpResoponse。文档：https://developers.facebook.com/docs/graph-api/reference/v3.0/me/albums#sort</returns>
        public HttpResponse SearchFile<T>(T t, string fileInfo, int limit = 10, string next_page_token = null)
        {
            // Any T other than string, or a null or empty string, gives null here, so the method
            // logs and returns null without sending a request; callers must handle a null
            // response.
            string _token = t as string;
            if(String.IsNullOrEmpty(_token))
            {
                LogMessager.WriteInfo("Facebook search file token is null");
                return null;
            }

            string url = "";

            // A non-null next_page_token is requested as the complete URL, so fileInfo and limit
            // are ignored and no token or fields are added on this path.
            if(next_page_token != null)
            {
                url = next_page_token;
            }
            else
            {
                string _field = "";

                // The special value root becomes albums with album fields, facebook_videos keeps
                // its name and gets video fields, and any other value goes to ListUrl with photo
                // fields.
                if (fileInfo == "root")
                {
                    fileInfo = "albums";
                    _field = "id,count,cover_photo,created_time,description,type,updated_time,name";
                }
                else if (fileInfo == "facebook_videos")
                {
                    _field = "id,created_time,updated_time,source";
                }
                else
                {
                    _field = "id,name,created_time,updated_time,link,images";
                }

                FacebookUtilities _facebookUrl = new FacebookUtilities();
                url = _facebookUrl.ListUrl(fileInfo);
                Dictionary<string, string> _param = new Dictionary<string, string>();

                _param.Add("access_token", _token);
                _param.Add("fields", _field);
                _param.Add("limit", limit.ToString());

                // Example: token abc, fileInfo root and limit 10 give
                // access_token=abc&fields=id,count,...,name&limit=10 once the trailing ampersand
                // is cut; values are appended exactly as given.
                string _pstr = "";

                if (_param != null && _param.Count > 0)
                {
                    StringBuilder builder = new StringBuilder();
                    foreach (string key in _param.Keys)
                    {
                        builder.Append(key);
                        builder.Append("=");
                        builder.Append(_param[key]);
                        builder.Append("&");
                    }
                    _pstr = builder.ToString();
                    // Drops the last character, which is the ampersand added after the final pair;
                    // the dictionary holds three entries at this point, so the string is never
                    // empty when it is trimmed.
                    _pstr = _pstr.Substring(0, _pstr.Length - 1);
                }

                if (!String.IsNullOrEmpty(_pstr))
                {
                    url = string.Format("{0}?{1}", url, _pstr);
                }
            }

            // A new client is created for each call, and TimeOutSet receives 10000 before the
            // request is sent; the response goes back to the caller unparsed.
            HttpReqNetClient _hr = new HttpReqNetClient(url, "GET");
            _hr.TimeOutSet(10000);
            return _hr.GetHttpResponse("");
        }

        /// <summary>
        /// 共有方法，搜索 Facebook 用户的 文件信息
        /// </summary>
        /// <typeparam name="T">Token</typeparam>
        /// <param name="t">传入的Token</param>
        /// <param name="fileInfo">文件的 ID</param>
        /// <returns></returns>
        public HttpResponse SearchFileInfo<T>(T t, string fileInfo)
        {
           
            // Same token rule as SearchFile: a non-string or empty token is logged and null is
            // returned.
            string _token = t as string;
            if(string.IsNullOrEmpty(_token))
            {
                LogMessager.WriteInfo("Facebook Search fileInfo token is null.");
                return null;
            }

            string url = "";
            FacebookUtilities _fu = new FacebookUtilities();
            // Base URL for the single item named by fileInfo, queried with photo fields and no
            // limit parameter.
            url = _fu.PhotoinfoUrl(fileInfo);

            string _field = "id,name,created_time,updated_time,link,images";

            Dictionary<string, string> _params = new Dictionary<string, string>();

            _params.Add("access_token", _token);
            _params.Add("fields", _field);

            string _pstr = "";

            if (_params != null && _params.Count > 0)
            {
                StringBuilder builder = new StringBuilder();
                foreach (string key in _params.Keys)
                {
                    builder.Append(key);
                    builder.Append("=");
                    builder.Append(_params[key]);
                    builder.Append("&");
                }
                _pstr = builder.ToString();
                _pstr = _pstr.Substring(0, _pstr.Length - 1);
            }

            if (!String.IsNullOrEmpty(_pstr))
            {
                url = String.Format("{0}?{1}", url, _pstr);
            }

            HttpReqNetClient _searchFileInfoRequest = new HttpReqNetClient(url, "GET");
            _searchFileInfoRequest.TimeOutSet(10000);
            return _searchFileInfoRequest.GetHttpResponse("");
        }

        /// <summary>
        /// 搜索功能的共有方法，搜索的是相簿中的照片的名字
        /// </summary>
        /// <typeparam name="T">Token</typeparam>
        /// <param name="t">传入的Token</param>
        /// <param name="fileInfo">照片的名字</param>
        /// <returns>搜索返回的 Http Response</returns>
        public HttpResponse SearchFileTraverse<T>(T t, string fileInfo)
        {
            string _token = t as string;
            if (String.IsNullOrEmpty(_token))
            {
                LogMessager.WriteInfo("Facebook search file token is null");
                return null;
            }

            // Same root and facebook_videos mapping as SearchFile, but no limit or next_page_token
            // is used, so this request does not set the page size.
            string _field = "";

            if (fileInfo == "root")
            {
                fileInfo = "albums";
                _field = "id,count,cover_photo,created_time,description,type,updated_time,name";
            }
            else if (fileInfo == "facebook_videos")
            {
                _field = "id,created_time,updated_time,source";
            }
            else
            {
                _field = "id,name,created_time,updated_time,link,images";
            }

            FacebookUtilities _facebookUrl = new FacebookUtilities();
            string _url = _facebookUrl.ListUrl(fileInfo);

            Dictionary<string, string> _param = new Dictionary<string, string>();
            _param.Add("access_token", _token);
            _param.Add("fields", _field);

            string _pstr = "";

            if (_param != null && _param.Count > 0)
            {
                StringBuilder builder = new StringBuilder();
                foreach (string key in _param.Keys)
                {
                    builder.Append(key);
                    builder.Append("=");
                    builder.Append(_param[key]);
                    builder.Append("&");
                }
                _pstr = builder.ToString();
                _pstr = _pstr.Substring(0, _pstr.Length - 1);
            }

            if (!String.IsNullOrEmpty(_pstr))
            {
                _url = String.Format("{0}?{1}", _url, _pstr);
            }

            // Sends the request and returns the response as SearchFile does; moving through later
            // pages is left to the caller.
            HttpReqNetClient _hr = new HttpReqNetClient(_url, "GET");
            _hr.TimeOutSet(10000);
            return _hr.GetHttpResponse("");
        }

    }
}
