/*
 * Holds one share group's display data for binding: an image path, a localized name, a count and
 * child entries, each raising change notifications. The name comes from a resource key, resolved
 * when the key is set and again on every language update.
 */
using System.Collections.ObjectModel;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.Utilities;

namespace AnyTrans_for_Cloud.ViewModel.CloudViewModel {
	public class ShareGroupModel : ViewModelBase {
		public ShareGroupModel ()
		{
			RadioNotification.GetInstence().LanguageUpdatedEvent += ShareGroupModel_LanguageUpdatedEvent;
		}

		private void ShareGroupModel_LanguageUpdatedEvent () {
			GroupName = LanguageResManager.GetResourceValue(GroupNameKey);
		}

		private string _groupImage;
		public string GroupImage {
			get {
				return _groupImage;
			}
			set {
				_groupImage = value;
				OnPropertyChanged("GroupImage");
			}
		}

		private string _groupNameKey;
		public string GroupNameKey {
			get {
				return _groupNameKey;
			}
			set {
				_groupNameKey = value;
				// Resolving here shows the name at once rather than after the next language
				// change.
				ShareGroupModel_LanguageUpdatedEvent();
			}
		}

		private string _groupName;
		public string GroupName {
			get {
				return _groupName;
			}
			set {
				// A null or empty lookup result is dropped, so the previous name stays and no
				// notification is raised.
				if (!string.IsNullOrEmpty(value)) {
					_groupName = value;
					OnPropertyChanged("GroupName");
				}
			}
		}

		private int _totalCount;
		public int TotalCount {
			get {
				return _totalCount;
			}
			// The count is set on its own and is not derived from ChildList.
			set {
				_totalCount = value;
				OnPropertyChanged("TotalCount");
			}
		}
		private ObservableCollection<CloudDetailEntityModel> _childList = new ObservableCollection<CloudDetailEntityModel>();
		public ObservableCollection<CloudDetailEntityModel> ChildList {
			get {
				return _childList;
			}
			set {

				_childList = value;
				OnPropertyChanged("ChildList");
			}
		}
	}
}
