// Stand-in for SQLite.Net-PCL's platform interface: which SQLite build a connection runs on.
namespace SQLite.Net.Interop
{
    public interface ISQLitePlatform
    {
    }
}
