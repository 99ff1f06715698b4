/*
 * Plain data holder for one record with an integer id, an account, a name, an image URL, an
 * optional modification time and an integer flag. It has no logic: every property reads or writes
 * its backing field directly, and nothing here checks or converts values.
 */
namespace ToolHelper.DataBase
{
    public class UserHabitData
    {
        private int _habitId;
        /// <summary>
        /// The string fields start as "" rather than null, so a reader gets an empty string until a
        /// value is assigned, unless a caller sets null explicitly.
        /// </summary>
        private string _cloudAccount = "";
        private string _cloudName = "";
        private string _imageUrl = "";
        /// <summary>
        /// Unlike the strings, the modification time starts as null, so "no time known" stays
        /// distinct from any real date.
        /// </summary>
        private System.Nullable<System.DateTime> _modifyTime;
        private int _topCloud;
        public int HabitId
        {
            get
            {
                return _habitId;
            }
            set
            {
                _habitId = value;
            }
        }

        public string CloudAccount
        {
            get
            {
                return _cloudAccount;
            }
            set
            {
                _cloudAccount = value;
            }
        }

        public string CloudName
        {
            get
            {
                return _cloudName;
            }
            set
            {
                _cloudName = value;
            }
        }

        public string ImageUrl
        {
            get
            {
                return _imageUrl;
            }
            set
            {
                _imageUrl = value;
            }
        }

        public System.Nullable<System.DateTime> ModifyTime
        {
            get
            {
                return _modifyTime;
            }
            set
            {
                _modifyTime = value;
            }
        }

        public int TopCloud
        {
            get
            {
                return _topCloud;
            }
            set
            {
                _topCloud = value;
            }
        }
    }
}
