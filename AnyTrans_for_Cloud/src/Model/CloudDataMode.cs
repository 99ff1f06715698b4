/*
 * Extends the shared cloud model with a counter of added accounts, its visibility and formatted
 * text, an authorization name and add and remove commands. The AddCount setter drives the two
 * other counter properties, so setting AddCount is enough for the text and visibility to follow.
 */
using System.Windows;
using System.Windows.Input;
using AnyTrans_for_Cloud.Utilities;
namespace AnyTrans_for_Cloud.Model
{
    public class CloudDataMode : CloudDataModelBase
    {
        int _addCount = 0;
        public string _addCountText = "";
        Visibility _addCountVisible = Visibility.Collapsed;


        string _authorizationName = "";

        /// <summary>
        /// A count of zero or less hides the counter, and a positive count shows it and fills the
        /// text from the "AddCloud_people" resource. For example, 3 gives that format with {0}
        /// replaced by 3. Hiding does not clear the last text.
        /// </summary>
        public int AddCount { 
            set {
                _addCount = value;
                if (_addCount <= 0)
                {
                    AddCountVisible = Visibility.Collapsed;
                }
                else
                {
                    AddCountVisible = Visibility.Visible;
                    AddCountText = string.Format(LanguageResManager.GetResourceValue("AddCloud_people"), _addCount);
                }
                this.OnPropertyChanged("AddCount");
            }
            get {
                return _addCount;
            }
        }

        public string AddCountText { 
            set {
                // Backing storage is the public field above; this setter is the path that raises
                // the change notification.
                _addCountText = value;
                this.OnPropertyChanged("AddCountText");
            }
            get {
                return _addCountText;
            }
        }

        public Visibility AddCountVisible { 
            set {
                _addCountVisible = value;
                this.OnPropertyChanged("AddCountVisible");
            }
            get {
                return _addCountVisible;
            }
        }

        /// <summary>
        /// No change notification is raised here, so a bound view does not see later changes to
        /// this name.
        /// </summary>
        public string AuthorizationName { 
            get { 
                return _authorizationName;                
            } 
            set
            {
                _authorizationName = value;
            }
        }

        private ICommand _addCommand;
        public ICommand AddCommand
        {
            get { return _addCommand; }
            set { _addCommand = value; OnPropertyChanged("AddCommand"); }
        }

        private ICommand _removeCommand;
        public ICommand RemoveCommand
        {
            get { return _removeCommand; }
            set { _removeCommand = value; OnPropertyChanged("RemoveCommand"); }
        }
    }
}
