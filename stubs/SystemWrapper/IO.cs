// Stand-in for SystemWrapper's SystemInterface.IO namespace: PelvaLining (002) imports it next to its
// Directory.Exists check; the directory interface is the one part of it that file's work implies.
namespace SystemInterface.IO
{
    public interface IDirectory
    {
        bool Exists(string path);
    }
}
