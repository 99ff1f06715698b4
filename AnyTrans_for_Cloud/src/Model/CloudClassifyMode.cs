/*
 * Holds one category entry for the cloud list: its category value, a display name localized from a
 * resource key, a count, a selection flag and the cloud entries under it. Setters raise change
 * notifications through ViewModelBase so bound views refresh, and the constructor keeps the name
 * in step with the current language.
 */
using AnyTrans_for_Cloud.Model.CloudFileNode;
using CloudModernUI.ExtendFunction.CloudCategory;
using CloudObject;
using System.Collections.Generic;
using AnyTrans_for_Cloud.ViewModel;
using AnyTrans_for_Cloud.Utilities;

namespace AnyTrans_for_Cloud.Model
{
    public class CloudClassifyMode : ViewModelBase
    {
        public CloudClassifyMode()
        {
            // Subscribes to the shared language notifier, so after each language change the name
            // is looked up again from ClassifyNameKey; a null or empty key leaves ClassifyName as
            // it was.
            RadioNotification.GetInstence().LanguageUpdatedEvent += delegate
            {
                if (!string.IsNullOrEmpty(ClassifyNameKey))
                {
                    ClassifyName = LanguageResManager.GetResourceValue(ClassifyNameKey);
                }
            };
        }

        private CloudCategoryEnum _categoryEnum;
        public CloudCategoryEnum CategoryEnum
        {
            get { return _categoryEnum; }
            set { _categoryEnum = value; this.OnPropertyChanged("CategoryEnum"); }
        }

        /// <summary>
        /// Setting the key alone does not change ClassifyName; the name follows it only on the next
        /// language update or when ClassifyName is set directly.
        /// </summary>
        public string ClassifyNameKey { get; set; }

        private string _classifyName = "";
        public string ClassifyName
        {
            get { return _classifyName; }
            set { _classifyName = value; this.OnPropertyChanged("ClassifyName"); }
        }

        private int _cloudCount = 0;
        public int CloudCount
        {
            get { return _cloudCount; }
            set { _cloudCount = value; this.OnPropertyChanged("CloudCount"); }
        }

        private bool _isSelected = false;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged("IsSelected"); }
        }
        
        /// <summary>
        /// Only replacing the whole list raises a notification; adding or removing items on the
        /// List itself tells no bound view.
        /// </summary>
        private List<CloudDataMode> _cloudDataList = new List<CloudDataMode>();
        public List<CloudDataMode> CloudDataList
        {
            get
            {
                return _cloudDataList;
            }
            set
            {
                _cloudDataList = value; this.OnPropertyChanged("CloudDataList");
            }
        }
    }
}
