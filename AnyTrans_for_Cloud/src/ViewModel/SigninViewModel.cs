/*
 * Drives the sign-in and sign-up screens: it holds the bound field values, validates input, and
 * runs each cloud login or registration call on its own background thread. A login result flows
 * into CommonLoginMethod. On success, LoginSuccessSwitch and LoadCloudOthers prepare the cached
 * menu, favorite and history view models. SwitchToMainCloudView then animates the main window, and
 * its completion handler swaps in the cloud view. On failure, the error state that CloudManager
 * keeps is read, shown on the view or turned into a two-factor screen, and then cleared.
 * Remembered accounts come from UserLoginDB, and their stored passwords are decrypted with AES
 * before they fill the form.
 */
using CloudManagerment;
using GoogleTracing;
using ToolHelper.AESManager;
using ToolHelper.DataBase;
using AnyTrans_for_Cloud.Model;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.Validation;
using AnyTrans_for_Cloud.View.LoginView;
using ToolHelper.SyncToolHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AnyTrans_for_Cloud.ViewModel
{
    /// <summary>
    /// Methods that touch bound collections or controls marshal onto the UI thread with
    /// Dispatcher.Invoke. They skip that work when Application.Current is null.
    /// </summary>
    public class SigninViewModel : ViewModelBase
    {
        /// <summary>
        /// Both view references are assigned from outside and may stay null, so every use checks
        /// them before calling into the view.
        /// </summary>
        public SigninView SigninViewControl = null;
        public SignupView SignupViewControl = null;
        /// <summary>
        /// Only chooses the analytics event: true reports a non-2FA login as _AutoLogin instead of
        /// _Login.
        /// </summary>
        public bool AutoSignin = false;

        private string _userName = "";
        private string _pass = "";
        private string _regUserName = "";
        private string _regPass = "";
        private string _regConfirmPass = "";
        private string _email = "";
        private bool _isRememberMe = false;

        private Visibility _userHistoryVisibility = Visibility.Collapsed;

        /// <summary>
        /// Backs the remembered-user popup. It is cleared, filled and trimmed only inside
        /// Dispatcher.Invoke blocks.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<UserModel> _userLoginList = new System.Collections.ObjectModel.ObservableCollection<UserModel>();
        private bool _isActiveWait = false;

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                OnPropertyChanged("UserName");
            }
        }

        public string Pass
        {
            get { return _pass; }
            set
            {
                _pass = value;
                OnPropertyChanged("Pass");
            }
        }

        public string RegUserName
        {
            get { return _regUserName; }
            set
            {
                _regUserName = value;
                OnPropertyChanged("RegUserName");
            }
        }

        public string RegPass
        {
            get { return _regPass; }
            set
            {
                _regPass = value;
                OnPropertyChanged("RegPass");
            }
        }

        public string RegConfirmPass
        {
            get { return _regConfirmPass; }
            set
            {
                _regConfirmPass = value;
                OnPropertyChanged("RegConfirmPass");
            }
        }

        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                OnPropertyChanged("Email");
            }
        }

        public bool IsRememberMe
        {
            get { return _isRememberMe; }
            set
            {
                _isRememberMe = value;
                OnPropertyChanged("IsRememberMe");
            }
        }

        public Visibility UserHistoryVisibility
        {
            get { return _userHistoryVisibility; }
            set
            {
                _userHistoryVisibility = value;
                OnPropertyChanged("UserHistoryVisibility");
            }
        }

        public bool IsActiveWait
        {
            get { return _isActiveWait; }
            set
            {
                _isActiveWait = value;
                OnPropertyChanged("IsActiveWait");
            }
        }

        private ICommand _loginCommand;
        /// <summary>
        /// Each read of the getter builds a new RelayCommand that calls the parameterless
        /// OnLoginCommand, so the validated login path runs on every execution.
        /// </summary>
        public ICommand LoginCommand
        {
            get
            {
                return new RelayCommand(delegate(object param) { OnLoginCommand(); });
            }
            set
            {
                _loginCommand = value;
                base.OnPropertyChanged("AddCommand");
            }
        }

        private ICommand _createAccountCommand;
        public ICommand CreateAccountCommand
        {
            get
            {
                return new RelayCommand(delegate(object param) { OnCreateAccountCommand(); });
            }
            set
            {
                _createAccountCommand = value;
                base.OnPropertyChanged("AddCommand");
            }
        }

        private ICommand _forgotCommand;
        public ICommand ForgotCommand
        {
            get
            {
                return new RelayCommand(delegate(object param) { OnForgotCommand(); });
            }
            set
            {
                _forgotCommand = value;
                base.OnPropertyChanged("ForgotCommand");
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<UserModel> UserLoginList
        {
            get
            {
                return _userLoginList;
            }
            set
            {
                _userLoginList = value;
                base.OnPropertyChanged("UserLoginList");
            }
        }

        public SigninViewModel()
        {
        }

        /// <summary>
        /// Rebuilds the remembered-user list from the database on the UI thread, then fills the
        /// form from the first stored entry. LoginSuccessSwitch calls it again after a login, so
        /// the list reflects what the database now holds.
        /// </summary>
        public void LoadRecordUsers()
        {
            if (Application.Current == null) return;

            Application.Current.Dispatcher.Invoke(new Action(
                  () =>
                  {
                      if (UserLoginList != null)
                      {
                          UserLoginList.Clear();
                      }

                      // Returns only logins saved with their password remembered. A null or empty
                      // result collapses the history popup.
                      List<LocalLoginData> localUsers = UserLoginDB.getInstence().QueryUserLoginRememberPass();
                      if ((localUsers != null && localUsers.Count > 0))
                      {
                          UserHistoryVisibility = Visibility.Visible;

                          foreach (LocalLoginData localUser in localUsers)
                          {
                              UserModel userModel = new UserModel(localUser);

                              // The lambda captures this loop's userModel, so each row's remove
                              // button deletes exactly its own entry.
                              userModel.RemoveCommand = new RelayCommand(delegate(object param) { OnRemoveUserCommand(userModel); });

                              UserLoginList.Add(userModel);
                          }

                          // The first database row fills UserName, Pass and IsRememberMe, so the
                          // form shows the same account that heads the popup.
                          GetFirstUserInfo(localUsers);
                      }
                      else
                      {
                          if (localUsers != null && localUsers.Count > 0)
                          {
                              GetFirstUserInfo(localUsers);
                          }
                          else
                          {
                              // With no stored entries, the history button is hidden and the form
                              // fields are left as they were.
                              UserHistoryVisibility = Visibility.Collapsed;
                          }
                      }

                      // Lets the view refresh its text boxes after UserName and Pass have been set
                      // through binding.
                      if (SigninViewControl != null)
                      {
                          SigninViewControl.InitUserPassTextStatus();
                      }
                  }));
        }

        /// <summary>
        /// Copies the first entry into the bound fields and AES-decrypts the stored password. The
        /// list is assumed non-empty, which the guard rechecks.
        /// </summary>
        private void GetFirstUserInfo(List<LocalLoginData> userList)
        {
            if (userList != null && userList.Count > 0)
            {
                LocalLoginData itemModel = userList.First<LocalLoginData>();

                UserName = itemModel.UserName;
                Pass = AESTool.AES256Decrypt(itemModel.UserPass);
                // A stored RememberMe greater than zero gives false, and zero or less gives true.
                // For example, 1 maps to IsRememberMe false, while 0 maps to true.
                IsRememberMe = itemModel.RememberMe > 0 ? false : true;
            }
        }

        /// <summary>
        /// Deletes the record by its LoginId first, then removes the matching row from the list by
        /// LoginName.
        /// </summary>
        public void OnRemoveUserCommand(UserModel userModel)
        {
            UserLoginDB.getInstence().DeleteRememberUserLogin(userModel.LoginId);
            RemoveUserItem(userModel.LoginName);
        }

        /// <summary>
        /// Removes the popup row with the given login name. It then decides what the form should
        /// show, using how many rows remain and whether the removed account was the one on display.
        /// </summary>
        private void RemoveUserItem(string LoginName)
        {
            if (UserLoginList != null && UserLoginList.Count > 0)
            {
                if (Application.Current == null) return;

                Application.Current.Dispatcher.Invoke(new Action(
                () =>
                {
                    // Works on a ToList copy and takes the first row whose LoginName matches. If
                    // no row matches, the collection is left unchanged.
                    UserModel userModel = UserLoginList.ToList().Find(u => u.LoginName == LoginName);
                    if (userModel != null)
                    {
                        UserLoginList.Remove(userModel);
                    }
                }));
            }

            // With one row left, the form switches to that account. With none left, the popup is
            // hidden and the fields are cleared to null, null and false.
            if (UserLoginList == null || UserLoginList.Count <= 1)
            {
                if (UserLoginList != null && UserLoginList.Count > 0)
                {
                    UserModel userModel = UserLoginList.First<UserModel>();
                    UserName = userModel.LoginName;
                    Pass = AESTool.AES256Decrypt(userModel.LoginPass);
                    IsRememberMe = userModel.RememberPass > 0 ? false : true;
                }
                else
                {
                    UserHistoryVisibility = Visibility.Collapsed;
                    UserName = null;
                    Pass = null;
                    IsRememberMe = false;
                }
            }
            else
            {
                // With two or more rows left, the form changes only when the removed name was the
                // one shown. It then moves to the first remaining row, using the same inverted
                // RememberPass mapping as GetFirstUserInfo.
                if (UserName == LoginName && UserLoginList.Count > 0)
                {
                    UserModel userModel = UserLoginList.First<UserModel>();
                    UserName = userModel.LoginName;
                    Pass = AESTool.AES256Decrypt(userModel.LoginPass);
                    IsRememberMe = userModel.RememberPass > 0 ? false : true;
                }
            }

            if (Application.Current == null) return;

            Application.Current.Dispatcher.Invoke(new Action(
            () =>
            {
                if (SigninViewControl != null)
                {
                    SigninViewControl.InitUserPassTextStatus();

                    // Closes the popup once the last remembered account is gone, so an empty menu
                    // is never left open.
                    if (UserLoginList == null || UserLoginList.Count == 0)
                    {
                        SigninViewControl.ClosePopupMenu();
                    }
                }
            }));
        }

        /// <summary>
        /// Builds the text shown for the last cloud failure. Text in LastErrors is returned as is.
        /// Otherwise LastErrorCode is used as a resource key, and the generic registration
        /// exception text is used when the code is missing or has no resource.
        /// </summary>
        string GetErrorMsg()
        {
            string errorMsg = "";

            //本地验证异常
            if (string.IsNullOrEmpty(CloudManager.LastErrors))
            {
                // Example: a LastErrorCode with no matching resource returns an empty lookup, so
                // the fallback text "Login_Registered_Exception" is used instead.
                if (CloudManager.LastErrorCode != null && !string.IsNullOrEmpty(CloudManager.LastErrorCode.ToString()))
                {
                    errorMsg = LanguageResManager.GetResourceValue(CloudManager.LastErrorCode.ToString());

                    if (string.IsNullOrEmpty(errorMsg))
                    {
                        errorMsg = LanguageResManager.GetResourceValue("Login_Registered_Exception");
                    }
                }
                else
                {
                    errorMsg = LanguageResManager.GetResourceValue("Login_Registered_Exception");
                }
            }
            else
            {
                // Non-empty LastErrors text is shown directly without a resource lookup.
                // LoginSuccessSwitch and OnCreateAccountCommand fill this slot themselves when
                // loading account data fails.
                errorMsg = CloudManager.LastErrors;
            }

            return errorMsg;
        }
        /// <summary>
        /// Second-factor login. It sends the verification code with the flag set to true and passes
        /// isFALogin to CommonLoginMethod, which changes the analytics event and the shake
        /// behavior. It skips the field validation and the isLogining check used by the normal
        /// path.
        /// </summary>
        public void OnLoginCommand(string veryfyCode)
        {
            Thread thread = new Thread(
                delegate()
                {
                    IsActiveWait = true;

                    bool status = CloudManager.Login(this.UserName, this.Pass, IsRememberMe, true, veryfyCode);

                    SoftwareConfiguration.GetInstance().ReloadConfig();

                    CommonLoginMethod(UserName, status, true);
                }); 
            thread.Name = "CloudLoginThread"; thread.Start();
        }
        /// <summary>
        /// Set before validation and reset on each early return and at the end of the worker
        /// thread. A second click while a login is running does nothing.
        /// </summary>
        private bool isLogining = false;
        /// <summary>
        /// Checks the user name, then the password. The first failure is shown on the sign-in view
        /// under the key "email" or "password", and the method stops without starting a thread.
        /// </summary>
        public void OnLoginCommand()
        {
            if (isLogining) 
            {
                return;
            }

            isLogining = true;

            ValidationResult userNameResult = new UserNameRule().Validate(this.UserName, null);
            if (!userNameResult.IsValid)
            {
                if (SigninViewControl != null)
                {
                    SigninViewControl.ShowPasswordErrorMsg(userNameResult.ErrorContent.ToString(), "email");
                }
                isLogining = false;
                return;
            }

            ValidationResult passResult = new PasswordRule().Validate(this.Pass, null);
            if (!passResult.IsValid)
            {
                if (SigninViewControl != null)
                {
                    SigninViewControl.ShowPasswordErrorMsg(passResult.ErrorContent.ToString(), "password");
                }
                isLogining = false;
                return;
            }

            // The network call runs off the UI thread. IsActiveWait turns on the busy indicator
            // until CommonLoginMethod clears it.
            Thread thread = new Thread(
                delegate()
                {
                    IsActiveWait = true;

                    // The configuration is reloaded after every attempt, whether it succeeded or
                    // failed, before the outcome is handled.
                    bool status = CloudManager.Login(this.UserName, this.Pass, IsRememberMe, false, "");

                    SoftwareConfiguration.GetInstance().ReloadConfig();

                    CommonLoginMethod(UserName, status);

                    isLogining = false;
                }); 
            thread.Name = "CloudLoginThread"; thread.Start();
        }

        /// <summary>
        /// Handles the outcome of a login attempt. It picks the analytics event, tries to switch to
        /// the main view on success, and otherwise shows the stored cloud error on the UI thread.
        /// The stored error is cleared once it has been shown.
        /// </summary>
        private void CommonLoginMethod(string userName, bool isLoginSuccess, bool isFALogin = false)
        { 
            bool loginFailed = false;

            // Event choice: a 2FA attempt gives _FALogin. Otherwise AutoSignin true gives
            // _AutoLogin, and false gives _Login.
            EventAction loginAction = EventAction._Login;
            if (isFALogin == false)
            {
                loginAction = this.AutoSignin == true ? EventAction._AutoLogin : EventAction._Login;
            }
            else
            {
                loginAction = EventAction._FALogin;
            }

            // A successful login still counts as failed when LoadCloudOthers returns false. In
            // that case the error branch shows the user-info error text that LoginSuccessSwitch
            // stored.
            if (isLoginSuccess)
            {
                loginFailed = LoginSuccessSwitch(userName, false);
            }

            // loginFailed holds LoginSuccessSwitch's result, so false here means the main view was
            // not shown. That covers both a rejected login and a failed data load.
            if (loginFailed == false)
            {
                IsActiveWait = false;

                if (Application.Current == null) return;
                Application.Current.Dispatcher.Invoke(new Action(
                      () =>
                      {
                          bool shake = true;
                          if (SigninViewControl != null)
                          {
                              string errors = GetErrorMsg();
                              
                              //本地验证异常
                              if (string.IsNullOrEmpty(CloudManager.LastErrors))
                              {
                                  SigninViewControl.ShowPasswordErrorMsg(errors, false, "password");
                                  TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum._ToolBar, loginAction,
                                    string.Format(LableParameters.FailedLable, CloudManager.LastErrorCode, errors));
                              }
                              else
                              { 
                                  // The pair PaymentRequired with key "auth" means the server
                                  // wants a second factor. The main window content is replaced by
                                  // the 2FA view, which binds to this same view model so it can
                                  // call OnLoginCommand(code).
                                  if (CloudManager.LastErrorCode == "PaymentRequired" && CloudManager.LastErrorKey == "auth")
                                  {
                                      MainWindow mainWindow = ProgramCaches.getInstence().MainWinView;

                                      if (mainWindow != null)
                                      {
                                          // The first argument passes along whether the
                                          // credentials were accepted. The second marks whether
                                          // this screen comes from an earlier 2FA attempt.
                                          GA2FASigninView ga2faView = null; 
                                          if (isFALogin)
                                          {
                                              ga2faView = new GA2FASigninView(isLoginSuccess, true); 
                                          }
                                          else
                                          {
                                              ga2faView = new GA2FASigninView(isLoginSuccess, false); 
                                          }

                                          ga2faView.DataContext = this;
                                          mainWindow.ControlContent = ga2faView;
                                      }

                                      // On the first request for a code, the window does not
                                      // shake. After a failed 2FA attempt it does shake.
                                      if (isFALogin)
                                      {
                                          shake = true;
                                      }
                                      else
                                      {
                                          shake = false;
                                      }
                                   }
                                   else
                                   { 
                                       SigninViewControl.ShowPasswordErrorMsg(errors, CloudManager.LastErrorKey);
                                       TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum._ToolBar, loginAction,
                                    string.Format(LableParameters.FailedLable, CloudManager.LastErrorCode, errors));
                                   }
                              }

                              // The error is cleared after it has been shown, so the next attempt
                              // does not read a stale code, key or message.
                              CloudManager.CleanLastError();
                          }

                          // Shake stays true on every failure path except the first 2FA request.
                          // This also covers the case where SigninViewControl is null.
                          if (shake)
                          {
                              ProgramCaches programCaches = ProgramCaches.getInstence();
                              if (programCaches.MainWinView != null)
                              {
                                  programCaches.MainWinView.WindowShake();
                              }
                          }
                      }));
            }
            else
            {
                // A successful login is recorded with one of two labels, depending on whether
                // remember-me was on.
                TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum._ToolBar, loginAction,
                    this.IsRememberMe ? LableParameters.SigninSuccessLable : LableParameters.SuccessLable);
            }
        }

        /// <summary>
        /// Checks the signup fields in a fixed order: email, password, confirmation, then that the
        /// two passwords match. The first failure is reported under its field key and stops the
        /// method. Only when all checks pass does a background thread create the account.
        /// </summary>
        public void OnCreateAccountCommand()
        {
            ValidationResult userNameResult = new EmailRule().Validate(this.Email, null);
            if (!userNameResult.IsValid)
            {
                SetErrorTipsMessage("email", userNameResult.ErrorContent.ToString());
                return;
            }

            // The confirmation is checked against the same rule instance before the equality test.
            // A badly formed confirmation therefore reports a rule error, not a mismatch.
            var passRule = new PasswordRule();
            ValidationResult passResult = passRule.Validate(this.RegPass, null);
            if (!passResult.IsValid)
            {
                SetErrorTipsMessage("password", passResult.ErrorContent.ToString());
                return;
            }

            passResult = passRule.Validate(this.RegConfirmPass, null);
            if (!passResult.IsValid)
            {
                SetErrorTipsMessage("confirmpass", passResult.ErrorContent.ToString());
                return;
            }

            // Both values passed the rule, so any difference here gives the dedicated "passwords
            // do not match" message.
            if (this.RegPass != this.RegConfirmPass)
            {
                SetErrorTipsMessage("confirmpass", LanguageResManager.GetResourceValue("Login_PasswordComfirmErrorTips"));
                return;
            }
            Thread thread = new Thread(
                delegate()
                {
                    IsActiveWait = true;

                    // Despite its name, this flag means an error still needs to be reported. It is
                    // cleared only when the account was created and its cloud data loaded.
                    bool createSuccess = true;
                    bool status = CloudManager.CreateAccount(this.Email, this.RegPass, this.RegConfirmPass);
                    
                    SoftwareConfiguration.GetInstance().ReloadConfig();
                    
                    if (status)
                    {
                        TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum._Regist, EventAction._Regist,
                            string.Format(LableParameters.SuccessParametLable, this.Email));

                        // LoadCloudOthers loads the new account's cloud data. Only on success does
                        // the signup view show its confirmation and schedule the switch to the
                        // main view.
                        if (LoadCloudOthers(Email, true))
                        {
                            IsActiveWait = false;
                            createSuccess = false;

                            if (Application.Current != null)
                            {
                                Application.Current.Dispatcher.Invoke(new Action(
                                () =>
                                {
                                    if (SignupViewControl != null)
                                    {
                                        SignupViewControl.Part_RegistSuccess.Visibility = Visibility.Visible;
                                        SignupViewControl.Part_CB.IsChecked = true;

                                        // The success banner and checkbox stay on screen for 3
                                        // seconds. The timer then stops itself, switches to the
                                        // main view with fromRegView true, and resets the banner.
                                        System.Windows.Threading.DispatcherTimer delayTimer = new System.Windows.Threading.DispatcherTimer();
                                        delayTimer.Interval = TimeSpan.FromSeconds(3);
                                        delayTimer.Tick += (object sender, EventArgs e) =>
                                        {
                                            delayTimer.Stop();
                                            delayTimer = null;

                                            SwitchToMainCloudView(true, false);
                                            SignupViewControl.Part_RegistSuccess.Visibility = Visibility.Collapsed;
                                            SignupViewControl.Part_CB.IsChecked = false;
                                        };

                                        delayTimer.Start();
                                    }
                                }));
                            }
                        }
                        else
                        {
                            // Stores a local message in LastErrors, so GetCreateAccountError shows
                            // this text instead of looking up a server code.
                            CloudManager.LastErrors = LanguageResManager.GetResourceValue("Login_UserInfo_ErrorTips");
                        }
                    }

                    // This is reached when CreateAccount returned false or the data load failed,
                    // and it reports the error on the signup view.
                    if (createSuccess)
                    {
                        IsActiveWait = false;
                        GetCreateAccountError();
                    }
                }); 
            thread.Name = "RegUserThread"; thread.Start();
        }

        /// <summary>
        /// Shows a registration error on the signup view and logs it to analytics. Local errors go
        /// to the "confirmpass" field, and server errors go to the field named by LastErrorKey.
        /// </summary>
        public void GetCreateAccountError()
        {
            if (Application.Current == null) return;

            Application.Current.Dispatcher.Invoke(new Action(
                  () =>
                  {
                      string errorMsg = GetErrorMsg();

                      //本地验证异常
                      if (String.IsNullOrEmpty(CloudManager.LastErrors))
                      {
                          if (SignupViewControl != null)
                          {
                              SignupViewControl.SetPasswordErrorTips("confirmpass", errorMsg, false);
                          }
                      }
                      else
                      {
                          SetErrorTipsMessage(CloudManager.LastErrorKey, errorMsg);
                      }

                      TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum._Regist, EventAction._Regist,
                          string.Format(LableParameters.FailedLable, CloudManager.LastErrorCode, errorMsg));
                  }));

            // Dispatcher.Invoke is synchronous, so the message has already been read and shown
            // before the stored error is cleared here.
            CloudManager.CleanLastError();
        }

        /// <summary>
        /// Passes true as the third argument, while GetCreateAccountError's local-error path passes
        /// false for the same call.
        /// </summary>
        private void SetErrorTipsMessage(string errorKey, string errorMessage)
        {
            if (Application.Current == null) return;

            Application.Current.Dispatcher.Invoke(new Action(
            () =>
            {
                if (SignupViewControl != null)
                {
                    SignupViewControl.SetPasswordErrorTips(errorKey, errorMessage, true);
                }
            }));
        }

        /// <summary>
        /// Logs the click, then opens the localized "ForgotURL" page. If that resource is empty,
        /// nothing is opened.
        /// </summary>
        private void OnForgotCommand()
        {
            TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum._Forgot, EventAction._ClickedButton, LableParameters.SuccessLable);
            string forgetPwdURL = LanguageResManager.GetResourceValue("ForgotURL");
            
            if (!string.IsNullOrEmpty(forgetPwdURL))
            {
                ToolsHelperView.OpenWebPage(forgetPwdURL);
            }
        }

        //SwitchToMainCloudView方法第二个参数 isThirdAccount的含义：是“登录”时使用第三方账号的标志
        public void SwitchToMainCloudView(bool fromRegView, bool isThirdAccount)
        {
            // Each call builds a new main cloud view model and control and replaces the cached
            // MainCloudView. The window switch itself finishes later, in the animation-complete
            // handler.
            if (Application.Current == null) return;

            Application.Current.Dispatcher.Invoke(new Action(
                  () =>
                  {
                      ProgramCaches programCaches = ProgramCaches.getInstence();

                      CloudViewModel.MainCloudViewModel mainCloudViewModel = new CloudViewModel.MainCloudViewModel();

                      var mainCloudView = new View.CloudView.MainCloudControl();
                      mainCloudView.DataContext = mainCloudViewModel;

                      programCaches.MainCloudView = mainCloudView; 

                      // For a third-party login that does not come from registration, the lock
                      // button is hidden. This relies on LoadCloudOthers having already created
                      // MenuControlVM.
                      if (!fromRegView && isThirdAccount)
                      {
                          ProgramCaches.getInstence().MenuControlVM.VisibilityLockButton = Visibility.Collapsed;
                      }

                      if (programCaches.MainWinView != null)
                      {
                          MainWindow mainWindow = programCaches.MainWinView;
                          // The handler subscribes before the animation starts, so its completion
                          // is caught. The handler removes itself again, so repeated switches do
                          // not stack handlers.
                          mainWindow.WindowAnimationCompleteEvent += mainWindow_WindowAnimationCompleteEvent;
                          mainWindow.MainWindowAnimation(programCaches.WindowWidth, programCaches.WindowHeight, true); //前台界面切换时,主窗口的动画效果
                      }

                      // Clears the signup fields once the registration has led into the main view.
                      if (fromRegView)
                      {
                          //clean Reg User Data;
                          if (SignupViewControl != null)
                          {
                              SignupViewControl.CleanRegData();
                          }
                      }
                  }));
        }

        /// <summary>
        /// Runs when the window resize animation ends. It unsubscribes, waits 300 ms on a worker
        /// thread, then shows the cached MainCloudView on the UI thread.
        /// </summary>
        private void mainWindow_WindowAnimationCompleteEvent()
        {
            ProgramCaches programCaches = ProgramCaches.getInstence();
            MainWindow mainWindow = programCaches.MainWinView;
            if (mainWindow != null)
            {
                mainWindow.WindowAnimationCompleteEvent -= mainWindow_WindowAnimationCompleteEvent;
            }

            Thread thread = new Thread(delegate()
            {
                // The short pause comes before the content swap, so the swap happens after the
                // resize has settled.
                Thread.Sleep(300);

                if (Application.Current == null)
                {
                    return;
                }

                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    View.CloudView.MainCloudControl mainCloudView = ProgramCaches.getInstence().MainCloudView;
                    if (mainCloudView != null)
                    {
                        mainWindow.ControlContent = mainCloudView;
                    }

                    //Initiatate State;
                    if (programCaches.InitMax == true)
                    {
                        // If InitMax is set in the cache, the window is maximized after the main
                        // view is in place.
                        mainWindow.WindowState = System.Windows.WindowState.Maximized;
                    }
                }));
            });
            thread.Name = "MainViewThread"; thread.Start();
        }

        /// <summary>
        /// 切换到主界面并重置一些值
        /// </summary>
        public bool LoginSuccessSwitch(string userName, bool isThirdAccount)
        { 
            // Returns true only when LoadCloudOthers succeeds. The switch and the list reload
            // depend on the menu and session state that call prepares.
            bool result = false;

            if (LoadCloudOthers(userName) == true)
            {
                result = true;
                IsActiveWait = false;

                SwitchToMainCloudView(false, isThirdAccount);
                // Reloads the remembered-user list after login, so it matches the database's
                // current rows.
                LoadRecordUsers();
            }
            else
            {
                // A failed data load leaves this message in LastErrors. CommonLoginMethod and
                // GetCreateAccountError then show it, because they prefer LastErrors over a code
                // lookup.
                CloudManager.LastErrors = LanguageResManager.GetResourceValue("Login_UserInfo_ErrorTips");
            }

            return result;
        }

        /// <summary>
        /// Sets the current session user and builds a new left menu view model. When fromLogin is
        /// true, it fetches the cloud list and starts background loads of favorites and history.
        /// The result comes only from the cloud list fetch, and when fromLogin is false it returns
        /// false.
        /// </summary>
        private bool LoadCloudOthers(string loginName, bool fromLogin = true)
        {
            bool success = false;
            UserLoginDB userLoginDB = UserLoginDB.getInstence();
            // The login record is looked up by name and stored as CurrentUserLogin before any
            // cloud data is requested.
            userLoginDB.CurrentUserLogin = userLoginDB.QueryUserLogin(loginName);

            ProgramCaches programCaches = ProgramCaches.getInstence();
 
            // A new menu view model is created on each call, replacing any earlier one in
            // ProgramCaches.
            programCaches.MenuControlVM = new MenuControlViewModel.LeftMenuControlViewModel();

            if (fromLogin)
            {
                // This call's return value becomes the method's result. The binding list below is
                // initialized whether or not the fetch succeeded.
                success =CloudManager.GetCouldListPHP();

                programCaches.MenuControlVM.InitCloudBindingList();
 
                 // The favorite and history loads run on separate named threads and are not waited
                 // for. They can still be running when this method returns.
                 Thread thread = new Thread(
                     delegate()
                     {
                         programCaches.FavoriteVM = new CloudViewModel.FavoriteViewModel();
                         programCaches.FavoriteVM.LoadCloudData(null, true);
                     }); 
                 thread.Name = "FavoriteThread"; thread.Start();
                 
                 Thread thread1 = new Thread(
                     delegate()
                     {
                         programCaches.HistoryVM = new CloudViewModel.HistoryViewModel();
                         programCaches.HistoryVM.LoadCloudData(null, true);
                     }); 
                 thread1.Name = "HistoryThread"; thread1.Start();
            }

            return success;
        }
    }
}
