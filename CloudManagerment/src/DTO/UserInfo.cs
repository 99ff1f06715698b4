/*
 * Holds a signed-in user's profile, token and login details as plain settable properties, with the
 * parsed server details attached through DetailModel. Flags such as activation, two-factor and
 * first login are kept as strings here, and the class has no behaviour of its own.
 */
using CloudManagerment.Model;

namespace CloudManagerment.DTO
{
    public sealed class UserInfo
    {
      
        public string create_at { get; set; }
        public string id { get; set; }
        public string nickname { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string lang { get; set; }
        public string avatar { get; set; }
         public string email { get; set; }
        public string phone { get; set; }
        /// <summary>
        /// active and disable are strings here, unlike the bool members of the same names in
        /// UserDetailModel, so copying between the two needs a conversion.
        /// </summary>
        public string active { get; set; }
        public string disable { get; set; }
        public string country { get; set; }
        public string region { get; set; }
        public string city { get; set; }
        public string post { get; set; }
        public string token { get; set; }
        /// <summary>
        /// 用户的登录账号
        /// </summary>
        public string loginName { get; set; }
        /// <summary>
        /// 谷歌验证
        /// </summary>
        public string is_google2fa { get; set; }
        public string is_password { get; set; }

        /// <summary>
        /// Raw image bytes, kept separately from the avatar string above.
        /// </summary>
        public byte[] image { get; set; }
        /// <summary>
        /// vip账号
        /// </summary>
        public bool isvipaccount { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// 用户详情
        /// </summary>
        public UserDetailModel DetailModel { get; set; }
        /// <summary>
        /// 标记是否是第一次登录
        /// </summary>
        public string isFirst { get; set; }
    }
}
