/*
 * Runs an iCloud sign-in dialog. It checks the typed user name and password, then on a background
 * thread tries a stored cookie login and a security check. The result decides the next step:
 * finish the login, open a security-code child window, or show a localized error tip. The
 * one-argument OnLoginCommand sends a typed security code through the client kept in
 * currentCloudAccout, so LoginiCloud must have run first. On success, SecuriteLoginSwitch saves
 * the cookie and account details to the iCloud database, raises LoginSuccesssEvent and closes the
 * child window. WriteUserLoginInfo separately keeps a list of used user names and rewrites a plist
 * file with the current user name and cookie.
 */
using AnyTrans_for_Cloud;
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.iCloud;
using AnyTrans_for_Cloud.iCloud.Model;
using AnyTrans_for_Cloud.Model;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.Validation;
using AnyTrans_for_Cloud.View.ChildWindow.iCloudView;
using ToolHelper.Common;
using ToolHelper.DataBase;
using ToolHelper.Plist;
using ToolHelper.SysLog;
using CloudManagerment;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GoogleTracing;

namespace AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel.iCloudControlViewModel
{
  public class iCLoudLoginViewModel : ViewModelBase
  {
    private string _userName = "";
    private string _pass = "";
    /// <summary>
    /// User names handled by WriteUserLoginInfo. A name already present (compared
    /// case-insensitively) is moved to the end instead of being added twice, and every change runs
    /// on the UI dispatcher.
    /// </summary>
    private List<string> UserLogins = new List<string>();
    public iCLoudLoginControl SigninViewControl;
    /// <summary>
    /// Security-code view created by SecuriteCodeWindow. Once it is set, a failed code submission
    /// reports on this view instead of opening a new window.
    /// </summary>
    private iCloudSecurityCodeControl securityViewControl;
    /// <summary>
    /// Account built by LoginiCloud. It is null until a login attempt runs, and the code-entry
    /// overload of OnLoginCommand does nothing while it or its client is null.
    /// </summary>
    public iCloudAccountModel currentCloudAccout;
    /// <summary>
    /// When true, a user name already in the database may log in again, the stored cookie row is
    /// updated instead of inserted, and the account is not added to the menu list.
    /// </summary>
    public bool isDetailLogin;
    private bool _isActiveWait;
    private ICommand _loginCommand;
    /// <summary>
    /// Stops a second login from starting while one is running. It is cleared on each validation
    /// failure, on the duplicate-account path, and after the background LoginiCloud call returns.
    /// </summary>
    private bool isLogining;

    public string UserName
    {
      get
      {
        return this._userName;
      }
      set
      {
        this._userName = value;
        this.OnPropertyChanged("UserName");
      }
    }

    public string Pass
    {
      get
      {
        return this._pass;
      }
      set
      {
        this._pass = value;
        this.OnPropertyChanged("Pass");
      }
    }

    public bool IsActiveWait
    {
      get
      {
        return this._isActiveWait;
      }
      set
      {
        this._isActiveWait = value;
        this.OnPropertyChanged("IsActiveWait");
      }
    }

    public ICommand LoginCommand
    {
      get
      {
        // Each read builds a new RelayCommand that calls the parameterless OnLoginCommand.
        return (ICommand) new RelayCommand((Action<object>) (param =>
        {
          this.OnLoginCommand();
        }));
      }
      set
      {
        this._loginCommand = value;
        this.OnPropertyChanged("AddCommand");
      }
    }

    /// <summary>
    /// Raised by SecuriteLoginSwitch after the account cookie is cached and before the child window
    /// closes.
    /// </summary>
    public event iCLoudLoginViewModel.LoginSuccesssHandler LoginSuccesssEvent;

    public iCLoudLoginViewModel(iCLoudLoginControl icloudLoginV)
    {
      // Starts with no account; the control is kept so that validation and login errors can be
      // shown on it.
      this.currentCloudAccout = (iCloudAccountModel) null;
      this.SigninViewControl = icloudLoginV;
    }

    /// <summary>
    /// Sends a two-factor code on a worker thread named CloudLoginThread. A result of 0 finishes
    /// through SecuriteLoginSwitch. Any other code is logged to analytics and shown either on the
    /// open code view or, if none exists yet, in a new one that carries the error code.
    /// </summary>
    public void OnLoginCommand(string veryfyCode)
    {
      if (this.currentCloudAccout == null || this.currentCloudAccout.ICloudClient == null)
        return;
      
      Thread thread = new Thread(() =>
      {
        // The wait flag is set from the worker thread and reaches bindings through
        // OnPropertyChanged.
        this.IsActiveWait = true;
        int num = this.currentCloudAccout.ICloudClient.iCloudSecurityLogin(veryfyCode);
        this.IsActiveWait = false;
        if (num == 0)
        {
          ChildWindowManager.GetInstance().CloseChildWindow();
          this.SecuriteLoginSwitch();
          TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.login, EventAction.cloudaccount, LableParameters.iCloud_2FASuccessLable, (Dictionary<string, string>) null, false);
        }
        else
        {
          TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.login, EventAction.cloudaccount, string.Format(LableParameters.FailedLable, (object) num, (object) LableParameters.iCloud_2FAFailedLable), (Dictionary<string, string>) null, false);
          if (this.securityViewControl != null)
          {
            this.securityViewControl.LoginFailedTips(num);
          }else{
            this.SecuriteCodeWindow(true, num);
          }
        }
      });
      thread.Name = "CloudLoginThread";
      thread.Start();
    }

    /// <summary>
    /// Checks the user name first, then the password, and stops at the first failure. The bool
    /// given to SetErrorTipData is true for a user-name error and false for a password error.
    /// </summary>
    public void OnLoginCommand()
    {
      if (this.isLogining)
        return;
      this.isLogining = true;
      UserNameRule userNameRule = new UserNameRule();
      ValidationResult validationResult1 = userNameRule.Validate((object) this.UserName, (CultureInfo) null);
      if (!validationResult1.IsValid)
      {
        if (this.SigninViewControl != null)
          this.SigninViewControl.SetErrorTipData(validationResult1.ErrorContent.ToString(), new bool?(true));
        this.isLogining = false;
      }
      else
      {
        PasswordRule passwordRule = new PasswordRule();
        ValidationResult validationResult2 = passwordRule.Validate((object) this.Pass, (CultureInfo) null);
        if (!validationResult2.IsValid)
        {
          if (this.SigninViewControl != null)
            this.SigninViewControl.SetErrorTipData(validationResult2.ErrorContent.ToString(), new bool?(false));
          this.isLogining = false;
        }
        else if (iCloudDB.getInstence().QueryiCloudUserName(this.UserName, CloudManagerment.CloudManager.UserRealInfo.loginName) != null && !this.isDetailLogin)
        {
          this.isLogining = false;
          ChildWindowManager.GetInstance().CloseChildWindow();
          string content = string.Format(LanguageResManager.GetResourceValue("iCloudLogin_AddFiled_Describe"), (object) this.UserName);
          ToolsHelperView.OpenConfirmWindow(new ChildWindowModel(), ButtonTypeEnum.Ok, LanguageResManager.GetResourceValue("iCloudLogin_AddFiled"), content);
          TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.login, EventAction.cloudaccount, string.Format(LableParameters.FailedLable, (object) "-1", (object) content), (Dictionary<string, string>) null, false);
        }
        else
        {
          // The network login runs off the UI thread. isLogining is cleared only after LoginiCloud
          // returns, so further commands during the attempt are ignored.
          Thread thread = new Thread((ThreadStart) (() =>
          {
            this.IsActiveWait = true;
            this.LoginiCloud();
            this.isLogining = false;
          }))
          {
            Name = "CloudLoginThread"
          };
          thread.Start();
        }
      }
    }

    /// <summary>
    /// A stored cookie is decoded from UTF-8 Base64 bytes and tried first; if it returns 0, the
    /// account is built around this client. SecurityCheckLogin then overwrites num, so the cookie
    /// result only decides which account object is used. A 0 result with a LoginTwoResponse
    /// completes the login; every other case goes to the error mapping below.
    /// </summary>
    public void LoginiCloud()
    {
      int num = -1;
      ToolHelper.SysLog.LogMessager.WriteInfo("Start iCloudLogin.");
      iCloudClient iCloudClient = new iCloudClient(this.UserName, this.Pass);
      iCloudModel iCloudModel = iCloudDB.getInstence().QueryiCloudUserName(this.UserName, CloudManagerment.CloudManager.UserRealInfo.loginName);
      if (iCloudModel != null && iCloudModel.Cookie != null)
      {
        string cookie = ToolHelper.Common.Base64Helper.Base64Decode(Encoding.UTF8.GetString(iCloudModel.Cookie));
        if (!string.IsNullOrEmpty(cookie))
        {
          num = iCloudClient.CookieCloudLogin(cookie);
          if (num == 0)
            this.currentCloudAccout = new iCloudAccountModel(iCloudClient);
        }
      }
      // An account already set, by the cookie path or by a previous call, is kept. Its client is
      // replaced only when the security check returns 0.
      if (this.currentCloudAccout == null)
        this.currentCloudAccout = new iCloudAccountModel(iCloudClient);
      // Stays true unless the login completes. While true, the wait indicator is cleared and num
      // is turned into user feedback; for example, 0 with no LoginTwoResponse falls through to the
      // default iCloud_id_4 message.
      bool flag = true;
      num = iCloudClient.SecurityCheckLogin();
      if (num == 0)
      {
        this.currentCloudAccout.ICloudClient = iCloudClient;
        if (this.currentCloudAccout.ICloudClient != null && this.currentCloudAccout.ICloudClient.LoginTwoResponse != null)
        {
          this.SecuriteLoginSwitch();
          flag = false;
        }
        TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.login, EventAction.cloudaccount, LableParameters.SuccessLable, (Dictionary<string, string>) null, false);
      }
      if (!flag)
        return;
      this.IsActiveWait = false;
      ToolHelper.SysLog.LogMessager.WriteInfo("iCloud Login Reulst:" + (object) num);
      if (this.SigninViewControl != null)
      {
        string content = "";
        // 409 means a security code is required: the code window opens and no error tip is shown.
        // 403 shows the locked-account tip instead.
        if (num == 409)
        {
          this.SecuriteCodeWindow(false, -1);
          TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.login, EventAction.cloudaccount, string.Format(LableParameters.FailedLable, (object) 409, (object) "2FA Securite Code"), (Dictionary<string, string>) null, false);
          return;
        }
        if (num == 403)
        {
          this.SigninViewControl.SetForbidenTipText();
          TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.login, EventAction.cloudaccount, string.Format(LableParameters.FailedLable, (object) 403, (object) LanguageResManager.GetResourceValue("iCloudLogin_View_Account_Locked")), (Dictionary<string, string>) null, false);
          return;
        }
        // Remaining codes map to resource keys. For example, 421 and 402 share codeTips5, and an
        // unlisted code such as 500 falls back to iCloud_id_4.
        if (num == 420)
          content = LanguageResManager.GetResourceValue("iCloudLogin_View_Tips2");
        else if (num == 421 || num == 402)
          content = LanguageResManager.GetResourceValue("iCloudLogin_View_codeTips5");
        else if (num == 401)
          content = LanguageResManager.GetResourceValue("iCloudLogin_View_codeTips4");
        else if (num == 423)
          content = LanguageResManager.GetResourceValue("iCloudLogin_View_Input_Toomany_ErrorCode");
        else if (num == -3)
          content = LanguageResManager.GetResourceValue("iCloudLogin_View_codeTips1");
        else if (num == -4)
          content = LanguageResManager.GetResourceValue("iCloudLogin_View_codeTips2");
        else if (num == -5)
          content = LanguageResManager.GetResourceValue("iCloudLogin_View_codeTips3");
        else
          content = LanguageResManager.GetResourceValue("iCloud_id_4");
        if (num != 403 && num != 409)
        {
          // Shows the chosen text as a user-name tip, then logs the code and text to analytics.
          this.SigninViewControl.SetErrorTipData(content, new bool?(true));
          TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.login, EventAction.cloudaccount, string.Format(LableParameters.FailedLable, (object) num, (object) content), (Dictionary<string, string>) null, false);
        }
      }
    }

    /// <summary>
    /// The cookie is cached first so the account carries its CloudId, when the insert returns a
    /// positive id, before it reaches the menu list and event listeners.
    /// </summary>
    private void SecuriteLoginSwitch()
    {
      ToolHelper.SysLog.LogMessager.WriteInfo("iCloud Login Success!");
      this.UpdateAccountCacheCookie();
      if (!this.isDetailLogin)
        ProgramCaches.getInstence().MenuControlVM.AddiCloudDriveToMyCloudList(this.currentCloudAccout);
      if (this.LoginSuccesssEvent != null)
        this.LoginSuccesssEvent();
      ChildWindowManager.GetInstance().CloseChildWindow();
    }

    /// <summary>
    /// Fills account name, service, email and drive id from LoginTwoResponse, using UserName as the
    /// email when there is none, and adds storage totals when present. It then stores the client
    /// cookie as Base64 text in UTF-8 bytes, the reverse of the decoding in LoginiCloud.
    /// </summary>
    private void UpdateAccountCacheCookie()
    {
      if (this.currentCloudAccout == null)
        return;
      iCloudClient iCloudClient = this.currentCloudAccout.ICloudClient;
      if (iCloudClient == null)
        return;
      ToolHelper.SysLog.LogMessager.WriteInfo("Start get login account info.");
      ProgramCaches programCaches = ProgramCaches.getInstence();
      this.currentCloudAccout.CloudName = "icloud";
      this.currentCloudAccout.CloudService = "icloud";
      if (iCloudClient != null && iCloudClient.LoginTwoResponse != null)
      {
        this.currentCloudAccout.CloudEmail = iCloudClient.LoginTwoResponse.dsInfoModel?.appleId;
        this.currentCloudAccout.CloudDriveId = iCloudClient.LoginTwoResponse.dsInfoModel?.aDsID;
      }
      else
        this.currentCloudAccout.CloudEmail = this.UserName;
      if (iCloudClient != null && iCloudClient.StorageResponse != null)
      {
        iCloudStorageResponse storageResponse = iCloudClient.StorageResponse;
        if (storageResponse.StorageUsageInfo != null)
        {
          this.currentCloudAccout.CloudTotal = storageResponse.StorageUsageInfo.TotalStorageInBytes;
          this.currentCloudAccout.CloudUsed = storageResponse.StorageUsageInfo.UsedStorageInBytes;
        }
      }
      string s = ToolHelper.Common.Base64Helper.Base64Encode(iCloudClient.cookie);
      // An empty encoded cookie writes nothing and leaves CloudId unchanged.
      if (string.IsNullOrEmpty(s))
        return;
      byte[] bytes = Encoding.UTF8.GetBytes(s);
      iCloudModel iCloudModel = new iCloudModel();
      iCloudModel.UserName = this.UserName;
      iCloudModel.Cookie = bytes;
      iCloudModel.DriveId = this.currentCloudAccout.CloudDriveId;
      iCloudModel.CloudEmail = this.currentCloudAccout.CloudEmail;
      iCloudModel.CloudTotal = this.currentCloudAccout.CloudTotal;
      iCloudModel.CloudUsed = this.currentCloudAccout.CloudUsed;
      // Account_name is empty when no app user info is available.
      iCloudModel.Account_name = CloudManagerment.CloudManager.UserRealInfo != null ? CloudManagerment.CloudManager.UserRealInfo.loginName : "";
      if (!this.isDetailLogin)
      {
        int num = iCloudDB.getInstence().InsertiCloudData(iCloudModel);
        // A non-positive insert result is treated as failure, and CloudId keeps its previous
        // value.
        if (num <= 0)
          return;
        this.currentCloudAccout.CloudId = num;
      }
      else
        ToolHelper.DataBase.iCloudDB.getInstence().UpdateiCloudLoginCookie(iCloudModel);
    }

    public void WriteUserLoginInfo(string cookie)
    {
      string loginItem = (string) null;
      try
      {
        // A lookup that throws is treated as a name not yet in the list.
        if (this.UserLogins.Count > 0)
          loginItem = this.UserLogins.Find((Predicate<string>) (u => u.ToLower() == this.UserName.ToLower()));
      }
      catch
      {
        loginItem = (string) null;
      }
      if (loginItem == null)
      {
        if (System.Windows.Application.Current != null)
          System.Windows.Application.Current.Dispatcher.Invoke((Action) (() => this.UserLogins.Add(this.UserName)));
      }
      else if (System.Windows.Application.Current != null)
        System.Windows.Application.Current.Dispatcher.Invoke((Action) (() =>
        {
          this.UserLogins.Remove(loginItem);
          this.UserLogins.Add(loginItem);
        }));
      Dictionary<string, object> dictionary = new Dictionary<string, object>();
      // Existing plist entries are loaded so keys not set below survive the rewrite. The old file
      // is deleted before writing, and errors from reading or deleting are ignored.
      string iCloudLoginFilePath = CommonTools.GetiCloudLoginFilePath();
      if (File.Exists(iCloudLoginFilePath))
      {
        try
        {
          try
          {
            object obj = PListReadWrite.readPlist(iCloudLoginFilePath);
            if (obj != null)
              dictionary = obj as Dictionary<string, object>;
          }
          catch
          {
          }
          File.Delete(iCloudLoginFilePath);
        }
        catch
        {
        }
      }
      List<object> objectList = new List<object>();
      foreach (string key in this.UserLogins)
        objectList.Add((object) key);
      // modified is refreshed on every write, createTime is set only when missing, and userName
      // and Cookie are always overwritten.
      if (dictionary.ContainsKey("modified"))
        dictionary["modified"] = (object) DateTime.Now;
      else
        dictionary.Add("modified", (object) DateTime.Now);
      if (!dictionary.ContainsKey("createTime"))
        dictionary.Add("createTime", (object) DateTime.Now);
      if (dictionary.ContainsKey("userName"))
        dictionary["userName"] = (object) this.UserName;
      else
        dictionary.Add("userName", (object) this.UserName);
      if (dictionary.ContainsKey("Cookie"))
        dictionary["Cookie"] = (object) cookie;
      else
        dictionary.Add("Cookie", (object) cookie);
      // A failed write is only logged, so the caller gets no error.
      try
      {
        PListReadWrite.writeBinary((object) dictionary, iCloudLoginFilePath);
      }
      catch
      {
        ToolHelper.SysLog.LogMessager.WriteInfo("Write Login.dat Failed.");
      }
    }

    /// <summary>
    /// Closes the current child window, then builds the code control on the UI dispatcher. Using
    /// this view model as its DataContext lets the typed code reach this instance and its
    /// currentCloudAccout. The optional error code shows a tip for a failed submission.
    /// </summary>
    private void SecuriteCodeWindow(bool isErrorLogin = false, int errorcode = -1)
    {
      ChildWindowManager.GetInstance().CloseChildWindow();
      System.Windows.Application.Current.Dispatcher.Invoke((Action) (() =>
      {
        iCloudSecurityCodeControl child = new iCloudSecurityCodeControl();
        if (isErrorLogin)
          child.LoginFailedTips(errorcode);
        this.securityViewControl = child;
        child.DataContext = (object) this;
        ChildWindowManager.GetInstance().OpenChildWindow((Control) child, false);
      }));
    }

    /// <summary>
    /// Parameterless callback type used by LoginSuccesssEvent.
    /// </summary>
    public delegate void LoginSuccesssHandler();
  }
}
