/*
 * Returns a fixed user-agent string for the running Windows kernel version by looking up the OS
 * "major.minor" version in a dictionary. Versions with a major number below 5 get the "Other"
 * entry, and any version without an entry gets an empty string.
 */
using System;
using System.Collections.Generic;

namespace GoogleTracing {
    public class UserAgent {
        Dictionary<string, string> winNTMap = new Dictionary<string, string>(){
            {"Other","Opera/9.80 (Windows NT 4.0)"},
            {"5.0","Opera/9.80 (Windows NT 5.0)"},
            {"5.1","Opera/9.80 (Windows NT 5.1)"},
            {"5.2","Opera/9.80 (Windows NT 5.2)"},
            {"6.1","Opera/9.80 (Windows NT 6.1)"},
            {"6.0","Opera/9.80 (Windows NT 6.0)"},
            {"6.2","Opera/9.80 (Windows NT 6.2)"},
            {"10.0","Opera/9.80 (Windows NT 10.0)"}
        };
        const string WindowsXP = "5.1";
        const string Windows2003 = "5.2";
        const string Windows7 = "6.1";
        const string Windows8 = "6.2";
        const string Windows10 = "10.0";
        const string Windows2000 = "5.0";
        const string WindowsVista = "6.0";
        public string GetUserAgent ( ) {
            string strUa = "";
            if ( Environment.OSVersion.Version.Major < 5 ) {
                return winNTMap[ "Other" ];
            }
           // Major 6 and minor 1 build the key "6.1", which matches an entry; a version such as
           // 6.3 has no entry and falls through to the empty result.
           string strVersion=  Environment.OSVersion.Version.Major+"."+Environment.OSVersion.Version.Minor;

            if ( winNTMap.ContainsKey( strVersion) ) {
                return winNTMap[strVersion];
            }
            
            return strUa;
        }
    }
}
