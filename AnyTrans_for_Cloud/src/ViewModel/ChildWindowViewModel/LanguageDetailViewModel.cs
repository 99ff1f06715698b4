namespace AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel
{
    /// <summary>
    /// One language of the Language folder: its name, flag picture and resource file
    /// </summary>
    public class LanguageDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// Stores the three values it is given unchanged; CountryName is not set here and starts as
        /// null.
        /// </summary>
        public LanguageDetailViewModel(string languageName, string picturePath, string resourcePath)
        {
            LanguageName = languageName;
            PicturePath = picturePath;
            ResourcePath = resourcePath;
        }

        public string LanguageName { get; private set; }

        public string PicturePath { get; private set; }

        public string ResourcePath { get; private set; }

        private string _countryName;

        /// <summary>
        /// The only property that raises change notification, so it can be filled in after
        /// construction and still update the view.
        /// </summary>
        public string CountryName
        {
            get { return _countryName; }
            set { _countryName = value; OnPropertyChanged("CountryName"); }
        }
    }
}
