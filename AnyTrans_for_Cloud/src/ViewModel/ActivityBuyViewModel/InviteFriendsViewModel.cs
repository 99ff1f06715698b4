/*
 * Loads the friends who registered through the user's invite link and lists the activated ones.
 * LoadInviteFriends clears the bound list on the UI thread, fetches registrations on a background
 * thread, keeps those whose active field is "1", and inserts them through the dispatcher. It then
 * raises LoadInviteFriendsEvent with the activated count, which ActivityProgressViewModel uses for
 * its invite card, and updates the empty-list text and the joined-count tip. InviteFriendModel
 * holds one row's email and formatted invite date.
 */
using AnyTrans_for_Cloud.Converts;
using AnyTrans_for_Cloud.Utilities;
using CloudManagerment;
using CloudManagerment.DTO;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;

namespace AnyTrans_for_Cloud.ViewModel.ActivityBuyViewModel
{
    public class InviteFriendsViewModel : ViewModelBase
    {
        /// <summary>
        /// Raised on the UI thread after each load, with the number of activated invitees in the
        /// server list.
        /// </summary>
        public event LoadInviteFriendsHandler LoadInviteFriendsEvent;
        public delegate void LoadInviteFriendsHandler(int activateCount);

        private string _shareURL = "";
        public string ShareURL
        {
            get { return _shareURL; }
            set { _shareURL = value; base.OnPropertyChanged("ShareURL"); }
        }

        private string _friendsTips = "";
        public string FriendsTips
        {
            get { return _friendsTips; }
            set { _friendsTips = value; base.OnPropertyChanged("FriendsTips"); }
        }

        private Visibility visibilityNoJoinText = Visibility.Collapsed;
        public Visibility VisibilityNoJoinText
        {
            get { return visibilityNoJoinText; }
            set { visibilityNoJoinText = value; base.OnPropertyChanged("VisibilityNoJoinText"); }
        }

        private ObservableCollection<InviteFriendModel> _inviteFriendList = new ObservableCollection<InviteFriendModel>();
        public ObservableCollection<InviteFriendModel> InviteFriendList
        {
            get { return _inviteFriendList; }
            set { _inviteFriendList = value; base.OnPropertyChanged("InviteFriendList"); }
        }

        public InviteFriendsViewModel()
        {

            // Taken from the cached account detail; stays null if either the account or its detail
            // model is missing.
            ShareURL = CloudManager.UserRealInfo?.DetailModel?.invite_url;
            LoadInviteFriends();
            // On a language change, the joined-count tip is formatted again and the empty text is
            // toggled based on the current list.
            RadioNotification.GetInstence().LanguageUpdatedEvent += delegate ()
            {
                if (this.InviteFriendList.Count == 0)
                {
                    VisibilityNoJoinText = Visibility.Visible;
                }
                else
                {
                    VisibilityNoJoinText = Visibility.Collapsed;
                }
                FriendsTips = string.Format(LanguageResManager.GetResourceValue("ActivityBuy_InviteFriends_Joined"), InviteFriendList.Count);
            };
        }

        /// <summary>
        /// Set while a load runs, so overlapping calls return at once. It is cleared on both exit
        /// paths of the worker thread.
        /// </summary>
        private bool isLoaingdData = false;
        public void LoadInviteFriends()
        {
            if (isLoaingdData)
            {
                return;
            }
            isLoaingdData = true;
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // The list is cleared before the fetch, so a reload rebuilds it instead of
                    // appending to it.
                    InviteFriendList.Clear();
                }));
            }
            Thread thread = new Thread(new ThreadStart(delegate
            {
                List<UserInfo> inviteRegisters = CloudManager.GetInviteRegisterList();
                List<UserInfo> activateUser = inviteRegisters?.FindAll(i => i.active == "1");
                // activateCount is taken before duplicates are removed below, so it counts the
                // full server list. A null list counts as 0.
                int activateCount = activateUser != null ? activateUser.Count : 0;
                if (Application.Current == null)
                {
                    isLoaingdData = false;
                    return;
                }
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (activateUser != null && activateUser.Count > 0)
                    {
                        // Any friend already shown, matched by email, is dropped from activateUser
                        // so that it is not inserted twice.
                        if (InviteFriendList.Count != 0)
                        {
                            foreach (InviteFriendModel user in InviteFriendList)
                            {
                                UserInfo remove = activateUser.FirstOrDefault(p => p.email.Equals(user.FriendEmail));
                                if (remove != null)
                                {
                                    activateUser.Remove(remove);
                                }
                            }
                        }
                        foreach (UserInfo user in activateUser)
                        {
                            InviteFriendModel model = new InviteFriendModel();
                            model.FriendEmail = user.email;
                            DateTime result;
                            // If create_at does not parse, the row keeps its default "--" date.
                            if (DateTime.TryParse(user.create_at, out result))
                            {
                                model.InviteDate = result.ToString(ConvertParameters.timeInviteFriendFormat);
                            }
                            // Inserting at index 0 reverses the server order: the last user in
                            // activateUser ends up at the top of the list.
                            InviteFriendList.Insert(0, model);
                        }
                    }
                    if (LoadInviteFriendsEvent != null)
                    {
                        LoadInviteFriendsEvent(activateCount);
                    }
                }));
                // This runs after the blocking Invoke has returned, so the count already includes
                // the inserted rows.
                if (this.InviteFriendList.Count == 0)
                {
                    VisibilityNoJoinText = Visibility.Visible;
                }
                else
                {
                    VisibilityNoJoinText = Visibility.Collapsed;
                }
                FriendsTips = string.Format(LanguageResManager.GetResourceValue("ActivityBuy_InviteFriends_Joined"), InviteFriendList.Count);
                isLoaingdData = false;
            }));
            thread.IsBackground = true;
            thread.Name = "newThread";
            thread.Start();
        }
    }

    public class InviteFriendModel : ViewModelBase
    {
        private string _friendEmail = "";
        public string FriendEmail
        {
            get { return _friendEmail; }
            set { _friendEmail = value; base.OnPropertyChanged("FriendEmail"); }
        }

        /// <summary>
        /// Shown when no invite date could be parsed.
        /// </summary>
        private string _inviteDate = "--";
        public string InviteDate
        {
            get { return _inviteDate; }
            set { _inviteDate = value; base.OnPropertyChanged("InviteDate"); }
        }
    }
}
