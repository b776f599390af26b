// Stand-in for SQLite.Net-PCL's Android platform: here the native SQLite of SQLitePCLRaw.bundle_green.
using SQLite.Net.Interop;

namespace SQLite.Net.Platform.XamarinAndroid
{
    public class SQLitePlatformAndroid : ISQLitePlatform
    {
        public SQLitePlatformAndroid()
        {
            SQLitePCL.Batteries_V2.Init();
        }
    }
}
