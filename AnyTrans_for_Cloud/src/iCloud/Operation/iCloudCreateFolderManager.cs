/*
 * Creates one folder in iCloud Drive by posting a createFolders request through a NetClient and
 * deserializing the reply into iCloudCreatFolderGetData. The JSON body names the destination
 * folder's drivewsid and a single folder entry with a fresh GUID as clientId. The name is written
 * through SerializerHelper, so it arrives as a properly quoted and escaped JSON string rather than
 * raw text. Any exception is logged and sent to analytics. The method returns null in that case
 * and also when the response is empty.
 */
using AnyTrans_for_Cloud.iCloud.Model;
using GoogleTracing;
using System;
using System.Linq;
using System.Text;
using ToolHelper.Serializa;
using ToolHelper.SysLog;

namespace AnyTrans_for_Cloud.iCloud.Operation
{
  public  class iCloudCreateFolderManager
    {
        public static iCloudCreatFolderGetData CreateDriverFolderInfo(string folderName,string drivewsid, NetClient netclient, string dsid)
        {
            iCloudCreatFolderGetData model = null;

            string host = "p28-drivews.icloud.com";
            string path = string.Format("/createFolders?clientBuildNumber=17AProject84&clientMasteringNumber=17A77&dsid={0}", dsid);

            // Each call generates its own client id, so two requests for the same name are still
            // distinct entries.
            string client_Id = Guid.NewGuid().ToString();
            StringBuilder strBld = new StringBuilder();
            strBld.Append("{\"destinationDrivewsId\":");
            strBld.Append(String.Format("\"{0}\",", drivewsid));
            strBld.Append("\"folders\":[{\"clientId\":");
            strBld.Append(String.Format("\"{0}\",", client_Id));
            strBld.Append("\"name\":");
            strBld.Append(SerializerHelper.SerializerObject(folderName));
            strBld.Append("}]}");

            string requestContent = strBld.ToString();
            try
            {
                string strResult = netclient.POST(requestContent, host, path, true, true);
                if (!String.IsNullOrEmpty(strResult))
                {
                    model = SerializerHelper.DeserializeObject<iCloudCreatFolderGetData>(strResult);
                }
            }
            catch (Exception exp)
            {
                LogMessager.WriteInfo("create icloud folder exception:" + exp.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Error, "Method Name: CreateDriverFolderInfo(); Exception:" + exp.Message);
            }
            return model;
        }
    }
}
