/*
 * Wraps a stored login record for a list view, exposing its fields read-only and carrying a remove
 * command.
 */
using AnyTrans_for_Cloud.ViewModel;
using System.Windows.Input;
using ToolHelper.DataBase;
namespace AnyTrans_for_Cloud.Model
{
    public class UserModel : ViewModelBase
    {
        private LocalLoginData _userLoginItem;
        /// <summary>
        /// The record is kept by reference and every property reads through it. It must not be
        /// null, and later changes to it show on the next read.
        /// </summary>
        public UserModel(LocalLoginData userLogin)
        {
            _userLoginItem = userLogin;
        }

        public int LoginId
        {
            get { return _userLoginItem.UserId; }
        }

        public string LoginName
        {
            get { return _userLoginItem.UserName; }
        }

        public string LoginPass
        {
            get { return _userLoginItem.UserPass; }
        }

        public int RememberPass
        {
            get { return _userLoginItem.RememberMe; }
        }

        /// <summary>
        /// The only settable member. Setting it raises a change notification, while the login
        /// fields raise none.
        /// </summary>
        private ICommand _removeCommand;
        public ICommand RemoveCommand
        {
            get { return _removeCommand; }
            set { _removeCommand = value; this.OnPropertyChanged("RemoveCommand"); }
        }
    }
}
