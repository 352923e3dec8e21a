/*
 * Holds one fixed default profile as a single block of CRLF-separated values, readable through
 * DefaultProfile.
 */
using Microsoft.Xna.Framework;
namespace SpeciesALRE
{
    public static class Profile
    {
        public static string DefaultProfile{get{return defaultProfile;}}
        static string defaultProfile="1024 x 768\r\nFalse\r\nTrue\r\n3.5\r\n150\r\n150\r\n1500\r\nFalse\r\n1\r\nFalse\r\nAutodetect\r\n0.2\r\nTrue\r\nDirect\r\n20000";   
    }
}
